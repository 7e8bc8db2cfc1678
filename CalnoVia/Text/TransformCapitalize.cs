/*
 * Title-cases text with a chosen culture's TextInfo. ToTitleCase leaves words already in all
 * capitals unchanged, so "hello WORLD" becomes "Hello WORLD".
 */
using System.Globalization;

namespace CalnoVia.Text;

public sealed class TransformCapitalize : ICustomStringTransform
{
    private readonly TextInfo textInfo;

    public TransformCapitalize(string culture)
    {
        var i = new CultureInfo(culture, false);
        textInfo = i.TextInfo;
    }

    public TransformCapitalize(CultureInfo culture)
    {
        textInfo = culture.TextInfo;
    }

    public string Transform(string s)
    {
        return textInfo.ToTitleCase(s);
    }
}
