/*
 * Matches people by inclusion status, selecting either those marked Included or those with any
 * other status, as the included setting chooses.
 */
using System.Diagnostics;
using System.Text;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermPersonIncluded : CriteriaTerm
    {
        public const string kIncluded = "included";
        public const string kExcluded = "excluded";

        private readonly bool _allowIncluded;

        public TermPersonIncluded(PropertiesContext context, XmlElement valueElement)
        {
            SetItemTitle("Included", context.File.GetValueString(valueElement, "item.title"));

            // Only the value included sets the flag. The value excluded, like any other value,
            // clears it.
            _allowIncluded = context.File.GetValueString(valueElement, "criteria.included") == kIncluded ? true : false;
        }

        public override bool Evaluate(Person person)
        {
            // When the flag is cleared, every status other than PersonIncluded.Included matches.
            return (person.Included == PersonIncluded.Included) == this._allowIncluded;
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            AppendPrefix(sb, depth + 1).Append("Included: ").AppendLine(this._allowIncluded.ToString());
        }
    }
}
