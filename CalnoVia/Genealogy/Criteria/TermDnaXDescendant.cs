/*
 * Selects the descendants of a subject through whom an X chromosome can pass, down to a maximum
 * generation: from a mother the walk goes to every child, from a father only to daughters. The
 * constructor does all the work. It optionally marks the subject at generation 0, then walks
 * children depth-first, with _reachedAt keeping the shallowest generation at which each person was
 * reached. Spouses collect in a separate array that is merged into _selectedPeople at the end, and
 * Evaluate is a bit lookup by ID.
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
    internal sealed class TermDnaXDescendant : CriteriaTerm
    {
        #region Private fields

        private bool _incSpouses;
        private bool _incSubject;
        private int _maxGenerations;
        private BooleanBitArray _selectedPeople;
        /// <summary>
        /// Allocated only when spouses are included, which is the only case in which MarkSpouses
        /// runs.
        /// </summary>
        private BooleanBitArray _selectedSpouses;
        private int _subjectId;
        /// <summary>
        /// Rough count for the log only.
        /// </summary>
        private int count;
        /// <summary>
        /// Shallowest generation at which the walk reached each person ID through the gender rule.
        /// </summary>
        private readonly Dictionary<int, int> _reachedAt = new Dictionary<int, int>();
        private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

        #endregion Private fields

        #region Evaluate

        /// <summary>
        /// The selection is complete once construction ends; this only reads the bit for the
        /// person's ID, in an array sized for IDs up to HighestID at construction.
        /// </summary>
        public override bool Evaluate(Person person)
        {
            return _selectedPeople[person.ID];
        }

        #endregion Evaluate

        #region Constructors

        public TermDnaXDescendant(PropertiesContext context, XmlElement valueElement)
        {
            var file = context.File;

            SetItemTitle("X DNA Descendant of", file.GetValueString(valueElement, "item.title"));

            int subjectId = file.GetValueInt(valueElement, "criteria.subject");
            int maxGenerations = file.GetValueInt(valueElement, "criteria.max-generations");
            bool incSpouses = file.GetValueBoolean(valueElement, "criteria.include-spouses");
            bool includeSubject = file.GetValueBoolean(valueElement, "criteria.include-subject");

            Initialize(subjectId, maxGenerations, includeSubject, incSpouses);
        }

        public TermDnaXDescendant(int subjectId, int maxGenerations, bool includeSubject, bool includeSpouses)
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
                // The subject is marked before the walk, at generation 0, so the check in
                // MarkChildren skips it if it shows up again as a child.
                if (includeSubject)
                {
                    _reachedAt[descendant.ID] = 0;
                    MarkPerson(descendant, includeSpouses);
                }
                // The walk starts at generation 0 whether or not the subject itself is included.
                MarkChildren(descendant, 0);
                if (includeSpouses)
                {
                    _selectedPeople.Or(_selectedSpouses);
                }
            }
            else
            {
                // A missing subject leaves the selection empty, so every person fails this term.
                log.Error("Person {0} not found for 'X DNA Descendant of' term", _subjectId.ToString());
            }

            long ms = timer.Stop(false);
            log.Info("Found ~{0} descendants of #{1} in {2}ms", count.ToString(), _subjectId.ToString(), ms.ToString("N0", CultureInfo.InvariantCulture));
        }

        #endregion Constructors

        #region Evaluate

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            AppendPrefix(sb, depth + 1).Append("Subject: #").AppendLine(_subjectId.ToString());
            AppendPrefix(sb, depth + 1).Append("Generations: ").AppendLine(_maxGenerations.ToString());
            AppendPrefix(sb, depth + 1).Append("Include Subject: ").AppendLine(_incSubject.ToString());
            AppendPrefix(sb, depth + 1).Append("Include Spouses: ").AppendLine(_incSpouses.ToString());
        }

        private void MarkPerson(Person subject, bool includeSpouses)
        {
            _selectedPeople[subject.ID] = true;
            count++;
            if (includeSpouses)
            {
                MarkSpouses(subject);
            }
        }

        private void MarkChildren(Person parent, int generation)
        {
            // The limit is checked before children are read, so children go no deeper than
            // _maxGenerations. With a limit of 2, children (1) and grandchildren (2) are taken and
            // nothing below them; a limit of 0 selects no descendants.
            if (generation < _maxGenerations)
            {
                var children = GetChildren(parent);
                for (int i = 0; i < children.Count; i++)
                {
                    Person child = children[i];
                    int reached;
                    if (!_reachedAt.TryGetValue(child.ID, out reached) || generation + 1 < reached)
                    {
                        // A father passes on only to a child whose Gender is 'F', a mother to
                        // every child, and a parent with any other Gender value to none. A child
                        // who fails this rule is neither marked nor recorded in _reachedAt.
                        if (((parent.Gender == 'M') && (child.Gender == 'F')) ||
                        (parent.Gender == 'F'))
                        {
                            // A child already reached at the same or a shallower generation is
                            // skipped, which keeps cycles from looping; one reached deeper before
                            // is walked again from here.
                            _reachedAt[child.ID] = generation + 1;
                            // A person already selected through another path is not marked or
                            // counted again.
                            if (!_selectedPeople[child.ID])
                            {
                                MarkPerson(child, _incSpouses);
                            }
                            MarkChildren(child, generation + 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gathers the child participants of each family where the person is a parent. A child in
        /// two such families appears twice, and the repeat adds nothing because it arrives at the
        /// same generation.
        /// </summary>
        public static List<Person> GetChildren(Person person)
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
        /// For each family in which the person is a parent, marks the spouse returned by
        /// GetSpouseOf, counting each spouse once.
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
                        // Spouses are marked into _selectedSpouses, which is merged into
                        // _selectedPeople after the walk, so a spouse who is also a descendant
                        // is still walked; nothing here recurses.
                        _selectedSpouses[spouse.Person.ID] = true;
                        count++;
                    }
                }
            }
        }

        #endregion Evaluate
    }
}
