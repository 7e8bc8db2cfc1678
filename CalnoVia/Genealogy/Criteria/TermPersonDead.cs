/*
 * Matches every person not flagged as living. Neither constructor reads anything, so the XML
 * settings are ignored, and the explanation is the fixed line Not Living.
 */
using System.Diagnostics;
using System.Text;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("Dead")]
    sealed class TermPersonDead : CriteriaTerm
    {
        public TermPersonDead()
        {
        }

        public TermPersonDead(PropertiesContext pc, XmlElement valueElement)
        {
        }

        public override bool Evaluate(Person person)
        {
            return !person.Living;
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            AppendPrefix(sb, depth).AppendLine("Not Living");
        }
    }
}
