/*
 * Matches people whose attribute of a configured name passes a text predicate built from an
 * operator and a comparand. The attribute name is trimmed. The operator and comparand are read as
 * sub-entries under the element's own key, so they sit inside this term's entry.
 */
using System.Diagnostics;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;
using StringExtensions = CalnoVia.Text.StringExtensions;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{
//
// Tests the person by comparing the values of their 
// attribute of the specified name.
//
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermPersonAttribute : CriteriaTerm
    {
        private readonly string _comparand;
        private readonly string _name;
        private readonly string _operator;
        private readonly TextPredicate _predicate;

        public TermPersonAttribute(PropertiesContext context, XmlElement valueElement)
        {
            PropertyFile pageFile = context.File;

            SetItemTitle("Person Attribute", pageFile.GetValueString(valueElement,"item.title"));

            // Trimmed so that stray spaces in the setting do not make the attribute lookup miss.
            this._name = pageFile.GetValueString(valueElement,"criteria.attribute-name").Trim();

            string containerKey = valueElement.GetAttribute("k");
            // The element's k attribute names the container entry for the operator and comparand.
            this._operator =  pageFile.GetValueString(valueElement, containerKey, "operator", false);
            this._comparand = pageFile.GetValueString(valueElement, containerKey, "comparand", false);

            this._predicate = new TextPredicate(this._operator, this._comparand);
        }

        public override bool Evaluate(Person person)
        {
            // The predicate filters whatever value the person's attributes hold under the trimmed
            // name.
            return _predicate.Filter(person.Attributes[_name]);
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            AppendPrefix(sb, depth + 1).Append("Attribute: ").AppendLine(_name);
            AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(_operator);
            AppendPrefix(sb, depth + 1).Append("Comparand: ").AppendLine(_comparand);
        }
    }
}
