/*
 * Matches citations whose source ID passes a count comparison against a configured source number.
 * The operator and number come either from the settings or from constructor arguments.
 */
using System.Diagnostics;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermSourceNumber : CriteriaTerm
    {
        private readonly ICountCompare _comparer;
        private readonly CountComparison _comparison;
        private readonly int _sourceNumber;

        public TermSourceNumber(PropertiesContext pc, XmlElement valueElement)
        {
            // The source number is read as an optional setting.
            this._sourceNumber = pc.File.GetValueInt(valueElement, "criteria-source-number.source-number", required: false);
            string op = pc.File.GetValueString(valueElement, "criteria-source-number.operator");
            this._comparison = new CountComparison(op, this._sourceNumber);
            this._comparer = this._comparison.Comparer;

            // The title carries the operator and number, for example Source Number equal-to 7.
            SetItemTitle("Source Number", $"Source Number {op} {this._sourceNumber}");
        }
        public TermSourceNumber(int sourceNumber, string op)
        {
            SetItemTitle("Source Number", $"{op} {sourceNumber}");

            _sourceNumber = sourceNumber;
            _comparison = new CountComparison(op, sourceNumber);
            _comparer = _comparison.Comparer;
        }

        /// <summary>
        /// Only the citation overload is implemented here. A citation with no source never matches.
        /// </summary>
        public override bool Evaluate(Citation citation)
        {
            Source? source = citation.Source;
            if (source is null)
            { 
                return false;
            }

            // The source's ID is the count being compared, so equal-to with 7 matches citations of
            // source 7.
            return this._comparer.Compare(source.ID);
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(this._comparison.Operator);
            AppendPrefix(sb, depth + 1).Append("Comparand: ").Append(this._comparison.Comparand).AppendLine();
        }
    }
}
