/*
 * Filters on text taken from a tag, with the source chosen by the element's k attribute: role,
 * note, place, place 1, place 2 or tag text. Settings are read under that key and the matching
 * supplier delegate is chosen once. Evaluate passes the person, the tag and a TextPredicate built
 * from the operator and comparand to that supplier.
 */
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria
{
  [System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
  internal sealed class TermTagText : CriteriaTerm
    {
    #region Member Variables

    private readonly string _comparand;
    private readonly string _groupKey;
    private readonly string _operator;
    private readonly TextPredicate _predicate;
    private readonly TermTagTextSupplier _supplier;

    #endregion // Member Variables

    #region Initialization

    public TermTagText(PropertiesContext context, XmlElement valueElement)
      {
      PropertyFile file = context.File;

      SetItemTitle("Tag Text", file.GetValueString(valueElement, "item.title"));

      // The k attribute both selects the supplier and names the group under which the part number,
      // operator and comparand are read.
      _groupKey = valueElement.GetAttribute("k");

      string partNumber = file.GetValueString(valueElement, _groupKey, "part-number", false);
      _supplier = GetTextSupplier(_groupKey, partNumber);

      _operator = file.GetValueString(valueElement, _groupKey, "operator", false);
      _comparand = file.GetValueString(valueElement, _groupKey, "comparand", false);
      _predicate = new TextPredicate(_operator, _comparand);
      }

    #endregion // Initialization

    #region CriteriaTerm Methods

    public override bool Evaluate(Person person, Tag tag)
      {
      return _supplier(person, tag, _predicate);
      }

    #endregion // CriteriaTerm Methods

    private static TermTagTextSupplier GetTextSupplier(string groupKey, string partNumber)
      {
      // For notes, an empty part number or '1' uses the first-note supplier, and any other value
      // builds a supplier for 'Note' plus that value, so '3' gives 'Note3'. Unknown keys throw at
      // construction.
      return groupKey switch
        {
          "criteria-event-role" => TextSuppliers.TagRole,
          "criteria-tag-note" => partNumber.IsNullOrEmpty() || partNumber.Equals("1") ? TextSuppliers.TagNote : new TagNotePart("Note" + partNumber).TextSupplier,
          "criteria-tag-place" => TextSuppliers.TagPlace,
          "criteria-tag-place1" => TextSuppliers.TagPlace1,
          "criteria-tag-place2" => TextSuppliers.TagPlace2,
          "criteria-tag-text" => TextSuppliers.TagText,
          _ => throw new System.ArgumentException("No Text Supplier for group key '" + groupKey + "'"),
          };
      }

    public override void Explain(StringBuilder sb, int depth)
      {
      base.Explain(sb, depth);

      // Drops the first nine characters, the 'criteria-' prefix shared by every accepted key, so
      // 'criteria-tag-place1' shows as 'tag-place1'.
      string textFrom = _groupKey.Substring(9);
      AppendPrefix(sb, depth + 1).Append("Text From: ").AppendLine(textFrom);
      AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(_operator);
      AppendPrefix(sb, depth + 1).Append("Comparand: ").AppendLine(_comparand);
      }
    }
}
