/*
 * Matches every person flagged as living. No settings are read, and the explanation is the fixed
 * line Living.
 */
using System.Diagnostics;
using System.Text;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("Living")]
    sealed class TermPersonLiving : CriteriaTerm
    {
        public TermPersonLiving()
        {
        }

        /// <summary>
        /// The settings element is not read.
        /// </summary>
        public TermPersonLiving(PropertiesContext pc, XmlElement valueElement)
        {
        }

        public override bool Evaluate(Person person)
        {
            return person.Living;
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            AppendPrefix(sb, depth).AppendLine("Living");
        }
    }
}
