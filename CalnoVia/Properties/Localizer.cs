namespace CalnoVia.Properties;

/// <summary>
/// The cultures whose language files apply to a culture, from the most general to the most
/// specific: the default culture, then the language, then the culture itself ("de-AT" gives
/// "en", "de", "de-AT").
/// </summary>
public sealed class Localizer
{
    public const string kDefaultCulture = "en";

    public List<string> GetCultures(string culture)
    {
        List<string> cultures = [kDefaultCulture];
        if (string.IsNullOrEmpty(culture))
        {
            return cultures;
        }

        int dash = culture.IndexOf('-');
        string language = dash > 0 ? culture.Substring(0, dash) : culture;
        if (!cultures.Contains(language, StringComparer.OrdinalIgnoreCase))
        {
            cultures.Add(language);
        }
        if (!cultures.Contains(culture, StringComparer.OrdinalIgnoreCase))
        {
            cultures.Add(culture);
        }
        return cultures;
    }
}
