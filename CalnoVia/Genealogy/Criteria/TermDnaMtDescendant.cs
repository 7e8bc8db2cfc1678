/*
 * Selects the descendants of a subject along female lines only, down to a maximum generation,
 * optionally with the subject and with the spouses of everyone selected. The constructor does all
 * the work: MarkChildren walks depth-first and marks every child it reaches, but continues only
 * below people whose Gender is 'F'. Spouses gathered in a separate array are merged into
 * _selectedPeople after the walk, and Evaluate then only reads the bit for the person's ID.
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
    internal sealed class TermDnaMtDescendant : CriteriaTerm
    {
        #region Private fields

        /// <summary>
        /// Indexed by person ID and sized HighestID + 1; it also serves as the visited set of the
        /// walk.
        /// </summary>
        private BooleanBitArray _selectedPeople;
        /// <summary>
        /// Allocated only when spouses are included; MarkSpouses is called only in that case.
        /// </summary>
        private BooleanBitArray _selectedSpouses;
        private bool _incSpouses;
        private bool _incSubject;
        private int _maxGenerations;
        private int _subjectId;
        /// <summary>
        /// Rough count for the log; spouses and descendants are counted separately.
        /// </summary>
        private int count;
        private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

        #endregion Private fields

        #region Constructors

        public TermDnaMtDescendant(PropertiesContext context, XmlElement valueElement)
        {
            SetItemTitle("MT DNA Descendant of", context.File.GetValueString(valueElement, "item.title"));

            int subjectId = context.File.GetValueInt(valueElement, "criteria.subject");
            int maxGenerations = context.File.GetValueInt(valueElement, "criteria.max-generations");
            bool incSpouses = context.File.GetValueBoolean(valueElement, "criteria.include-spouses");
            bool includeSubject = context.File.GetValueBoolean(valueElement, "criteria.include-subject");

            Initialize(subjectId, maxGenerations, includeSubject, incSpouses);
        }

        public TermDnaMtDescendant(int subjectId, int maxGenerations, bool includeSubject, bool includeSpouses)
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
                    _selectedPeople.Or(_selectedSpouses);
                }
            }
            else
            {
                // A missing subject leaves the selection empty, so every person fails this term.
                log.Error("Person {0} not found for 'MT DNA Descendant of' term", _subjectId.ToString());
            }

            long ms = timer.Stop(false);
            log.Info("Found ~{0} descendants of #{1} in {2}ms", count.ToString(), _subjectId.ToString(), ms.ToString("N0", CultureInfo.InvariantCulture));
        }

        #endregion Constructors

        #region Evaluate

        public override bool Evaluate(Person person)
        {
            return _selectedPeople[person.ID];
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            AppendPrefix(sb, depth + 1).Append("Subject: #").AppendLine(_subjectId.ToString());
            AppendPrefix(sb, depth + 1).Append("Generations: ").AppendLine(_maxGenerations.ToString());
            AppendPrefix(sb, depth + 1).Append("Include Subject: ").AppendLine(_incSubject.ToString());
            AppendPrefix(sb, depth + 1).Append("Include Spouses: ").AppendLine(_incSpouses.ToString());
        }

        #endregion Evaluate

        private void MarkChildren(Person person)
        {
            // The subject is marked before the gender check, so a male subject can still select
            // himself even though none of his children are selected.
            if (_incSubject)
            {
                _selectedPeople[person.ID] = true;
                count++;
                if (_incSpouses)
                {
                    MarkSpouses(person);
                }
            }

            // Any Gender other than 'F' ends the walk here, so a subject who is not 'F' selects no
            // descendants at all.
            if (person.Gender != 'F')
            {
                return;
            }

            var children = GetChildren(person);
            for (int i = 0; i < children.Count; i++)
            {
                // Children start at generation 1 whatever the limit.
                if (!_selectedPeople[children[i].ID])
                {
                    MarkChildren(children[i], 1);
                }
            }
        }

        private void MarkChildren(Person person, int generation)
        {
            // A person is walked only the first time they are reached, at whatever generation that
            // depth-first path gives; unlike TermDescendantOf, there is no later re-walk from a
            // shallower generation.
            if (!_selectedPeople[person.ID])
            {
                _selectedPeople[person.ID] = true;
                count++;
                if (_incSpouses)
                {
                    MarkSpouses(person);
                }

                // Sons are marked but their children are not walked. With a female subject and a
                // limit of 3, a daughter (1) and her son (2) are selected but the son's children
                // are not, while the children (3) of the daughter's daughter are selected.
                if (person.Gender != 'F')
                {
                    return;
                }

                if (generation < _maxGenerations)
                {
                    var children = GetChildren(person);
                    for (int i = 0; i < children.Count; i++)
                    {
                        if (!_selectedPeople[children[i].ID])
                        {
                            MarkChildren(children[i], generation + 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every child participant of each family where the person is a parent; the callers skip
        /// children already selected, so repeats do nothing.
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
    }
}
