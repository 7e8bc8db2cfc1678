/*
 * Collects ancestor couples per target and removes couples that repeat the same pair of people.
 */
using System.Collections.Generic;

namespace CalnoVia.Genealogy;

public class AncestorCouples
{
    public AncestorCouples()
    {
        Couples = [];
    }

    public List<AncestorCouple> Couples { get; private set; }

    /// <summary>
    /// A relationship with the same target and child as a stored couple supplies that couple's
    /// partner and returns true. Otherwise a new couple is appended with partner 0 and false is
    /// returned.
    /// </summary>
    public bool Add(Relationship relationship, int targetId)
    {
        for (int index = 0; index < this.Couples.Count; index++)
        {
            AncestorCouple couple = this.Couples[index];
            if (couple.TargetId == targetId && couple.SubjectChildId == relationship.SubjectChildId)
            {
                couple.PartnerId = relationship.SubjectId;
                return true;
            }
        }
        this.Couples.Add(new AncestorCouple(relationship, targetId, 0));
        return false;
    }

    /// <summary>
    /// Pairs are compared without regard to order, so (5, 9) and (9, 5) match and the later one is
    /// removed. Entries where both IDs are zero are skipped.
    /// </summary>
    public void Reduce()
    {
        var removals = new List<AncestorCouple>();
        for (int index = 0; index < this.Couples.Count; ++index)
        {
            // Max and min put the two IDs in a fixed order for the comparison.
            int number1 = System.Math.Max(this.Couples[index].SubjectId, this.Couples[index].PartnerId);
            int number2 = System.Math.Min(this.Couples[index].SubjectId, this.Couples[index].PartnerId);
            if (number1 != 0)
            {
                for (int index2 = index + 1; index2 < this.Couples.Count; ++index2)
                {
                    int number3 = System.Math.Max(this.Couples[index2].SubjectId, this.Couples[index2].PartnerId);
                    int number4 = System.Math.Min(this.Couples[index2].SubjectId, this.Couples[index2].PartnerId);
                    if (number1 == number3 && number2 == number4)
                    {
                        removals.Add(this.Couples[index2]);
                        // Duplicates are only queued and have their SubjectId zeroed. They are
                        // removed after the scan so the indices stay valid while looping.
                        this.Couples[index2].SubjectId = 0;
                    }
                }
            }
        }
        for (int index = 0; index < removals.Count; ++index)
        {
            this.Couples.Remove(removals[index]);
        }
    }
}
