/*
 * Filters on text from a name tag. The setting picks either the whole formatted name or one named
 * part, and a TextPredicate built from the operator and comparand decides the match. Both nested
 * suppliers share one interface, so Evaluate hands the person, tag and predicate to whichever
 * supplier was chosen at construction. Tags that are not name tags are tested as an empty string,
 * so an operator that accepts empty text matches them.
 */
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria
{

  [System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
  internal sealed class TermTagNamePart : CriteriaTerm
    {
    #region Member Variables

    private readonly TextPredicate _textFilter;
    private readonly INamePartSupplier _textSupplier;
    private readonly string _operator;
    private readonly string _comparand;
    private readonly string _part;

    #endregion // Member Variables

    #region Initialization

    public TermTagNamePart(PropertiesContext context, XmlElement valueElement)
      {
      PropertyFile file = context.File;
      SetItemTitle("Name Part", file.GetValueString(valueElement, "item.title"));

      _part = file.GetValueString(valueElement, "criteria-tag-name-part.part");
      // 'full-name', compared without case, selects the formatted whole name; any other value is
      // used as the key of a single part.
      if (_part.EqualsIgnoreCase("full-name"))
        {
        _textSupplier = new FullNameTextSupplier();
        }
      else
        {
        _textSupplier = new NamePartTextSupplier(_part);
        }

      _operator = file.GetValueString(valueElement, "criteria-tag-name-part.operator");
      _comparand = file.GetValueString(valueElement, "criteria-tag-name-part.comparand");

      _textFilter = new TextPredicate(_operator, _comparand);
      }

    #endregion // Initialization

    #region CriteriaTerm Methods

    public override bool Evaluate(Person person, Tag tag)
      {
      return _textSupplier.ApplyFilter(person, tag, _textFilter);
      }

    public override void Explain(StringBuilder sb, int depth)
      {
      base.Explain(sb, depth);

      AppendPrefix(sb, depth + 1).Append("Part: ").AppendLine(_part);
      AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(_operator);
      // A null or empty comparand is left out of the explanation.
      if (!_comparand.IsNullOrEmpty())
        {
        AppendPrefix(sb, depth + 1).Append("Comparand: ").AppendLine(_comparand);
        }
      }

    #endregion // CriteriaTerm Methods

    private interface INamePartSupplier
      {
      bool ApplyFilter(Person person, Tag tag, TextPredicate textPredicate);
      }

    private class NamePartTextSupplier : INamePartSupplier
      {
      private readonly string _partName;

      public NamePartTextSupplier(string partName)
        {
        _partName = partName;
        }

      public bool ApplyFilter(Person person, Tag tag, TextPredicate textPredicate)
        {
        if (tag is not TagName tagName)
          {
          return textPredicate.Filter(string.Empty);
          }

        // Looking up the part name can give null for a missing part, and that null goes to the
        // predicate as it is.
        string? part = tagName.Parts[_partName];
        return textPredicate.Filter(part);
        }
      }

    private class FullNameTextSupplier : INamePartSupplier
      {
      public bool ApplyFilter(Person person, Tag tag, TextPredicate textPredicate)
        {
        if (tag is not TagName tagName)
          {
          return textPredicate.Filter(string.Empty);
          }

        // Format builds the full name text that the predicate tests.
        var fullName = tagName.Format();
        return textPredicate.Filter(fullName);
        }
      }
    }
}
