using System.Globalization;
using CalnoVia.Utility;
using Timer = CalnoVia.Utility.Timer;

namespace CalnoVia.Genealogy.Criteria;

/// <summary>
/// A cache of generational counts relative to a single subject.
/// </summary>
internal class RelativeGeneration
{
    private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

    // Each entry is the generation for the person based on the array index
    // Not assigned people have a value of 255
    // Included people have a generation assigned based on the type
    private readonly byte[] _generations;

    /// <summary>
    /// Returned for ids outside the array and for entries never reached.
    /// </summary>
    private const int kNotRelated = -1;
    /// <summary>
    /// Stored generations are capped at 250; 255 marks an unvisited entry, so any value above 250
    /// reads as unrelated.
    /// </summary>
    private const int kGenerationLimit = 250;

    /// <summary>
    /// Create a new relative generation count
    /// </summary>
    /// <param name="subjectId">The subject to find relatives for</param>
    /// <param name="type">The direction to march along family links</param>
    /// <param name="includeSpouses">Set to true to include spouses of the matching group</param>
    public RelativeGeneration(int subjectId, Direction type, bool includeSpouses)
    {
        SubjectId = subjectId;
        Type = type;
        IncludeSpouses = includeSpouses;

        // Set array size to cover every person ID
        int limit = Database.People.HighestID + 1;
        // Indexed directly by person ID, so the size is the highest ID plus one.
        _generations = new byte[limit];
        // The 255 fill must precede traversal because each visit keeps only a lower generation
        // than the stored one.
        InitializeArray(limit);

        Timer timer = new Timer();
        timer.Start();

        // Get the subject
        if (Database.People.TryGetItem(subjectId, out Person? subject))
        {
            // and traverse
            if (type == Direction.Ancestors)
            {
                FindAncestors(subject);
            }
            else
            {
                FindChildren(subject);
            }
        }
        else
        {
            log.Error("Person {0} not found", subjectId.ToString());
        }

        // Spouses are added after traversal so every relative already has a generation to pass on.
        if (includeSpouses)
        {
            MarkSpouses();
        }

        long ms = timer.Stop(false);
        log.Info("Found {0} relatives of #{1} in {2}ms", Count.ToString(), subjectId.ToString(), ms.ToString("N0", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Gets the subject we are finding relatives for
    /// </summary>
    public int SubjectId { get; private set; }

    /// <summary>
    /// Gets the direction relatives are found in
    /// </summary>
    public Direction Type { get; private set; }

    /// <summary>
    /// Gets a value indicating whether spouses or married relatives are included in the generation
    /// </summary>
    public bool IncludeSpouses { get; private set; }

    /// <summary>
    /// Gets the number of relatives found
    /// </summary>
    public int Count { get; private set; }

    /// <summary>
    /// Get the generation of a person relative to the subject
    /// </summary>
    /// <param name="personId">Person to check</param>
    /// <returns>0 or positive for relatives, -1 for non-relatives</returns>
    public int Generation(int personId)
    {
        // IDs below 1 and people added after construction are reported as unrelated.
        if (personId < 1 || personId >= _generations.Length)
        {
            return kNotRelated;
        }

        byte gen = _generations[personId];

        // See if the generation is not included
        if (gen > kGenerationLimit)
        {
            return kNotRelated;
        }

        return gen;
    }

    /// <summary>
    /// Find all relatives in the "child direction" of the subject relative to the subject (subject's children, grandchildren, etc.)
    /// </summary>
    /// <param name="subject">The subject to start with</param>
    private void FindChildren(Person subject)
    {
        // The subject is generation 0 and is set before recursing, so a loop back to the subject
        // stops at once.
        _generations[subject.ID] = 0;
        Count++;

        List<Person> children = GetChildren(subject);
        for (int i = 0; i < children.Count; i++)
        {
            FindChildren(children[i], 1);
        }
    }

    /// <summary>
    /// Find all relatives in the "child direction" of a person relative to the subject (subject's children, grandchildren, etc.)
    /// </summary>
    /// <param name="person">Person to find relatives of</param>
    /// <param name="generation">Generational difference between the subject and this</param>
    private void FindChildren(Person person, int generation)
    {
        // If this person was already found at the same or a closer generation by another route, stop
        if (generation >= _generations[person.ID])
        {
            return;
        }

        // Unlike the ancestor walk this is not capped, so a depth above 255 wraps in the byte
        // cast.
        _generations[person.ID] = (byte)generation;
        // Count grows each time a shorter path overwrites a person, so one person may be counted
        // more than once.
        Count++;

        // Find all their children as well
        List<Person> children = GetChildren(person);
        for (int i = 0; i < children.Count; i++)
        {
            FindChildren(children[i], generation + 1);
        }
    }

    /// <summary>
    /// Get the children of a person
    /// </summary>
    /// <param name="person">The person to use</param>
    public List<Person> GetChildren(Person person)
    {
        List<Person> children = [];
        // Children are gathered only from families where this person is a parent.
        List<Family> families = person.GetFamiliesWhereParent();

        for (int i = 0; i < families.Count; i++)
        {
            Family family = families[i];
            for (int j = 0; j < family.Participants.Count; j++)
            {
                if (family.Participants[j].IsChild)
                {
                    children.Add(family.Participants[j].Person);
                }
            }
        }

        return children;
    }

    /// <summary>
    /// Find all relatives in the "parent direction" of the subject
    /// </summary>
    /// <param name="subject">The subject to start with</param>
    private void FindAncestors(Person subject)
    {
        // The subject is generation 0 and is visited before its parents.
        _generations[subject.ID] = 0;
        Count++;

        if (subject.Father != null)
        {
            FindAncestors(subject.Father, 1);
        }

        if (subject.Mother != null)
        {
            FindAncestors(subject.Mother, 1);
        }
    }

    /// <summary>
    /// Find all relatives in the "parent direction" of a person relative to the subject
    /// </summary>
    /// <param name="person">Person to find relatives of</param>
    /// <param name="generation">Generational difference between the subject and this</param>
    private void FindAncestors(Person person, int generation)
    {
        // If this person was already found at the same or a closer generation by another route, stop
        if (generation >= _generations[person.ID])
        {
            return;
        }

        // Capping at 250 keeps the value below the 255 unvisited marker.
        _generations[person.ID] = (byte)Math.Min(generation, kGenerationLimit);
        Count++;

        // Find all their parents as well
        if (person.Father != null)
        {
            FindAncestors(person.Father, generation + 1);
        }

        if (person.Mother != null)
        {
            FindAncestors(person.Mother, generation + 1);
        }
    }

    /// <summary>
    /// Add spouses for all people in a generation
    /// </summary>
    private void MarkSpouses()
    {
        // For each person already selected
        int highestId = Database.People.HighestID;
        // Spouses marked during this loop have ids that may come later, and their own spouses are
        // then added too, since Generation reads them as related.
        for (int id = 0; id <= highestId; id++)
        {
            // Get the generation
            int gen = Generation(id);
            if (gen != kNotRelated)
            {
                Person person = Database.People[id];

                // For each family
                for (int j = 0; j < person.Families.Count; j++)
                {
                    Family family = person.Families[j];

                    // If this person is a parent
                    if (family.Participants.IsParent(person))
                    {
                        // Add the other parent if they are not already included
                        Participant? spouse = family.Participants.GetSpouseOf(person);
                        // Relatives already placed keep their own generation; a new spouse takes
                        // their partner's generation.
                        if (spouse is not null && Generation(spouse.Person.ID) == kNotRelated)
                        {
                            _generations[spouse.Person.ID] = (byte)gen;
                            Count++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mark every array entry as not yet set
    /// </summary>
    /// <param name="limit">Size of the array</param>
    private void InitializeArray(int limit)
    {
        for (int i = 0; i < limit; i++)
        {
            // 255 means not yet reached; Generation reports anything above 250 as unrelated.
            _generations[i] = 255;
        }
    }

    /// <summary>
    /// The family tree direction relatives are found through
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// The subject's parents, grandparents, etc.
        /// </summary>
        Ancestors,

        /// <summary>
        /// The subject's children, grandchildren, etc.
        /// </summary>
        Descendants,
    }
}

/// <summary>
/// Centralized access to a global cache of relatives based on subject
/// </summary>
internal class RelativeGenerations
{
    // Keep track of the direction and subject of each relative generation
    private readonly List<RelativeGeneration> _cache;

    /// <summary>
    /// Create a global cache of relative generations
    /// </summary>
    public RelativeGenerations()
    {
        // Nothing is ever added here, so every request builds a new RelativeGeneration.
        _cache = [];
    }

    /// <summary>
    /// Get an existing relative generation or create a new one
    /// </summary>
    /// <param name="subjectId">Person to start from</param>
    /// <param name="type">Direction to look in</param>
    /// <param name="includeSpouses">Whether to include spouses of 'type' relatives</param>
    /// <returns>The relative generation</returns>
    public RelativeGeneration GetRelativeGeneration(int subjectId, RelativeGeneration.Direction type, bool includeSpouses)
    {
        // See if we have a matching cache entry
        RelativeGeneration? cached = GetCacheEntry(subjectId, type, includeSpouses);
        // A cache miss builds a full traversal, which costs time proportional to the number of
        // people.
        cached ??= new RelativeGeneration(subjectId, type, includeSpouses);

        return cached;
    }

    /// <summary>
    /// Search the cache for a matching RelativeGeneration
    /// </summary>
    /// <param name="subjectId">The subject</param>
    /// <param name="type">The type</param>
    /// <param name="includeSpouses">Whether spouses are included</param>
    /// <returns>The matching relative generation or null if not found</returns>
    private RelativeGeneration? GetCacheEntry(int subjectId, RelativeGeneration.Direction type, bool includeSpouses)
    {
        foreach (RelativeGeneration relative in _cache)
        {
            // An entry is matched on subject, direction and spouse setting together.
            if (relative.SubjectId == subjectId && relative.Type == type && relative.IncludeSpouses == includeSpouses)
            {
                return relative;
            }
        }

        return null;
    }
}
