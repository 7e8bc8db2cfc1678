/*
 * Splits a place value on ", " and pulls out coordinate pairs into latitude and longitude. Parts
 * starting with '-' are dropped, and the rest are rejoined as the "@Full" place part.
 */
using System.Text.RegularExpressions;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementTmgPlace {Tag,nq} {val,nq}")]
public partial class GedElementTmgPlace
    : GedElementPlace
{
    private const string kCommaSpace = ", ";
    private static readonly Regex latLongRegEx = LatLongRe();

    /// <summary>
    /// Matches an optionally backslash-prefixed "lat,lon" pair with no space after the comma, so
    /// splitting on ", " keeps the pair in one piece.
    /// </summary>
    [GeneratedRegex(@"^\\?-?[0-9.]+,-?[0-9.]+$")]
    private static partial Regex LatLongRe();

    public override void Loaded()
    {
        base.Loaded();
        // Removing empty entries guarantees every part has at least one character, which the [0]
        // check below relies on.
        string[] parts = val.Split(kCommaSpace, StringSplitOptions.RemoveEmptyEntries);
        var place = StringBuilderPool.Get();
        try
        {
            for (int index = 0; index < parts.Length; ++index)
            {
                if (latLongRegEx.IsMatch(parts[index]))
                {
                    // "lat,lon" {e.g. "47.1090156,11.2061448"}
                    ParseLatitudeLongitude(parts[index]);
                }
                else if (parts[index][0] != '-')
                {
                    // a normal part
                    if (place.Length > 0)
                    {
                        _ = place.Append(kCommaSpace);
                    }
                    _ = place.Append(parts[index]);
                }
            }
            // For example, "Innsbruck, Tirol, 47.1090156,11.2061448" gives "Innsbruck, Tirol"
            // here, with latitude 47.1090156 and longitude 11.2061448.
            Parts["@Full"] = place.ToString();
        }
        finally
        {
            StringBuilderPool.Return(place);
        }
    }

    private void ParseLatitudeLongitude(string text)
    {
        string[] parts = text.Split(',');
        Latitude = GetCoordinateValue(parts[0]);
        Longitude = GetCoordinateValue(parts[1]);
    }

    /// <summary>
    /// A leading backslash is skipped before parsing. The invariant culture reads '.' as the
    /// decimal point, and failed parsing leaves the value at 0.
    /// </summary>
    private static double GetCoordinateValue(string text)
    {
        const char kcBackslash = '\\';
        double value;
        if (text[0] == kcBackslash)
        {
            _ = double.TryParse(text.AsSpan(1), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out value);
        }
        else
        {
            _ = double.TryParse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out value);
        }
        return value;
    }
}
