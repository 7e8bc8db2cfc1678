/*
 * Selects the descendants of one subject, or of several at once, down to a maximum generation,
 * optionally with the subjects themselves and with the spouses of everyone selected. All the work
 * happens in the constructor. Initialize walks children depth-first through GetChildren and sets
 * bits in _selectedPeople, collects spouses in a separate array that is merged in at the end, and
 * logs roughly how many people were marked and how long the walk took. Evaluate is then a bit
 * lookup by person ID.
 */
namespace CalnoVia.Genealogy.Criteria
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;
    using System.Xml;

    using CalnoVia.Properties;
    using CalnoVia.Utility;

    [DebuggerDisplay("{_itemTitle}")]
    internal sealed class TermDescendantOf : CriteriaTerm
    {
        #region Private fields

        private bool _incSpouses;
        private bool _incSubject;
        private int _subjectId;
        private int _maxGenerations;
        /// <summary>
        /// Sized HighestID + 1 at construction, so any ID up to HighestID indexes it directly.
        /// </summary>
        private BooleanBitArray _selectedPeople;
        /// <summary>
        /// Allocated only when spouses are included; MarkSpouses runs only in that case, so it is
        /// never read while null.
        /// </summary>
        private BooleanBitArray _selectedSpouses;
        /// <summary>
        /// Approximate tally for the log only. A spouse who is also a descendant, or a subject
        /// marked through more than one path, is counted more than once.
        /// </summary>
        private int count;
        /// <summary>
        /// Shallowest generation at which each person ID has been reached; the list constructor
        /// shares one map across all of its subjects.
        /// </summary>
        private readonly Dictionary<int, int> _reachedAt = new Dictionary<int, int>();
        private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

        #endregion Private fields

        #region Constructors

        public TermDescendantOf(PropertiesContext context, XmlElement valueElement)
        {
            SetItemTitle("Descendant of", context.File.GetValueString(valueElement, "item.title"));

            int subjectId = context.File.GetValueInt(valueElement, "criteria.subject");
            int maxGenerations = context.File.GetValueInt(valueElement, "criteria.max-generations");
            bool incSpouses = context.File.GetValueBoolean(valueElement, "criteria.include-spouses");
            bool includeSubject = context.File.GetValueBoolean(valueElement, "criteria.include-subject");

            Initialize(subjectId, maxGenerations, includeSubject, incSpouses);
        }

        public TermDescendantOf(int subjectId, int maxGenerations, bool includeSubject, bool includeSpouses)
        {
            Initialize(subjectId, maxGenerations, includeSubject, includeSpouses);
        }

        [MemberNotNull(nameof(_selectedPeople))]
        private void Initialize(int subjectId, int maxGenerations, bool includeSubject, bool includeSpouses)
        {
            _subjectId = subjectId;
            _maxGenerations = maxGenerations;
            _incSubject = includeSubject;
            _incSpouses = includeSpouses;

            Timer timer = new Timer();
            timer.Start();
            _selectedPeople = new BooleanBitArray(Database.People.HighestID + 1);
            if (includeSpouses)
            {
                _selectedSpouses = new BooleanBitArray(Database.People.HighestID + 1);
            }
            Person descendant;
            if (Database.People.TryGetItem(_subjectId, out descendant))
            {
                MarkChildren(descendant);
                if (includeSpouses)
                {
                    // Merged only after the walk, so a spouse who is also a descendant is still
                    // marked and counted as a descendant and gets their own spouses marked.
                    _selectedPeople.Or(_selectedSpouses);
                }
            }
            else
            {
                // A missing subject is only logged; the bit array stays empty, so every person
                // fails this term.
                log.Error("Person {0} not found for 'Descendant of' term", _subjectId.ToString());
            }

            long ms = timer.Stop(false);
            log.Info("Found ~{0} descendants of #{1} in {2}ms", count.ToString(), _subjectId.ToString(), ms.ToString("N0", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Several subjects share one bit array, so a shared line is walked again only when it is
        /// reached at a shallower generation; _subjectId stays 0 here.
        /// </summary>
        public TermDescendantOf(IList<int> subjects, int maxGenerations, bool includeSubject, bool includeSpouses)
        {
            Initialize(subjects, maxGenerations, includeSubject, includeSpouses);
        }

        [MemberNotNull(nameof(_selectedPeople))]
        private void Initialize(IList<int> subjects, int maxGenerations, bool includeSubject, bool includeSpouses)
        {
            _maxGenerations = maxGenerations;
            _incSubject = includeSubject;
            _incSpouses = includeSpouses;

            Timer timer = new Timer();
            timer.Start();
            _selectedPeople = new BooleanBitArray(Database.People.HighestID + 1);
            if (includeSpouses)
            {
                _selectedSpouses = new BooleanBitArray(Database.People.HighestID + 1);
            }
            // Subjects are walked in list order, each with the generation limit counted from that
            // subject; missing IDs are logged and skipped.
            for (int i = 0; i < subjects.Count; i++)
            {
                Person descendant;
                if (Database.People.TryGetItem(subjects[i], out descendant))
                {
                    MarkChildren(descendant);
                }
                else
                {
                    log.Error("Person {0} not found for 'Descendant of' term", subjects[i].ToString());
                }
            }

            if (includeSpouses)
            {
                _selectedPeople.Or(_selectedSpouses);
            }

            long ms = timer.Stop(false);
            log.Info("Found ~{0} descendants in {1}ms", count.ToString(), ms.ToString("N0", CultureInfo.InvariantCulture));
        }

        #endregion Constructors

        #region Evaluate

        public override bool Evaluate(Person person)
        {
            return _selectedPeople[person.ID];
        }

        private void MarkChildren(Person subject)
        {
            if (_incSubject)
            {
                _selectedPeople[subject.ID] = true;
                count++;
                if (_incSpouses)
                {
                    MarkSpouses(subject);
                }
            }

            // Children start at generation 1 whatever the limit, so even a limit of 0 or 1 selects
            // the subject's children. With a limit of 2 the walk marks children and grandchildren
            // and stops there.
            var children = GetChildren(subject);
            for (int i = 0; i < children.Count; i++)
            {
                // People already reached at the same or a shallower generation are skipped, which
                // prevents walking the same line twice and ends cycles in bad data.
                MarkChildren(children[i], 1);
            }
        }

        private void MarkChildren(Person person, int generation)
        {
            int reached;
            // A person reached again at a shallower generation is walked again, so the limit
            // counts from the shortest path. For example, a person reached first at generation 3
            // with a limit of 4 and later at generation 1 is re-walked with room for three
            // generations below.
            if (!_reachedAt.TryGetValue(person.ID, out reached) || generation < reached)
            {
                _reachedAt[person.ID] = generation;
                // Marking, counting and spouse marking happen once per person, even when the walk
                // below that person repeats.
                if (!_selectedPeople[person.ID])
                {
                    _selectedPeople[person.ID] = true;
                    count++;
                    if (_incSpouses)
                    {
                        MarkSpouses(person);
                    }
                }

                if (generation < _maxGenerations)
                {
                    var children = GetChildren(person);
                    for (int i = 0; i < children.Count; i++)
                    {
                        MarkChildren(children[i], generation + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Collects the child participants of each family in which the person is a parent. A child
        /// listed in two such families appears twice; the second visit comes at the same generation
        /// and the _reachedAt check skips it.
        /// </summary>
        public List<Person> GetChildren(Person person)
        {
            List<Person> children = [];
            var families = person.GetFamiliesWhereParent();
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
        /// For each family where the person is a parent, marks the spouse returned by GetSpouseOf
        /// in _selectedSpouses, counting each spouse once.
        /// </summary>
        private void MarkSpouses(Person person)
        {
            for (int i = 0; i < person.Families.Count; i++)
            {
                Family family = person.Families[i];
                if (family.Participants.IsParent(person))
                {
                    Participant? spouse = family.Participants.GetSpouseOf(person);
                    if (spouse != null && !_selectedSpouses[spouse.Person.ID])
                    {
                        _selectedSpouses[spouse.Person.ID] = true;
                        count++;
                    }
                }
            }
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            // _subjectId stays 0 for terms built from a list of subjects.
            AppendPrefix(sb, depth + 1).Append("Subject: #").AppendLine(_subjectId.ToString());
            AppendPrefix(sb, depth + 1).Append("Max Generations: ").AppendLine(_maxGenerations.ToString());
            AppendPrefix(sb, depth + 1).Append("Include Subject: ").AppendLine(_incSubject.ToString());
            AppendPrefix(sb, depth + 1).Append("Include Spouses: ").AppendLine(_incSpouses.ToString());
        }

        #endregion Evaluate
    }
}
