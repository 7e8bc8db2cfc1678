/*
 * Turns the enabled accent-item entries of a properties XML element into rules, and maps a Person
 * to the CSS class of the first rule it satisfies. Each rule tests the person against an AND-ed
 * criteria tree. AccentItems keeps the rules in document order and skips disabled entries, so list
 * order is priority order. Each successful Evaluate raises that item's Count, and SetCounts puts
 * every counter back to a given value before a new pass.
 */
using System.Collections.Generic;
using System.Xml;

using CalnoVia.Properties;
using CalnoVia.Utility;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy.Criteria
{
    public sealed class AccentItem
    {
        public AccentItem(PropertiesContext propertiesContext, XmlElement itemElement)
        {
            Title = propertiesContext.File.GetValueString(itemElement, "item.title");
            Number = propertiesContext.File.GetValueInt(itemElement, "accent-item.number", false);
            // An entry without a criteria-tree child throws, which aborts the whole AccentItems
            // constructor rather than skipping just that entry.
            XmlElement? criteriaTreeElement = itemElement.SelectSingleElement("p[@k='criteria-tree']");
            if (criteriaTreeElement == null) throw new InitializationException("criteriaTreeElement");
            // The root term is forced to AND, so every child term of the tree must hold for the
            // person to match.
            _andTerm = new(propertiesContext, criteriaTreeElement, true) { IsAnd = true };
        }

        public bool Evaluate(Person person)
        {
            bool rslt = _andTerm.Evaluate(person);
            // Count rises only on a match, and only for items actually evaluated.
            if (rslt) ++Count;
            return rslt;
        }

        public int Count { get; set; }

        public string Title { get; private set; }
        public int Number { get; private set; }

        private readonly TermAndOr _andTerm;
    }

    public sealed class AccentItems
    {
        public AccentItems(PropertiesContext propertiesContext, XmlElement valueElement)
        {
            _accents = [];
            // Each child p of the p element keyed accent-items-list is one candidate accent.
            foreach (XmlElement accentItemElement in valueElement.GetNodeList("p[@k=\"accent-items-list\"]/p"))
            {
                bool enabled = propertiesContext.File.GetValueBoolean(accentItemElement, "item.enabled", false);
                if (!enabled) continue;

                AccentItem accentItem = new(propertiesContext, accentItemElement);
                _accents.Add(accentItem);
            }
        }

        public int Count => _accents.Count;

        public List<AccentItem> Accents => _accents;

        public string GetAccentClass(Person person)
        {
            // A null person or an empty list gives the empty string, meaning no accent class.
            if (person != null && _accents.Count > 0)
                for (int i = 0; i < _accents.Count; i++)
                    if (_accents[i].Evaluate(person))
                        return "gs-ac" + _accents[i].Number.ToString();
            return string.Empty;
        }

        public void SetCounts(int defaultCount)
        { for (int i = 0; i < _accents.Count; i++) _accents[i].Count = defaultCount; }

        private readonly List<AccentItem> _accents;
    }
}
