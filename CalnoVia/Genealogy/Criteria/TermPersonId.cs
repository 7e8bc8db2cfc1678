/*
 * Matches people whose numeric ID passes a count comparison against a subject ID. The operator
 * comes from the settings, or is fixed to equal-to when the term is built in code. Explain reports
 * the comparison's operator and comparand.
 */
using System.Diagnostics;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermPersonId : CriteriaTerm
    {
        private readonly ICountCompare _comparer;
        private readonly CountComparison _comparison;
        private readonly int _subjectId;

        public TermPersonId(PropertiesContext pc, XmlElement valueElement)
        {
            // A missing title becomes an empty string before it is passed on.
            SetItemTitle("ID", pc.File.GetValueString(valueElement, "item.title") ?? "");

            this._subjectId = pc.File.GetValueInt(valueElement, "criteria.subject", required: false);

            string op = pc.File.GetValueString(valueElement, "criteria-person-id.operator");

            this._comparison = new CountComparison(op, this._subjectId);
            this._comparer = _comparison.Comparer;
        }

        /// <summary>
        /// For example, new TermPersonId(42) matches only the person whose ID is 42.
        /// </summary>
        public TermPersonId(int subjectId)
        {
            SetItemTitle("ID", $"={subjectId}");
            _subjectId = subjectId;
            _comparison = new CountComparison("equal-to", subjectId);
            _comparer = _comparison.Comparer;
        }

        public override bool Evaluate(Person person)
        {
            // The person's ID is itself the count being compared.
            return _comparer.Compare(person.ID);
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(_comparison.Operator);
            AppendPrefix(sb, depth + 1).Append("Comparand: ").Append(_comparison.Comparand).AppendLine();
        }
    }
}
