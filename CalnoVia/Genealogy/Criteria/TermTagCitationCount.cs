/*
 * Counts the citations on a tag that satisfy an AND criteria tree and checks the count with a
 * comparison read from the settings. The tree comes from GetCriteriaTree, which a subclass can
 * override to read a different entry. When the comparer reports TrueIfAny, the first matching
 * citation decides the result.
 */
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{
    class TermTagCitationCount : CriteriaTerm
    {
        protected readonly TermAndOr _andTerm;
        private readonly CountComparison _comparison;
        private readonly ICountCompare _comparer;

        public TermTagCitationCount(PropertiesContext context, XmlElement valueElement)
        {
            SetItemTitle("Citation Count", context.File.GetValueString(valueElement, "item.title"));

            _comparison = new CountComparison(context, valueElement);
            _comparer = _comparison.Comparer;

            XmlElement criteriaTree = GetCriteriaTree(valueElement);
            _andTerm = InitializeAndTerm(context, criteriaTree);
        }

        public override bool Evaluate(Person person, Tag tag)
        {
            // For example, a tag with three citations of which two match passes a count of 2 to
            // the comparer.
            int count = 0;

            for (int i = 0; i < tag.Citations.Count; ++i)
            {
                if (_andTerm.Evaluate(tag.Citations[i]))
                {
                    if (_comparer.TrueIfAny)
                    {
                        return true;
                    }

                    ++count;
                }
            }

            return _comparer.Compare(count);
        }

        /// <summary>
        /// A missing criteria-tree-citations entry throws InitializationException, which stops
        /// construction.
        /// </summary>
        protected virtual XmlElement GetCriteriaTree(XmlElement valueElement)
        { 
            XmlElement? treeElement = valueElement.SelectSingleNode("p[@k='criteria-tree-citations']") as XmlElement;

           return treeElement
                ?? throw new InitializationException(nameof(treeElement));
        }

        /// <summary>
        /// The root is set to AND after construction, so every child term must hold for a citation
        /// to be counted.
        /// </summary>
        static TermAndOr InitializeAndTerm(PropertiesContext propertiesContext, XmlElement valueElement)
        {
            TermAndOr andTerm = new(propertiesContext, valueElement, isRootTerm: true);
            andTerm.IsAnd = true;

            return andTerm;
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            if (_andTerm.Count > 0)
            {
                _andTerm.Explain(sb, depth + 1);
            }

            // The operator and comparand follow the tree in the explanation.
            AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(_comparison.Operator);
            AppendPrefix(sb, depth + 1).Append("Comparand: ").AppendLine(_comparison.Comparand.ToString());
        }
    }
}
