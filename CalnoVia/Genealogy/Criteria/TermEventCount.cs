/*
 * Counts a person's event tags that satisfy the configured AND criteria tree and checks that count
 * with the configured comparer.
 */
using System.Diagnostics;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermEventCount : TermTagCount
    {
        public TermEventCount(PropertiesContext context, XmlElement valueElement)
                : base(context, valueElement, true)
        {
        }

        public override bool Evaluate(Person person)
        {
            int count = 0;

            for (int i = 0; i < person.Tags.Count; ++i)
            {
                // Non-event tags are not counted and never reach the criteria tree.
                if (person.Tags[i] is not TagEvent tag)
                {
                    continue;
                }

                if (_andTerm.Evaluate(person, tag))
                {
                    // When the comparer reports TrueIfAny, the first matching event decides the
                    // result and counting stops.
                    if (_comparer.TrueIfAny)
                    {
                        return true;
                    }

                    ++count;
                }
            }

            return _comparer.Compare(count);
        }
    }
}
