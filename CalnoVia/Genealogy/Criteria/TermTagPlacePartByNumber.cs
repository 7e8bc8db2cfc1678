/*
 * Filters on one comma-separated part of one of an event tag's places. A digit at the end of the
 * place key picks the place, and a 1-based part number picks the part, with negative numbers
 * counting from the end. A text operator and comparand complete the settings. Evaluate hands the
 * selected part to a TextPredicate, or an empty string when there is no such event place or part.
 */
using System;
using System.Text;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{
  [System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
  internal sealed class TermTagPlacePartByNumber : CriteriaTerm
    {
    #region Member Variables

    private readonly string _comparand;
    private readonly string _operator;
    private readonly int _partNumber;
    private readonly int _placeNumber;
    private readonly Text.TextPredicate _predicate;
    private readonly PlacePartTextSupplier _supplier;

    #endregion // Member Variables

    #region Initialization

    public TermTagPlacePartByNumber(PropertiesContext context, XmlElement valueElement)
      {
      PropertyFile file = context.File;

      SetItemTitle("Place Part by Index", file.GetValueString(valueElement, "item.title"));

      string placeKey = file.GetValueString(valueElement, "criteria-tag-place-part-by-number.place");
      _placeNumber = GetPlaceNumber(placeKey);

      _partNumber = file.GetValueInt(valueElement, "criteria-tag-place-part-by-number.part-number", false);
      // Zero is rejected because positive numbers count from the first part and negative numbers
      // from the last, which leaves zero with no part to select.
      if (_partNumber == 0)
        {
        throw new ArgumentOutOfRangeException(_itemTitle + " Part number must not be zero.");
        }

      _supplier = new PlacePartTextSupplier(_placeNumber, _partNumber);

      _operator = file.GetValueString(valueElement, "criteria-tag-place-part-by-number.operator");
      _comparand = file.GetValueString(valueElement, "criteria-tag-place-part-by-number.comparand");
      _predicate = new Text.TextPredicate(_operator, _comparand);
      }

    private int GetPlaceNumber(string placeKey)
      {
      // The key's last character chooses the place, so a key ending in '2' gives place 2. An empty
      // key makes this index throw.
      char c = placeKey[^1];

      if (Char.IsAsciiDigit(c))
        {
        return c - '0';
        }

      // Assume this is the regular Place tag.
      return 1;
      }

    /// <summary>
    /// Builds the term from values directly without reading a property file, so no item title is
    /// set.
    /// </summary>
    public TermTagPlacePartByNumber(string comparisonOperator,
        int placeNumber,
        int partNumber,
        string comparand
      )
      {
      _operator = comparisonOperator;
      _comparand = comparand;
      _partNumber = partNumber;
      _placeNumber = placeNumber;
      _supplier = new PlacePartTextSupplier(_placeNumber, _partNumber);
      _predicate = new Text.TextPredicate(comparisonOperator, comparand);
      }

    #endregion // Initialization

    #region CriteriaTerm Methods

    public override bool Evaluate(Person person, Tag tag)
      {
      return _supplier.ApplyFilter(person, tag, _predicate);
      }

    public override void Explain(StringBuilder sb, int depth)
      {
      base.Explain(sb, depth);

      AppendPrefix(sb, depth + 1).Append("Place Number: ").Append(_placeNumber).AppendLine();
      AppendPrefix(sb, depth + 1).Append("Part Number: ").Append(_partNumber).AppendLine();
      AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(_operator);
      AppendPrefix(sb, depth + 1).Append("Comparand: ").AppendLine(_comparand);
      }

    #endregion // CriteriaTerm Methods

    private interface IPlacePartSupplier
      {
      // Return true if the filter returns true.
      bool ApplyFilter(Person person, Tag tag, Text.TextPredicate textPredicate);
      }

    private class PlacePartTextSupplier : IPlacePartSupplier
      {
      private readonly int _placeNumber;
      private readonly int _partNumber;

      public PlacePartTextSupplier(int placeNumber, int partNumber)
        {
        _placeNumber = placeNumber;
        _partNumber = partNumber;
        }

      public bool ApplyFilter(Person person, Tag tag, Text.TextPredicate textPredicate)
        {
        // Non-event tags and events with no place are tested as empty text.
        if (tag is not TagEvent tagEvent || tagEvent.Place == null)
          {
          return textPredicate.Filter(string.Empty);
          }

        // A place index that GetPlaceByIndex does not resolve is also tested as empty text.
        Place? place = tagEvent.Place.GetPlaceByIndex(_placeNumber);
        if (place != null)
          {
          return textPredicate.Filter(GetPart(place));
          }

        return textPredicate.Filter(string.Empty);
        }

      private string GetPart(Place place)
        {
        // Splits the formatted place on commas, trims each piece and drops empty ones, so 'A, , B'
        // gives two parts.
        string[] parts = place.Format().Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
        // Positive numbers are 1-based from the start and negative numbers count from the end.
        // With parts A, B and C, 2 gives B and -1 gives C; an index out of range gives empty text.
        int index = (_partNumber > 0) ? (_partNumber - 1) : parts.Length + _partNumber;
        if (index >= 0 && index < parts.Length)
          {
          return parts[index];
          }

        return string.Empty;
        }
      }
    }
}
