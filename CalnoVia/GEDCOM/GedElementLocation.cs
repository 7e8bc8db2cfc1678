/*
 * Gives place-like GEDCOM elements a set of named parts, map coordinates, an identifier and an
 * event place index, which subclasses fill during loading. Protected helpers read the rule's
 * place-index attribute and derive an ID from the cross-reference, falling back to the line
 * number. Another helper copies latitude and longitude off a MAP child and then drops that child,
 * and a third splits a note into named parts using the two text codes. The listing output adds a
 * LatLong line when either coordinate is nonzero.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text;

using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementLocation {Tag,nq} {val,nq}")]
public class GedElementLocation : GedElement, IHasNamedParts
{
    #region Fields (5) 

    /// <summary>
    /// Allows up to eight decimals with at least one integer digit, so 51.5 prints as "51.5" and
    /// 0.123456789 rounds to "0.12345679", always with invariant culture.
    /// </summary>
    protected const string
        kLatLongFormat = "#0.########";
    protected static readonly System.Collections.Generic.List<string>
        textCodes = ["gs-geo-link", "gs-geo-place"];
    protected NamedParts parts = new();
    int id = 0;
    int eventPlaceIndex = 0;
    GedElement xRefRecord = null!;

    #endregion Fields 

    #region Properties (5) 

    public INamedParts Parts => parts;
    public double Latitude { get; protected set; }
    public double Longitude { get; protected set; }
    public override int ID { get => id; set => id = value; }
    public int EventPlaceIndex { get => eventPlaceIndex; set => eventPlaceIndex = value; }
    public override GedElement XRefRecord { get => xRefRecord; set => xRefRecord = value; }

    #endregion Properties 

    #region Methods (7) 

    // Protected Methods (6)

    protected int GetPlaceIndex()
    {
        string
            pi = Rule.Attributes["place-index"];

        // A missing or empty attribute gives index 0, and int.Parse throws on non-numeric text.
        return (string.IsNullOrEmpty(pi)) ? 0 : int.Parse(pi);
    }

    protected void GetID()
    {
        // An ID already above zero is kept, so only unset IDs are parsed from XRef, using the
        // letter set "PpAa".
        if ((ID <= 0) && !string.IsNullOrEmpty(XRef))
        {
            ID = ParseIdFromXRef(XRef, "PpAa");
        }
        // This runs when there is no XRef or parsing gave zero or less, so the element falls back
        // to its source line number.
        if (ID <= 0)
        {
            ID = LineNumber;
        }
    }

    protected void GetNoteParts()
    {
        string
            notesub = Parts["Note"];

        // A Note part that is already set wins over a Note child, and it is cleared so that only
        // the split pieces remain.
        if (string.IsNullOrEmpty(notesub))
        {
            notesub = GetSingleChildValue("Note");
        }
        else
        {
            Parts["Note"] = string.Empty;
        }
        if (!string.IsNullOrEmpty(notesub))
        {
            TextCodes.GetNamedParts(Parts, textCodes, notesub, "Note");
        }
    }

    protected void GetMapLatLong()
    {
        GedElementMap
            map = GetSingleChild("MAP") as GedElementMap;

        if (map is not null)
        {
            Latitude = map.Latitude;
            Longitude = map.Longitude;
            // The MAP child is removed once its coordinates are copied, so the coordinates live
            // only on this element.
            _ = Children.Remove(map);
        }
    }

    public string LongitudeToString() => Longitude.ToString(kLatLongFormat, CultureInfo.InvariantCulture);
    public string LatitudeToString() => Latitude.ToString(kLatLongFormat, CultureInfo.InvariantCulture);

    /// <summary>
    /// Write a list with one entry for each line in the element
    /// </summary>
    /// <param name="sb"></param>
    protected override void WriteListingEntry(StringBuilder sb, int depth)
    {
        base.WriteListingEntry(sb, depth);
        // Both coordinates at zero count as "no coordinates", so a point at exactly 0,0 is not
        // listed.
        if (Latitude != 0.0 || Longitude != 0.0)
        {
            _ = sb.Append($" {' '.Repeat(depth * 2)}LatLong={LatitudeToString()},{LongitudeToString()}").AppendLine();
        }
    }
    #endregion Methods 
}
