/*
 * Selects the male-line descendants of one subject person, optionally with the subject and with
 * spouses, so that each later Evaluate is a single bit lookup by person ID. The whole walk runs
 * once during construction. Initialize sizes the bit arrays, the first MarkChildren handles the
 * subject, and the recursive MarkChildren walks sons generation by generation through GetChildren,
 * calling MarkSpouses along the way. Spouses are gathered separately and merged into the selection
 * only after the walk, and the time taken is logged.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;
using Timer = CalnoVia.Utility.Timer;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("{" + nameof(_itemTitle) + "}")]
    sealed class TermDnaYDescendant : CriteriaTerm
    {
        private bool _incSpouses;
        private bool _incSubject;
        private int _subjectId;
        private int _maxGenerations;
        /// <summary>
        /// Holds one bit per person ID. After construction, a set bit means the term matches that
        /// person.
        /// </summary>
        private BooleanBitArray? _selectedPeople;
        /// <summary>
        /// Kept apart from the main array during the walk, so a spouse who is also a male-line
        /// descendant is not skipped as already visited.
        /// </summary>
        private BooleanBitArray? _selectedSpouses;      // Only allocated if includeSpouses

        private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()!);

        /// <summary>
        /// Incremented for each person and each spouse marked. It is logged with a tilde as an
        /// approximate total.
        /// </summary>
        private int count = 0;

        public override bool Evaluate(Person person)
        {
            return _selectedPeople![person.ID];
        }

        public TermDnaYDescendant(PropertiesContext context, XmlElement valueElement)
        {
            PropertyFile pf = context.File;

            SetItemTitle("Y DNA Descendant of", pf.GetValueString(valueElement, "item.title"));

            int id =            pf.GetValueInt     (valueElement, "criteria.subject"            , required: false);
            int maxGen =        pf.GetValueInt     (valueElement, "criteria.max-generations"    , required: false);
            bool incSpouses =   pf.GetValueBoolean (valueElement, "criteria.include-spouses"    , required: false);
            bool incSubject =   pf.GetValueBoolean (valueElement, "criteria.include-subject"    , required: false);

            Initialize(id, maxGen, incSubject, incSpouses);
        }

        public TermDnaYDescendant(int subjectId, int maxGenerations, bool includeSubject, bool includeSpouses)
        {
            Initialize(subjectId, maxGenerations, includeSubject, includeSpouses);
        }

        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(_selectedPeople))]
        private void Initialize(int subjectId, int maxGenerations, bool includeSubject, bool includeSpouses)
        {
            _subjectId = subjectId;
            _maxGenerations = maxGenerations;
            _incSubject = includeSubject;
            _incSpouses = includeSpouses;

            Timer timer = new();
            timer.Start();
            // Sized HighestID + 1 so that every existing ID is a valid index.
            _selectedPeople = new BooleanBitArray(Database.People.HighestID + 1);
            if (includeSpouses)
            {
                _selectedSpouses = new BooleanBitArray(Database.People.HighestID + 1);
            }

            if (Database.People.TryGetItem(_subjectId, out Person? person))
            {
                MarkChildren(person);
                if (includeSpouses)
                { 
                    // Spouses join the selection only now, after the walk, so they never trigger
                    // the already-visited checks.
                    _selectedPeople.Or(_selectedSpouses!);
                }
            }
            else
            { 
                // Without a subject, the arrays stay all false and the term matches nobody.
                log.Error("Person {0} not found for 'Y DNA Descendant of' term", _subjectId.ToString());
            }

            long tms = timer.Stop(false);
            log.Info("Found ~{0} descendants of #{1} in {2}ms", count.ToString(), _subjectId.ToString(), tms.ToString("N0", CultureInfo.InvariantCulture));
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            AppendPrefix(sb, depth + 1).Append("Subject: #").AppendLine(_subjectId.ToString());
            AppendPrefix(sb, depth + 1).Append("Generations: ").AppendLine(_maxGenerations.ToString());
            AppendPrefix(sb, depth + 1).Append("Include Subject: ").AppendLine(_incSubject.ToString());
            AppendPrefix(sb, depth + 1).Append("Include Spouses: ").AppendLine(_incSpouses.ToString());
        }

        /// <summary>
        /// Entry point for the subject. A subject who is not male yields an empty selection, even
        /// when include-subject is set. Sons start at generation 1. A son who is already marked,
        /// such as one listed as a child in two of the subject's families, is skipped.
        /// </summary>
        void MarkChildren(Person person)
        { 
            if (person.Gender != 'M')
            { 
                return;
            }

            if (_incSubject)
            { 
                _selectedPeople![person.ID] = true;
                ++count;
                if (_incSpouses)
                { 
                    MarkSpouses(person);
                }
            }

            List<Person> children = GetChildren(person);
            for (int i = 0; i < children.Count; i++)
            {
                if (_selectedPeople![children[i].ID])
                {
                    continue;
                }

                MarkChildren(children[i], generation: 1);
            }
        }

        /// <summary>
        /// Marks a son, then recurses while generation is below the maximum. With a maximum of 2,
        /// sons (generation 1) and grandsons (generation 2) are marked, but grandsons' sons are
        /// not. With a maximum of 0 or less, sons are still marked, because the check comes after
        /// marking. The already-marked test stops repeat visits.
        /// </summary>
        void MarkChildren(Person person, int generation)
        {
            if (_selectedPeople![person.ID])
            {
                return;
            }

            _selectedPeople[person.ID] = true;

            ++count;

            if (_incSpouses)
            { 
                MarkSpouses(person);
            }

            if (generation < _maxGenerations)
            {
                List<Person> children = GetChildren(person);
                for (int i = 0; i < children.Count; i++)
                {
                    if (_selectedPeople![children[i].ID])
                    {
                        continue;
                    }

                    MarkChildren(children[i], generation + 1);
                }
            }
        }

        /// <summary>
        /// Collects only male children, from every family in which the person is a parent. A son
        /// listed in several such families appears once per family.
        /// </summary>
        public static List<Person> GetChildren(Person person)
        {
            List<Person> children = new();

            List<Family> families = person.GetFamiliesWhereParent();
            for (int i = 0; i < families.Count; i++)
            {
                Family family = families[i];
                for (int j = 0; j < family.Participants.Count; j++)
                {
                    Participant participant = family.Participants[j];
                    if (participant.IsChild
                        && participant.Person.Gender == 'M')
                    { 
                        children.Add(family.Participants[j].Person);
                    }
                        
                }
            }

            return children;
        }

        /// <summary>
        /// Marks the other parent in each family where the person is a parent. The bit check keeps
        /// a spouse shared across families from being counted twice.
        /// </summary>
        private void MarkSpouses(Person person)
        { 
            for (int i = 0; i < person.Families.Count; ++i)
            { 
                Family family = person.Families[i];
                if (family.Participants.IsParent(person))
                { 
                    Participant? spouse = family.Participants.GetSpouseOf(person);
                    if (spouse is not null
                        && !_selectedSpouses![spouse.Person.ID])
                    { 
                        _selectedSpouses[spouse.Person.ID] = true;
                        ++count;
                    }
                }
            }
        }
    }
}
