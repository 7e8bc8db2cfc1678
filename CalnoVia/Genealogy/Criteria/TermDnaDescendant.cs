/*
 * Picks a DNA descendant term by the "criteria.dna-type" value ("mt", "x" or "y", matched
 * exactly), builds it from the same property element, and forwards Evaluate and Explain to it. Any
 * other value throws ArgumentException during construction.
 */
namespace CalnoVia.Genealogy.Criteria
{
    using System;
    using System.Diagnostics;
    using System.Text;
    using System.Xml;

    using CalnoVia.Properties;

    [DebuggerDisplay("{_itemTitle}")]
    internal sealed class TermDnaDescendant : CriteriaTerm
    {
        #region Private Fields

        private readonly CriteriaTerm term;

        #endregion Private Fields

        #region Constructors

        public TermDnaDescendant(PropertiesContext context, XmlElement valueElement)
        {
            var file = context.File;
            SetItemTitle("DNA Descendant of", file.GetValueString(valueElement, "item.title"));

            term = file.GetValueString(valueElement, "criteria.dna-type") switch
            {
                "mt" => new TermDnaMtDescendant(context, valueElement),
                "x" => new TermDnaXDescendant(context, valueElement),
                "y" => new TermDnaYDescendant(context, valueElement),
                _ => throw new ArgumentException("Unrecognized DNA type"),
            };
        }

        #endregion Constructors

        #region Evaluate

        public override bool Evaluate(Person person)
        {
            return term.Evaluate(person);
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            // Forwarded at the same depth, so this wrapper adds no line of its own, and its own
            // item title does not appear in the explanation.
            term.Explain(sb, depth);
        }

        #endregion Evaluate
    }
}
