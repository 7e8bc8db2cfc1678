using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;
using Timer = CalnoVia.Utility.Timer;

namespace CalnoVia.Genealogy.Criteria;

/// <summary>
/// Limit people to the ancestors of a person
/// </summary>
[DebuggerDisplay("{_itemTitle}")]
internal sealed class TermAncestorOf : CriteriaTerm
{
    private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

    // Cache the expansive matching subject data
    private BooleanBitArray? _selectedPeople;

    // Number of people selected
    private int _count;

    // Settings for criteria
    private bool _incSubject;
    /// <summary>
    /// Set by IncludeOthers when any extra group is requested, letting the walk skip MarkOthers
    /// entirely.
    /// </summary>
    private bool _incOthers;
    private bool _incSpouses;
    private bool _incSiblings;
    private bool _incSiblingSpouses;
    private int _maxGenerations;
    private int _subjectId;

    /// <summary>
    /// Create a new ancestor criteria term
    /// </summary>
    /// <param name="context">Global properties</param>
    /// <param name="valueElement">XML containing term context</param>
    public TermAncestorOf(PropertiesContext context, XmlElement valueElement)
    {
        SetItemTitle("Ancestor of", context.File.GetValueString(valueElement, "item.title"));

        // Get our values
        int subjectId = context.File.GetValueInt(valueElement, "criteria.subject", false);
        int maxGenerations = context.File.GetValueInt(valueElement, "criteria.max-generations", false);
        bool includeSpouses = context.File.GetValueBoolean(valueElement, "criteria.include-spouses", false);
        bool includeSubject = context.File.GetValueBoolean(valueElement, "criteria.include-subject", false);
        bool includeSiblings = context.File.GetValueBoolean(valueElement, "criteria.include-siblings", false);
        bool includeSiblingSpouses = context.File.GetValueBoolean(valueElement, "criteria.include-sibling-spouses", false);

        Initialize(subjectId, maxGenerations, includeSubject, includeSpouses, includeSiblings, includeSiblingSpouses);
    }

    /// <summary>
    /// Create a new ancestor criteria term for internal use
    /// </summary>
    /// <param name="subjectId">Subject of the ancestors</param>
    /// <param name="maxGenerations">Maximum number of ancestor generations</param>
    /// <param name="includeSubject">True to include the subject in the match group</param>
    /// <param name="includeSpouses">True to include the subject's spouses in the match group</param>
    /// <param name="includeSiblings">True to include the subject's siblings in the match group</param>
    /// <param name="includeSiblingSpouses">True to include the subject's siblings' spouses in the match group</param>
    public TermAncestorOf(int subjectId, int maxGenerations, bool includeSubject, bool includeSpouses, bool includeSiblings, bool includeSiblingSpouses)
    {
        Initialize(subjectId, maxGenerations, includeSubject, includeSpouses, includeSiblings, includeSiblingSpouses);
    }

    /// <summary>
    /// Evaluate a person
    /// </summary>
    /// <param name="person">Person to evaluate</param>
    /// <returns>True if the criteria is met</returns>
    public override bool Evaluate(Person person)
    {
        // Ids above the highest id known at construction are not covered by the array.
        return _selectedPeople![person.ID];
    }

    /// <summary>
    /// Initialize the object
    /// </summary>
    /// <param name="subjectId">The subject of the list</param>
    /// <param name="maxGenerations">The generations to include</param>
    /// <param name="includeSubject">True to include the subject in the match group</param>
    /// <param name="includeSpouses">True to include the subject's spouses in the match group</param>
    /// <param name="includeSiblings">True to include the subject's siblings in the match group</param>
    /// <param name="includeSiblingSpouses">True to include the subject's siblings' spouses in the match group</param>
    [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(_selectedPeople))]
    private void Initialize(int subjectId, int maxGenerations, bool includeSubject, bool includeSpouses, bool includeSiblings, bool includeSiblingSpouses)
    {
        // Remember settings
        _subjectId = subjectId;
        // Generation 1 is the parents, so 0 or less still marks the parents but goes no further.
        _maxGenerations = maxGenerations;
        _incSubject = includeSubject;
        // Each IncludeOthers call may turn on _incOthers as it stores its flag.
        _incSpouses = IncludeOthers(includeSpouses);
        _incSiblings = IncludeOthers(includeSiblings);
        // Sibling spouses apply only when siblings are included too.
        _incSiblingSpouses = IncludeOthers(includeSiblings && includeSiblingSpouses);

        // Prepare the BitArray
        Timer timer = new Timer();
        timer.Start();
        // Sized to the highest id plus one so person ids index it directly.
        _selectedPeople = new BooleanBitArray(Database.People.HighestID + 1);

        // Get the subject
        if (Database.People.TryGetItem(_subjectId, out Person? subject))
        {
            MarkAncestors(subject);
        }
        else
        {
            log.Error("Person {0} not found for 'Ancestor of' term", _subjectId.ToString());
        }

        long ms = timer.Stop(false);
        log.Info("Found {0} people for ancestors of #{1} in {2}ms", _count.ToString(), _subjectId.ToString(), ms.ToString("N0", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Remember that we need to include other people in the included group, and return the value being evaluated
    /// </summary>
    /// <param name="includeOthers">Whether to include other people</param>
    /// <returns>includedOthers, as passed in</returns>
    private bool IncludeOthers(bool includeOthers)
    {
        if (includeOthers)
        {
            _incOthers = true;
        }

        return includeOthers;
    }

    /// <summary>
    /// Mark a person as being an ancestor of the subject, as well as ancestors of the subject and other subject people
    /// </summary>
    /// <param name="subject">The subject of the list</param>
    private void MarkAncestors(Person subject)
    {
        // If inclusion is chosen, add the subject, spouse, siblings, siblings' spouse as appropriate
        if (_incSubject)
        {
            // Extras around the subject are marked only when the subject itself is included.
            _selectedPeople![subject.ID] = true;
            _count++;
            if (_incOthers)
            {
                MarkOthers(subject, _incSpouses, _incSiblings);
            }
        }

        // Add the subject's ancestors
        if (subject.Father != null)
        {
            MarkAncestors(subject.Father, 1);
        }

        if (subject.Mother != null)
        {
            MarkAncestors(subject.Mother, 1);
        }
    }

    /// <summary>
    /// Mark an ancestor of the subject, plus any ancestors not already marked
    /// </summary>
    /// <param name="person">Ancestor of a subject</param>
    /// <param name="generation">Generation of ancestor</param>
    private void MarkAncestors(Person person, int generation)
    {
        // Add this person
        _selectedPeople![person.ID] = true;
        _count++;

        // If inclusion is chosen, add the spouse, siblings, siblings' spouse as appropriate
        if (_incOthers)
        {
            MarkOthers(person, _incSpouses, _incSiblings);
        }

        // Add any ancestors as well
        if (generation < _maxGenerations)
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
    /// Mark spouses, siblings and others per settings
    /// </summary>
    /// <param name="person">The person to process</param>
    /// <param name="includeSpouses">whether to include spouses</param>
    /// <param name="includeSiblings">whether to include siblings</param>
    private void MarkOthers(Person person, bool includeSpouses, bool includeSiblings)
    {
        // For each of this person's families
        for (int i = 0; i < person.Families.Count; i++)
        {
            Family family = person.Families[i];

            // See if this person is a parent in the family and thus the other is a spouse
            bool isParent = family.Participants.IsParent(person);

            // Mark spouses
            if (includeSpouses & isParent)
            {
                Participant? spouse = family.Participants.GetSpouseOf(person);
                if (spouse != null)
                {
                    _selectedPeople![spouse.Person.ID] = true;
                    _count++;
                }
            }

            // Mark siblings
            if (includeSiblings && !isParent)
            {
                // For this person's parents, find their other children as well
                for (int j = 0; j < family.Participants.Count; j++)
                {
                    Participant sibling = family.Participants[j];
                    if (sibling.IsChild)
                    {
                        _selectedPeople![sibling.Person.ID] = true;
                        _count++;
                        if (_incSiblingSpouses)
                        {
                            // A sibling's spouses are added without recursing into that sibling's
                            // siblings.
                            MarkOthers(sibling.Person, true, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Describe how the filter works
    /// </summary>
    /// <param name="sb">StringBuilder to append to</param>
    /// <param name="depth">Number of indents</param>
    public override void Explain(StringBuilder sb, int depth)
    {
        base.Explain(sb, depth);
        AppendPrefix(sb, depth + 1).Append("Subject: #").AppendLine(_subjectId.ToString());
        AppendPrefix(sb, depth + 1).Append("Max Generations: ").AppendLine(_maxGenerations.ToString());
        AppendPrefix(sb, depth + 1).Append("Include Subject: ").AppendLine(_incSubject.ToString());
        AppendPrefix(sb, depth + 1).Append("Include Spouses: ").AppendLine(_incSpouses.ToString());
        AppendPrefix(sb, depth + 1).Append("Include Siblings: ").AppendLine(_incSiblings.ToString());
        AppendPrefix(sb, depth + 1).Append("Include Sibling Spouses: ").AppendLine(_incSiblingSpouses.ToString());
    }
}
