/*
 * Builds a count criterion from a property XML element by reading a title, a count comparison
 * (operator and comparand) and a nested criteria tree that is wrapped in an AND term. The AND term
 * and comparer are protected fields, so subclasses can use them. Explain writes the nested tree
 * one level deeper, then the operator and comparand.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{

  [System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
  internal class TermTagCount : CriteriaTerm
    {
    #region Member Variables

    protected readonly TermAndOr _andTerm;
    protected readonly ICountCompare _comparer;
    protected readonly bool _isEventCount;

    #endregion // Member Variables

    #region Initialization

    public TermTagCount(PropertiesContext context, XmlElement valueElement, bool isEventCount)
      {
      // This must be assigned before GetSubType runs, because the subtype text is chosen from it.
      _isEventCount = isEventCount;
      string subType = GetSubType();
      string itemTitle = context.File.GetValueString(valueElement, "item.title");
      SetItemTitle(subType, itemTitle);

      this.Comparison = new CountComparison(context, valueElement);
      _comparer = this.Comparison.Comparer;

      // GetCriteriaTree throws when the element has no criteria tree child, so construction fails
      // and _andTerm is never left null.
      XmlElement treeElement = GetCriteriaTree(valueElement);
      _andTerm = InitializeAndTerm(context, treeElement);
      }

    #endregion // Initialization

    #region Operations

    protected CountComparison Comparison { get; private set; }

    private string GetSubType()
      {
      return _isEventCount ? "Event Count" : "Name Count";
      }

    /// <summary>
    /// Selects a child p element whose k attribute is 'criteria-tree-events'. It is virtual, so a
    /// subclass can take the tree from another element.
    /// </summary>
    protected virtual XmlElement GetCriteriaTree(XmlElement valueElement)
      {
      string query = "p[@k='criteria-tree-events']";
      if (valueElement.SelectSingleNode(query) is XmlElement xmlElement)
        {
        return xmlElement;
        }
      throw new InitializationException("treeElement");
      }

    private static TermAndOr InitializeAndTerm(PropertiesContext propertiesContext, XmlElement valueElement)
      {
      return new TermAndOr(propertiesContext, valueElement, true) { IsAnd = true };
      }

    #endregion // Operations

    #region CriteriaTerm Methods

    public override void Explain(StringBuilder sb, int depth)
      {
      base.Explain(sb, depth);

      // An empty AND term is skipped, so the explanation shows no empty subtree.
      if (_andTerm.Count > 0)
        {
        _andTerm.Explain(sb, depth + 1);
        }

      AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(Comparison.Operator);
      AppendPrefix(sb, depth + 1).Append("Comparand: ").AppendLine(Comparison.Comparand.ToString());
      }


    #endregion // CriteriaTerm Methods
    }
}
