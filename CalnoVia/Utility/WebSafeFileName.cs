/*
 * Builds one TranslateAscii table, shared by all calls, and passes each filename through its
 * Translate method. The table registers the ranges of digits and ASCII letters, the chars '.', ','
 * and '_', and pairs of accented Latin letters with unaccented ASCII letters. '-' is given as the
 * default both inside and outside the range.
 */
namespace CalnoVia.Utility;

using System.Diagnostics.CodeAnalysis;
using CalnoVia.Text;

/// <summary>
/// 'Cleans' a filename by removing or replacing characters that are not allowed in a URL.
/// </summary>
public class WebSafeFileName
{
    // See https://www.c-sharpcorner.com/blogs/converting-illegal-url-string
    private static TranslateAscii Initialize()
    {
        // OutsideRangeOption is set to UseDefault, and both defaults are the same '-' char.
        TranslateAscii ascii = new TranslateAscii(insideRangeDefault: '-')
        {
            OutsideRangeOption = TranslateOutsideRange.UseDefault,
            OutsideRangeDefault = '-'
        };

        // Each range is passed as its first and last char.
        ascii.AddCharacters('0', '9');
        ascii.AddCharacters('A', 'Z');
        ascii.AddCharacters('a', 'z');

        // These calls pass no second char, unlike the accented-letter calls below, which each name
        // a plain letter.
        ascii.AddCharacter('.');
        ascii.AddCharacter(',');
        ascii.AddCharacter('_');

        // Upper case accented characters
    
        ascii.AddCharacter('À', 'A');
        ascii.AddCharacter('Á', 'A');
        ascii.AddCharacter('Â', 'A');
        ascii.AddCharacter('Ã', 'A');
        ascii.AddCharacter('Ä', 'A');
        ascii.AddCharacter('Å', 'A');
        ascii.AddCharacter('Ç', 'C');
        ascii.AddCharacter('Ð', 'D');
        ascii.AddCharacter('È', 'E');
        ascii.AddCharacter('É', 'E');
        ascii.AddCharacter('Ê', 'E');
        ascii.AddCharacter('Ë', 'E');
        ascii.AddCharacter('Ì', 'I');
        ascii.AddCharacter('Í', 'I');
        ascii.AddCharacter('Î', 'I');
        ascii.AddCharacter('Ï', 'I');
        ascii.AddCharacter('Ñ', 'N');
        ascii.AddCharacter('Ò', 'O');
        ascii.AddCharacter('Ó', 'O');
        ascii.AddCharacter('Ô', 'O');
        ascii.AddCharacter('Õ', 'O');
        ascii.AddCharacter('Ö', 'O');
        ascii.AddCharacter('Ù', 'U');
        ascii.AddCharacter('Ú', 'U');
        ascii.AddCharacter('Û', 'U');
        ascii.AddCharacter('Ü', 'U');
        ascii.AddCharacter('Ý', 'Y');

        // Lower case accented characters string

        ascii.AddCharacter('à', 'a');
        ascii.AddCharacter('á', 'a');
        ascii.AddCharacter('â', 'a');
        ascii.AddCharacter('ã', 'a');
        ascii.AddCharacter('ä', 'a');
        ascii.AddCharacter('å', 'a');
        ascii.AddCharacter('ç', 'c');
        ascii.AddCharacter('è', 'e');
        ascii.AddCharacter('é', 'e');
        ascii.AddCharacter('ê', 'e');
        ascii.AddCharacter('ë', 'e');
        ascii.AddCharacter('ì', 'i');
        ascii.AddCharacter('í', 'i');
        ascii.AddCharacter('î', 'i');
        ascii.AddCharacter('ï', 'i');
        ascii.AddCharacter('ñ', 'n');
        ascii.AddCharacter('ò', 'o');
        ascii.AddCharacter('ó', 'o');
        ascii.AddCharacter('ô', 'o');
        ascii.AddCharacter('õ', 'o');
        ascii.AddCharacter('ö', 'o');
        // 'ß' is paired with a single 's'.
        ascii.AddCharacter('ß', 's');
        ascii.AddCharacter('ù', 'u');
        ascii.AddCharacter('ú', 'u');
        ascii.AddCharacter('û', 'u');
        ascii.AddCharacter('ü', 'u');
        ascii.AddCharacter('ý', 'y');
        ascii.AddCharacter('ÿ', 'y');

        return ascii;
    }

    /// <summary>
    /// A lookup table specifying the translation behavior.
    /// </summary>
    private static readonly TranslateAscii _table = Initialize();

    /// <summary>
    /// Has no state of its own beyond the static table, which is built once when the class is first
    /// used.
    /// </summary>
    public static string SafeName(string filename)
    {
        return _table.Translate(filename);
    }
}
