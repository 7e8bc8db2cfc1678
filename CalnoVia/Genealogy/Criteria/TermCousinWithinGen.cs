/*
 * Selects cousins of a subject by going up a set number of generations to that subject's ancestors
 * and then taking every descendant of those ancestors. The work is done once, at construction:
 * Initialize finds the ancestors with AncestorsAtGeneration and wraps their IDs in a
 * TermDescendantOf. Evaluate then only consults that term's precomputed selection.
 */
namespace CalnoVia.Genealogy.Criteria
{
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Xml;

    using CalnoVia.Properties;
    using CalnoVia.Utility;

    [DebuggerDisplay("{_itemTitle}")]
    internal sealed class TermCousinWithinGen : CriteriaTerm
    {
        #region Private Fields

        /// <summary>
        /// Either the TermDescendantOf built from the ancestors, or a TermFalse when the subject is
        /// missing.
        /// </summary>
        private readonly CriteriaTerm _nestedTerm;
        private int _subjectId;
        private int _generations;
        private bool _incSpouses;

        #endregion Private Fields

        #region Constructors

        public TermCousinWithinGen(PropertiesContext context, XmlElement valueElement)
        {
            SetItemTitle("Cousin within Generations", context.File.GetValueString(valueElement, "item.title"));

            int subjectId = context.File.GetValueInt(valueElement, "criteria.subject");
            int generations = context.File.GetValueInt(valueElement, "criteria.max-generations");
            bool incSpouses = context.File.GetValueBoolean(valueElement, "criteria.include-spouses");

            _nestedTerm = Initialize(subjectId, generations, incSpouses);
        }

        public TermCousinWithinGen(int subjectId, int generations, bool includeSpouses)
        {
            _nestedTerm = Initialize(subjectId, generations, includeSpouses);
        }

        #endregion Constructors

        private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

        /// <summary>
        /// Stores the settings Explain reports, then returns the term that does the actual
        /// selection; the constructors assign the result to the readonly _nestedTerm.
        /// </summary>
        private CriteriaTerm Initialize(int subjectId, int generations, bool includeSpouses)
        {
            _subjectId = subjectId;
            _generations = generations;
            _incSpouses = includeSpouses;

            // A missing subject yields TermFalse, so every person fails this term; construction
            // does not throw.
            if (!Database.People.TryGetItem(_subjectId, out Person subject))
            {
                log.Error("Person {0} not found for 'Cousin within Generations' term", _subjectId.ToString());
                return new TermFalse();
            }

            AncestorsAtGeneration ancestorsAtGeneration = new AncestorsAtGeneration(subject, _generations, true);
            var ancestors = ancestorsAtGeneration.GetAncestors();
            foreach (var a in ancestors)
            {
                log.Info("Anc = {0} {1}", a.ID, a.Name.Format());
            }

            // Descendants are walked to 999 generations and the ancestors themselves are included
            // (includeSubject true); spouses follow this term's own setting.
            return new TermDescendantOf(ancestors.Select(person => person.ID).ToList(), 999, true, _incSpouses);
        }

        #region Evaluate

        /// <summary>
        /// The answer comes entirely from the nested term chosen at construction.
        /// </summary>
        public override bool Evaluate(Person person)
        {
            return _nestedTerm.Evaluate(person);
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            AppendPrefix(sb, depth + 1).Append("Subject: #").AppendLine(_subjectId.ToString());
            AppendPrefix(sb, depth + 1).Append("Generations: ").AppendLine(_generations.ToString());
            AppendPrefix(sb, depth + 1).Append("Include Spouses: ").AppendLine(_incSpouses.ToString());
        }

        #endregion Evaluate
    }
}
