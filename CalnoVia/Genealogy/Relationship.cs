/*
 * Holds one link in a relationship search: an ID (the person itself or the common ancestor found
 * for it), generation counts toward the target and the subject, and the child ID the link came
 * through.
 */
namespace CalnoVia.Genealogy;

public class Relationship
{
    public Relationship(
        int subjectID,
        int generationsToTarget,
        int generationsToSubject,
        int subjectChildId)
    {
        SubjectId = subjectID;
        GenerationsToTarget = generationsToTarget;
        GenerationsToSubject = generationsToSubject;
        SubjectChildId = subjectChildId;
    } // public Relationship(int, int, int, int)

    public Relationship(Relationship relationship)
    {
        SubjectId = relationship.SubjectId;
        GenerationsToTarget = relationship.GenerationsToTarget;
        GenerationsToSubject = relationship.GenerationsToSubject;
        SubjectChildId = relationship.SubjectChildId;
    } // public Relationship(Relationship)

    public int GenerationsToTarget { get; set; }

    public int GenerationsToSubject { get; set; }

    public int SubjectChildId { get; set; }

    public int SubjectId { get; set; }

    /// <summary>
    /// Each number is zero-padded, e.g. SubjectId 42 and GenerationsToTarget 3 give "S=00042,
    /// GT=03, …".
    /// </summary>
    public override string ToString() =>
        $"S={SubjectId:d5}, GT={GenerationsToTarget:d2}, GS={GenerationsToSubject:d2}, SC={SubjectChildId:d5}";
} // public class Relationship
