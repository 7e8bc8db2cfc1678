using System.Globalization;

namespace CalnoVia.Utility;

/// <summary>
/// A latitude and longitude in decimal degrees; the default value is 0,0 (unset).
/// </summary>
public readonly struct GeoCoordinate
{
    public GeoCoordinate(double latitude, double longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    public double Latitude { get; }

    public double Longitude { get; }

    public override string ToString() =>
        Latitude.ToString(CultureInfo.InvariantCulture) + ", " + Longitude.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Reads a coordinate such as "N50.9833", "W1.5" or "-1.5": S and W give a negative value.
    /// </summary>
    public static bool TryParseCoordinate(string? text, out double coordinate)
    {
        coordinate = 0.0;
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }
        text = text!.Trim();
        double sign = 1.0;
        if (text.Length > 0)
        {
            switch (char.ToUpperInvariant(text[0]))
            {
                case 'N':
                case 'E':
                    text = text.Substring(1);
                    break;
                case 'S':
                case 'W':
                    sign = -1.0;
                    text = text.Substring(1);
                    break;
            }
        }
        if (!double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
        {
            return false;
        }
        coordinate = sign * value;
        return true;
    }
}
