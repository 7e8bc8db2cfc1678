/*
 * Counts a person's name tags that satisfy the configured AND criteria tree and passes the count
 * to the comparer. A comparer reporting TrueIfAny returns true at the first match.
 */
using System.Diagnostics;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermNameCount : TermTagCount
    {
        public TermNameCount(PropertiesContext context, XmlElement valueElement)
            : base(context, valueElement, isEventCount: false)
        {
        }

        public override bool Evaluate(Person person)
        {
            int count = 0;

            for (int i = 0; i < person.Tags.Count; ++i)
            {
                // Only name tags are counted.
                if (person.Tags[i] is not TagName tag)
                {
                    continue;
                }

                if (_andTerm.Evaluate(person, tag))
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
        /// Replaces the base lookup so that the child tree comes from the element's
        /// criteria-tree-names entry. A missing entry throws InitializationException.
        /// </summary>
        protected override XmlElement GetCriteriaTree(XmlElement valueElement)
        { 
            XmlElement? treeElement = valueElement.SelectSingleNode("p[@k='criteria-tree-names']") as XmlElement;

            return treeElement
                ?? throw new InitializationException(nameof(treeElement));
        }
    }
}
