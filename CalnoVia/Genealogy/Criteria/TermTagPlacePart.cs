/*
 * Tests one named part of an event tag's place, and of each place chained after it, against a text
 * operator and comparand. The term is built either from a properties values element or from three
 * strings. Evaluation is passed to a nested supplier that walks the place chain. Explain writes
 * the three settings under the base title.
 */
using System.Text;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria;

[System.Diagnostics.DebuggerDisplay("{_itemTitle}")]
internal sealed class TermTagPlacePart : CriteriaTerm
    {
    #region Properties

    private readonly string _comparand;
    private readonly string _operator;
    private readonly string _part;
    /// <summary>
    /// Built once in each constructor from the operator and comparand, then reused for every place
    /// that is tested.
    /// </summary>
    private readonly TextPredicate _predicate;
    private readonly PlacePartTextSupplier _supplier;

    #endregion

    #region Constructors

    /// <summary>
    /// Reads the title, part, operator and comparand from the values file. The supplier and
    /// predicate are each built right after the strings they need.
    /// </summary>
    public TermTagPlacePart(PropertiesContext context, XmlElement valueElement)
        {
        var valuesFile = context.File;
        SetItemTitle("Place Part", valuesFile.GetValueString(valueElement, "item.title"));

        _part = valuesFile.GetValueString(valueElement, "criteria-tag-place-part.part");
        _supplier = new PlacePartTextSupplier(_part);
        _operator = valuesFile.GetValueString(valueElement, "criteria-tag-place-part.operator");
        _comparand = valuesFile.GetValueString(valueElement, "criteria-tag-place-part.comparand");
        _predicate = new TextPredicate(_operator, _comparand);
        }

    public TermTagPlacePart(string comparisonOperator, string placePart, string comparand)
        {
        _operator = comparisonOperator;
        _comparand = comparand;
        _part = placePart;
        _supplier = new PlacePartTextSupplier(placePart);
        _predicate = new TextPredicate(comparisonOperator, comparand);
        }

    #endregion

    #region Public methods

    /// <summary>
    /// A tag that is not an event is tested against an empty string, so an operator that accepts
    /// empty text can still match it.
    /// </summary>
    public override bool Evaluate(Person person, Tag? tag)
        {return _supplier.ApplyFilter(person, tag, _predicate);}

    public override void Explain(StringBuilder sb, int depth)
        {
        base.Explain(sb, depth);

        // Each setting line is indented one level deeper than the title that base.Explain wrote.
        AppendPrefix(sb, depth + 1).Append("Part: ").AppendLine(_part);
        AppendPrefix(sb, depth + 1).Append("Operator: ").AppendLine(_operator);
        AppendPrefix(sb, depth + 1).Append("Comparand: ").AppendLine(_comparand);
        }

    #endregion

    #region Private classes

    private class PlacePartTextSupplier : IPlacePartSupplier
        {
        private readonly string _partName;
        private readonly string _rawPartName;
        private readonly bool _testRaw;

        /// <summary>
        /// For example, "City" gives the raw key "rawCity" and turns raw testing on. "RawCity"
        /// turns it off, so that name is looked up as given.
        /// </summary>
        public PlacePartTextSupplier(string partName)
            {
            _partName = partName;
            _rawPartName = "raw" + _partName;
            _testRaw = !partName.StartsWithIgnoreCase("Raw");
            }

        public bool ApplyFilter(Person person, Tag? tag, TextPredicate textPredicate)
            {
            if (tag is not TagEvent e)
                return textPredicate.Filter(string.Empty);

            // Stops at the first place whose value passes. It returns false only when no place in
            // the chain passes.
            for (Place? place = e.Place; place != null; place = place.NextPlace)
                if (_testRaw)
                    {
                    var raw = place.Parts[_rawPartName];

                    // A non-empty raw value is tested in place of the plain part. Otherwise the
                    // plain part is tested.
                    if (!raw.IsNullOrEmpty())
                        {
                        if (textPredicate.Filter(raw)) return true;
                        }
                    else
                        {
                        var part = place.Parts[_partName];

                        if (textPredicate.Filter(part)) return true;
                        }
                    }
                else
                    {
                    var part = place.Parts[_partName];

                    if (textPredicate.Filter(part)) return true;
                    }

            return false;
            }
        }

    private interface IPlacePartSupplier
        {
        public bool ApplyFilter(Person person, Tag? tag, TextPredicate textPredicate);
        }

    #endregion
    }
