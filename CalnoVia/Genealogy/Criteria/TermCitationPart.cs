/*
 * Tests one named part of a citation against a text predicate. The part is read from the citation
 * itself, from its source, or from the citation first with the source as fallback, as the "from"
 * setting chooses. Both constructors turn that setting into two flags and build the TextPredicate
 * once, so Evaluate only looks up the part and filters it.
 */
namespace CalnoVia.Genealogy.Criteria
{
    using System.Diagnostics;
    using System.Text;
    using System.Xml;

    using CalnoVia.Properties;
    using CalnoVia.Text;

    [DebuggerDisplay("{_itemTitle}")]
    internal sealed class TermCitationPart : CriteriaTerm
    {
        #region Private Fields

        private readonly string _comparand;
        private readonly string _operator;
        private readonly string _part;
        private readonly string _from;
        private readonly bool _fromCitation;
        private readonly bool _fromSource;
        private readonly TextPredicate _predicate;

        #endregion

        #region Constructors

        public TermCitationPart(PropertiesContext context, XmlElement valueElement)
        {
            PropertyFile file = context.File;

            SetItemTitle("Citation", file.GetValueString(valueElement, "item.title"));

            _part = file.GetValueString(valueElement, "criteria-citation-part.part");
            _from = file.GetValueString(valueElement, "criteria-citation-part.from");
            // "citation-or-source" sets both flags and "citation" or "source" sets one, compared
            // ignoring case; any other value sets neither, and Evaluate then filters an empty
            // string.
            _fromCitation = PartFromCitation(_from);
            _fromSource = PartFromSource(_from);
            _operator = file.GetValueString(valueElement, "criteria-citation-part.operator");
            _comparand = file.GetValueString(valueElement, "criteria-citation-part.comparand");
            _predicate = new TextPredicate(_operator, _comparand);
        }

        public TermCitationPart(string comparisonOperator, string placePart, string comparand, string from)
        {
            _operator = comparisonOperator;
            _comparand = comparand;
            _part = placePart;
            _from = from;
            _fromCitation = PartFromCitation(from);
            _fromSource = PartFromSource(from);
            _predicate = new TextPredicate(comparisonOperator, comparand);
        }

        #endregion

        private static bool PartFromSource(string from)
        {
            return from.EqualsIgnoreCase("citation-or-source")
                || from.EqualsIgnoreCase("source");
        }

        private static bool PartFromCitation(string from)
        {
            return from.EqualsIgnoreCase("citation-or-source")
                || from.EqualsIgnoreCase("citation");
        }

        #region Evaluate

        public override bool Evaluate(Citation citation)
        {
            // Starts empty so the predicate always receives a string, even when no lookup finds a
            // value.
            string part = string.Empty;
            if (_fromCitation)
            {
                string temp = citation.Parts[_part];
                if (!temp.IsNullOrEmpty())
                {
                    part = temp;
                }
            }

            // The source is read only when the citation gave nothing. With both flags set, a
            // citation part "A" wins over a source part "B", while an empty citation part and a
            // source part "B" give "B"; a citation with no source keeps the empty string.
            if (_fromSource && part.IsNullOrEmpty())
            {
                Source? source = citation.Source;
                if (source != null)
                {
                    string temp = source.Parts[_part];
                    if (!temp.IsNullOrEmpty())
                    {
                        part = temp;
                    }
                }
            }

            // The comparison rules belong to the TextPredicate built from _operator and
            // _comparand.
            return _predicate.Filter(part);
        }

        #endregion

        public override void Explain(StringBuilder sb, int depth)
        {
            base.Explain(sb, depth);
            // Detail lines go one level below the header written by the base class.
            AppendPrefix(sb, depth + 1).Append("Part: ").AppendLine(_part);
            AppendPrefix(sb, depth + 1).Append("From: ").AppendLine(_from);
            AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(_operator);
            AppendPrefix(sb, depth + 1).Append("Comparand: ").AppendLine(_comparand);
        }
    }
}
