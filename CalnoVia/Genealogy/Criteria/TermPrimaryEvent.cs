/*
 * Applies an AND criteria tree to a person's birth or death event. The constructor picks the event
 * from the element's key, builds the tree from the criteria-tree-events entry and sets it to AND.
 * Evaluate hands the person and the chosen event to that tree.
 */
using System.Diagnostics;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermPrimaryEvent : CriteriaTerm
    {
        private enum PrimaryEventType
        { 
            Birth,
            Death
        }
        
        private readonly TermAndOr _andTerm;
        private readonly PrimaryEventType _eventType;

        public TermPrimaryEvent(PropertiesContext context, XmlElement valueElement)
        { 
            // A key containing birth selects the birth event. Every other key, whatever its text,
            // selects death.
            if (valueElement.GetAttribute("k").Contains("birth"))
            { 
                _eventType = PrimaryEventType.Birth;
            }
            else
            { 
                _eventType = PrimaryEventType.Death;
            }
            
            SetItemTitle($"Primary {_eventType}", context.File.GetValueString(valueElement, "item.title"));

            XmlElement criteriaTree = GetCriteriaTree(valueElement);

            _andTerm = new TermAndOr(context, criteriaTree, isRootTerm: true);
            // The root combines its children with AND.
            _andTerm.IsAnd = true;
        }

        public override bool Evaluate(Person person)
        {
            TagEvent? evt = (_eventType == PrimaryEventType.Birth) ? person.Birth : person.Death;
            // A person who lacks the chosen event fails without the tree being consulted.
            if (evt is null)
            {
                return false;
            }

            return _andTerm.Evaluate(person, evt);
        }

        static XmlElement GetCriteriaTree(XmlElement valueElement)
        {
            XmlElement? treeElement = valueElement.SelectSingleNode("p[@k='criteria-tree-events']") as XmlElement;

            return treeElement
                ?? throw new InitializationException(nameof(treeElement));
        }

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            // An empty tree is left out of the explanation.
            if (_andTerm.Count > 0)
            {
                _andTerm.Explain(sb, depth + 1);
            }
        }
    }
}
