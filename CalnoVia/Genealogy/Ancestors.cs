/*
 * Marks the subject's ancestors in a bit array indexed by person ID, optionally adding their
 * spouses and the subject. The work is timed and logged.
 */
using System.Reflection;
using CalnoVia.Utility;
using Timer = CalnoVia.Utility.Timer;

namespace CalnoVia.Genealogy;

public sealed class Ancestors
{
    private const int kMaxGenerations = 1024;
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());

    private readonly bool _includeSpouses;
    private readonly bool _includeSubject;
    private readonly int _maxGenerations;

    public Ancestors(int subjectId, int maxGenerations, bool includeSpouses, bool includeSubject, IndexById<Person> people)
    {
        // A value of -1 means the 1024-generation cap, and any larger request is clamped to 1024.
        this._maxGenerations = maxGenerations == -1 ? kMaxGenerations : System.Math.Min(maxGenerations, kMaxGenerations);
        this._includeSpouses = includeSpouses;
        this._includeSubject = includeSubject;
        var timer = new Timer();
        timer.Start();
        this.SelectedPeople = new BooleanBitArray(people.Length);
        // An unknown subject is logged, leaving every bit unset.
        if (people.TryGetItem(subjectId, out Person subject))
        {
            MarkAncestors(subject);
        }
        else
        {
            log.Error("Subject person {0} not found", subjectId);
        }
        long elapsed = timer.Stop(false);
        log.Info("Found ancestors of {0} in {1}ms", subjectId, elapsed.ToString("N0", System.Globalization.CultureInfo.InvariantCulture));
    }

    public BooleanBitArray SelectedPeople { get; private set; }

    public bool IsAncestor(Person person)
    {
        return SelectedPeople[person.ID];
    }

    /// <summary>
    /// The subject and the subject's spouses are marked only when includeSubject is set. The
    /// parents start at generation 1 either way.
    /// </summary>
    private void MarkAncestors(Person subject)
    {
        if (this._includeSubject)
        {
            this.SelectedPeople[subject.ID] = true;
            if (this._includeSpouses)
            {
                MarkSpouses(subject);
            }
        }
        if (subject.Father != null)
        {
            MarkAncestors(subject.Father, 1);
        }
        if (subject.Mother != null)
        {
            MarkAncestors(subject.Mother, 1);
        }
    }

    private void MarkAncestors(Person person, int generation)
    {
        this.SelectedPeople[person.ID] = true;
        if (this._includeSpouses)
        {
            MarkSpouses(person);
        }

        // With a maximum of 2, parents (1) and grandparents (2) are marked, and the grandparents'
        // parents are not.
        if (generation < this._maxGenerations)
        {
            if (person.Father != null)
            {
                MarkAncestors(person.Father, generation + 1);
            }
            if (person.Mother != null)
            {
                MarkAncestors(person.Mother, generation + 1);
            }
        }
    }

    /// <summary>
    /// Covers every family in which the person is a parent and marks any spouse found. Spouses' own
    /// ancestors are not followed.
    /// </summary>
    private void MarkSpouses(Person person)
    {
        for (int index = 0; index < person.Families.Count; ++index)
        {
            Family family = person.Families[index];
            if (family.Participants.IsParent(person))
            {
                Participant? partner = family.Participants.GetSpouseOf(person);
                if (partner != null)
                {
                    this.SelectedPeople[partner.Person.ID] = true;
                }
            }
        }
    }
}
