/*
 * Negates a list of child criteria terms built from the element's nested entries, and applies to
 * people, person-tag pairs and citations alike. Each Evaluate overload follows the same rule. With
 * IsAll set, the result is true as soon as any child is false, so it is false only when every
 * child is true. Otherwise the result is false as soon as any child is true, so it is true only
 * when every child is false. For one true child and one false child, IsAll gives true and the
 * other mode gives false. With no children, IsAll gives false and the other mode gives true.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Xml;
using StringExtensions = CalnoVia.Text.StringExtensions;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    public sealed class TermNot : CriteriaTerm
    {
        private readonly List<CriteriaTerm> _terms;
        private bool _isAll;

        public TermNot(PropertiesContext context, XmlElement valueElement)
        {
            // IsAll is selected only when the operator setting is exactly all. Any other value
            // selects the other mode.
            IsAll = context.File.GetValueString(valueElement, "criteria.operator-not") == "all";

            _terms = new List<CriteriaTerm>();

            InitializeChildTerms(context, valueElement);
        }

        /// <summary>
        /// The setter also rewrites the item title, so the title always matches the mode.
        /// </summary>
        public bool IsAll
        {
            get => _isAll;
            set
            {
                _isAll = value;
                SetItemTitle("Not", IsAll ? "All" : "Any");
            }
        }

        public int Count => _terms.Count;

        public override bool Evaluate(Person person)
        {
            if (IsAll)
            {
                // term with value FALSE is TRUE in this context
                for (int i = 0; i < _terms.Count; i++)
                {
                    CriteriaTerm term = _terms[i];
                    if (!term.Evaluate(person))
                    {
                        return true;
                    }
                }
                return false;
            }

            // term with value TRUE is FALSE in this context
            for (int i = 0; i < _terms.Count; i++)
            {
                CriteriaTerm term = _terms[i];
                if (term.Evaluate(person))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies the same rule to the person and tag pair, which is passed unchanged to each
        /// child.
        /// </summary>
        public override bool Evaluate(Person person, Tag tag)
        {
            if (IsAll)
            { 
                // term with value FALSE is TRUE in this context
                for (int i = 0; i < _terms.Count; i++)
                {
                    CriteriaTerm term = _terms[i];
                    if (!term.Evaluate(person, tag))
                    { 
                        return true;
                    }
                }
                return false;
            }

            // term with value TRUE is FALSE in this context
            for (int i = 0; i < _terms.Count; i++)
            {
                CriteriaTerm term = _terms[i];
                if (term.Evaluate(person, tag))
                { 
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Applies the same rule to citations, with each child's citation overload deciding its
        /// part.
        /// </summary>
        public override bool Evaluate(Citation citation)
        { 
            if (IsAll)
            { 
                // term with value FALSE is TRUE in this context
                for (int i = 0; i < _terms.Count; i++)
                {
                    CriteriaTerm term = _terms[i];
                    if (!term.Evaluate(citation))
                    { 
                        return true;
                    }
                }
                return false;
            }

            // term with value TRUE is FALSE in this context
            for (int i = 0; i < _terms.Count; i++)
            {
                CriteriaTerm term = _terms[i];
                if (term.Evaluate(citation))
                { 
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Every nested p element except the operator entry itself becomes a child term through
        /// CriteriaFactory, in the order the elements are listed.
        /// </summary>
        private void InitializeChildTerms(PropertiesContext context, XmlElement valueElement)
        {
            XmlNodeList nodeList = valueElement.GetNodeList("p");

            foreach (XmlElement element in nodeList)
            {
                if (StringExtensions.EqualsIgnoreCase(element.GetAttribute("k"), "criteria.operator-not"))
                {
                    continue;
                }

                AddChildTerm(CriteriaFactory.NewTerm(context, element));
            }
        }

        /// <summary>
        /// Children can also be added after construction. They are evaluated after the existing
        /// ones.
        /// </summary>
        public void AddChildTerm(CriteriaTerm childTerm)
        { 
            _terms.Add(childTerm);
        }

        /// <summary>
        /// Writes the mode line, then each child's explanation one level deeper.
        /// </summary>
        public override void Explain(StringBuilder sb, int depth)
        {
            AppendPrefix(sb, depth);
            sb.AppendLine(IsAll ? "True if ALL terms are false"
                : "True if ANY term is false");

            for (int i = 0; i < _terms.Count; ++i)
            { 
                _terms[i].Explain(sb, depth + 1);
            }
        }
    }
}
