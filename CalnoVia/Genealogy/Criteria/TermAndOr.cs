/*
 * Combines child criteria terms with one Boolean operator. The term is either built in code
 * through AddChildTerm and Initialize, or read from a property element whose nested "p" elements
 * CriteriaFactory turns into child terms. The three Evaluate overloads walk the children in list
 * order and stop at the first child that settles the result, so later children are not evaluated.
 * Explain writes an operator header and then has each child explain itself one level deeper,
 * except at the root, where the header is dropped.
 */
namespace CalnoVia.Genealogy.Criteria
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text;
    using System.Xml;

    using CalnoVia.Properties;
    using CalnoVia.Text;
    using CalnoVia.Xml;

    [DebuggerDisplay("{_itemTitle}")]
    public sealed class TermAndOr : CriteriaTerm
    {
        #region Private Fields

        /// <summary>
        /// Child terms in insertion order, which is also the order in which they are evaluated.
        /// </summary>
        private readonly List<CriteriaTerm> _terms;
        private bool _isAnd;
        private bool _isRootTerm;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves IsAnd false, so the term acts as OR until Initialize(true) is called; this class
        /// sets the item title only in the IsAnd setter.
        /// </summary>
        public TermAndOr(bool isRootTerm)
        {
            _terms = [];
            IsRootTerm = isRootTerm;
        }

        public TermAndOr(PropertiesContext context, XmlElement valueElement)
        {
            // Only an exact "and" from GetValueString gives AND; every other value gives OR.
            IsAnd = context.File.GetValueString(valueElement, "criteria.operator-boolean") == "and";

            _terms = [];
            InitializeChildTerms(context, valueElement);
        }

        /// <summary>
        /// The two-argument constructor leaves IsRootTerm false; this one marks the term as root
        /// after the children have been read.
        /// </summary>
        public TermAndOr(PropertiesContext context, XmlElement valueElement, bool isRootTerm) : this(context, valueElement)
        {
            IsRootTerm = isRootTerm;
        }

        #endregion

        #region Public Properties

        public bool IsAnd
        {
            [DebuggerStepThrough]
            get
            {
                return _isAnd;
            }

            set
            {
                _isAnd = value;
                // Keeps the item title in step with the operator each time the operator changes.
                SetItemTitle("And/Or", _isAnd ? "And" : "Or");
            }
        }

        public bool IsRootTerm
        {
            [DebuggerStepThrough]
            get
            {
                return _isRootTerm;
            }

            private set
            {
                _isRootTerm = value;
            }
        }

        public int Count
        {
            get
            {
                return _terms.Count;
            }
        }

        #endregion

        #region Public Methods

        #region Evaluate

        public override bool Evaluate(Person person)
        {
            // AND with no children never enters the loop and returns true; with children (true,
            // false, x) it returns false at the second child without evaluating x.
            if (IsAnd)
            {
                for (int i = 0; i < _terms.Count; i++)
                {
                    if (!_terms[i].Evaluate(person))
                    {
                        return false;
                    }
                }

                return true;
            }

            // OR with no children returns false; the first passing child returns true at once.
            for (int i = 0; i < _terms.Count; i++)
            {
                if (_terms[i].Evaluate(person))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same short-circuit rules as Evaluate(Person), with the tag passed to each child.
        /// </summary>
        public override bool Evaluate(Person person, Tag tag)
        {
            if (IsAnd)
            {
                for (int i = 0; i < _terms.Count; i++)
                {
                    if (!_terms[i].Evaluate(person, tag))
                    {
                        return false;
                    }
                }

                return true;
            }

            for (int i = 0; i < _terms.Count; i++)
            {
                if (_terms[i].Evaluate(person, tag))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same AND/OR rules, applied to a citation.
        /// </summary>
        public override bool Evaluate(Citation citation)
        {
            if (IsAnd)
            {
                for (int i = 0; i < _terms.Count; i++)
                {
                    if (!_terms[i].Evaluate(citation))
                    {
                        return false;
                    }
                }

                return true;
            }

            for (int i = 0; i < _terms.Count; i++)
            {
                if (_terms[i].Evaluate(citation))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region InitializeChildTerms

        private void InitializeChildTerms(PropertiesContext context, XmlElement valueElement)
        {
            // Every nested "p" element becomes a child in document order, except the one keyed
            // criteria.operator-boolean (compared ignoring case), which holds this term's own
            // operator.
            XmlNodeList nodeList = valueElement.GetNodeList("p");
            foreach (XmlElement propertyElement in nodeList)
            {
                string attributeK = propertyElement.GetAttribute("k");
                if (!attributeK.EqualsIgnoreCase("criteria.operator-boolean"))
                {
                    AddChildTerm(CriteriaFactory.NewTerm(context, propertyElement));
                }
            }
        }

        #endregion

        #region Initialize

        public void Initialize(bool isAnd)
        {
            IsAnd = isAnd;
        }

        #endregion

        #region AddChildTerm

        public void AddChildTerm(CriteriaTerm childTerm)
        {
            _terms.Add(childTerm);
        }

        #endregion

        public override void Explain(StringBuilder sb, int depth)
        {
            // A root term writes no header and lowers depth by one, so its children land at the
            // root's own depth. Explain(sb, 0) on a root gives its children depth 0, while a
            // non-root at depth 1 writes its header at 1 and its children at 2.
            if (!IsRootTerm)
            {
                AppendPrefix(sb, depth);
                sb.AppendLine(IsAnd ? "All must pass (AND)" : "At least one must pass (OR)");
            }
            else
            {
                depth--;
            }

            for (int i = 0; i < _terms.Count; i++)
            {
                _terms[i].Explain(sb, depth + 1);
            }
        }

        #endregion
    }
}
