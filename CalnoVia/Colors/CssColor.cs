/*
 * Turns CSS color names and hex strings into drawing colors or normalized hex strings.
 * ColorNameToHex goes first in both public paths. It strips spaces, hyphens, dots and underscores,
 * looks the result up in the case-insensitive name table, and returns "#" plus the table value
 * when found, or else the untouched input. GetColor passes that result to HexToColor, which drops
 * one leading '#', checks the digits and parses the six- or three-digit form, returning black for
 * anything else. ColorValue uses the same lookup but returns a string, prefixing '#' to bare hex
 * input.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CalnoVia.Colors
{
    /// <summary>
    /// Provides methods related to CSS Color functions.
    /// </summary>
    public static class CssColor
    {
        /// <summary>
        /// Returns a drawing color based on a given CSS color name or hex value.
        /// </summary>
        /// <param name="nameOrHex">A valid CSS color name or hex value.</param>
        public static Color GetColor(string nameOrHex)
        {
            // Empty input throws here as well as null. A string of spaces gets past this check, is
            // stripped to nothing by the lookup, comes back unchanged and ends as Color.Black.
            if(string.IsNullOrEmpty(nameOrHex)) throw new ArgumentNullException(nameof(nameOrHex));
            // Known names become "#rrggbb". Any other text passes through unchanged, so hex input
            // and unrecognized words both reach HexToColor.
            nameOrHex = ColorNameToHex(nameOrHex);
            return HexToColor(nameOrHex);
        }

        /// <summary>
        /// Gets a valid CSS color hex value from a given string.  The returned string
        /// may be a hex value or null if the input string does not represent a valid
        /// hex value.
        /// </summary>
        /// <param name="value">A string of one or more characters representing a color name or hex value.</param>
        public static string? ColorValue(string? value)
        {
            // A null value stays null, because the lookup fails on the empty stripped name and
            // returns the original argument.
            value = ColorNameToHex(value);
            // Only all-hex strings without a '#' get the prefix, so "abc" becomes "#abc". Table
            // hits already start with '#', so they fail the first-character test and are not
            // prefixed twice.
            if (!string.IsNullOrEmpty(value) && value[0] != '#' && value.IsHex())
            {
                value = "#" + value;
            }
            return value;
        }

        /// <summary>
        /// The OrdinalIgnoreCase comparer lets "AliceBlue" and "ALICEBLUE" both hit "aliceblue".
        /// Values are six lowercase hex digits without '#'. Both gray and grey spellings appear as
        /// separate keys with equal values.
        /// </summary>
        private static readonly Dictionary<string, string> cssColorNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"aliceblue", "f0f8ff"}, {"antiquewhite", "faebd7"}, {"aqua", "00ffff"}, {"aquamarine", "7fffd4"},
            {"azure", "f0ffff"}, {"beige", "f5f5dc"}, {"bisque", "ffe4c4"}, {"black", "000000"}, {"blanchedalmond", "ffebcd"},
            {"blue", "0000ff"}, {"blueviolet", "8a2be2"}, {"brown", "a52a2a"}, {"burlywood", "deb887"}, {"cadetblue", "5f9ea0"},
            {"chartreuse", "7fff00"}, {"chocolate", "d2691e"}, {"coral", "ff7f50"}, {"cornflowerblue", "6495ed"},
            {"cornsilk", "fff8dc"}, {"crimson", "dc143c"}, {"cyan", "00ffff"}, {"darkblue", "00008b"}, {"darkcyan", "008b8b"},
            {"darkgoldenrod", "b8860b"}, {"darkgray", "a9a9a9"}, {"darkgrey", "a9a9a9"}, {"darkgreen", "006400"},
            {"darkkhaki", "bdb76b"}, {"darkmagenta", "8b008b"}, {"darkolivegreen", "556b2f"}, {"darkorange", "ff8c00"},
            {"darkorchid", "9932cc"}, {"darkred", "8b0000"}, {"darksalmon", "e9967a"}, {"darkseagreen", "8fbc8f"},
            {"darkslateblue", "483d8b"}, {"darkslategray", "2f4f4f"}, {"darkslategrey", "2f4f4f"}, {"darkturquoise", "00ced1"},
            {"darkviolet", "9400d3"}, {"deeppink", "ff1493"}, {"deepskyblue", "00bfff"}, {"dimgray", "696969"},
            {"dimgrey", "696969"}, {"dodgerblue", "1e90ff"}, {"firebrick", "b22222"}, {"floralwhite", "fffaf0"},
            {"forestgreen", "228b22"}, {"fuchsia", "ff00ff"}, {"gainsboro", "dcdcdc"}, {"ghostwhite", "f8f8ff"},
            {"gold", "ffd700"}, {"goldenrod", "daa520"}, {"gray", "808080"}, {"grey", "808080"}, {"green", "008000"},
            {"greenyellow", "adff2f"}, {"honeydew", "f0fff0"}, {"hotpink", "ff69b4"}, {"indianred", "cd5c5c"},
            {"indigo", "4b0082"}, {"ivory", "fffff0"}, {"khaki", "f0e68c"}, {"lavender", "e6e6fa"}, {"lavenderblush", "fff0f5"},
            {"lawngreen", "7cfc00"}, {"lemonchiffon", "fffacd"}, {"lightblue", "add8e6"}, {"lightcoral", "f08080"},
            {"lightcyan", "e0ffff"}, {"lightgoldenrodyellow", "fafad2"}, {"lightgreen", "90ee90"}, {"lightgray", "d3d3d3"},
            {"lightgrey", "d3d3d3"}, {"lightpink", "ffb6c1"}, {"lightsalmon", "ffa07a"}, {"lightseagreen", "20b2aa"},
            {"lightskyblue", "87cefa"}, {"lightslategray", "778899"}, {"lightslategrey", "778899"}, {"lightsteelblue", "b0c4de"},
            {"lightyellow", "ffffe0"}, {"lime", "00ff00"}, {"limegreen", "32cd32"}, {"linen", "faf0e6"}, {"magenta", "ff00ff"},
            {"maroon", "800000"}, {"mediumaquamarine", "66cdaa"}, {"mediumblue", "0000cd"}, {"mediumorchid", "ba55d3"},
            {"mediumpurple", "9370db"}, {"mediumseagreen", "3cb371"}, {"mediumslateblue", "7b68ee"}, {"mediumspringgreen", "00fa9a"},
            {"mediumturquoise", "48d1cc"}, {"mediumvioletred", "c71585"}, {"midnightblue", "191970"}, {"mintcream", "f5fffa"},
            {"mistyrose", "ffe4e1"}, {"moccasin", "ffe4b5"}, {"navajowhite", "ffdead"}, {"navy", "000080"}, {"oldlace", "fdf5e6"},
            {"olive", "808000"}, {"olivedrab", "6b8e23"}, {"orange", "ffa500"}, {"orangered", "ff4500"}, {"orchid", "da70d6"},
            {"palegoldenrod", "eee8aa"}, {"palegreen", "98fb98"}, {"paleturquoise", "afeeee"}, {"palevioletred", "db7093"},
            {"papayawhip", "ffefd5"}, {"peachpuff", "ffdab9"}, {"peru", "cd853f"}, {"pink", "ffc0cb"}, {"plum", "dda0dd"},
            {"powderblue", "b0e0e6"}, {"purple", "800080"}, {"red", "ff0000"}, {"rosybrown", "bc8f8f"}, {"royalblue", "4169e1"},
            {"saddlebrown", "8b4513"}, {"salmon", "fa8072"}, {"sandybrown", "f4a460"}, {"seagreen", "2e8b57"}, {"seashell", "fff5ee"},
            {"sienna", "a0522d"}, {"silver", "c0c0c0"}, {"skyblue", "87ceeb"}, {"slateblue", "6a5acd"}, {"slategray", "708090"},
            {"slategrey", "708090"}, {"snow", "fffafa"}, {"springgreen", "00ff7f"}, {"steelblue", "4682b4"}, {"tan", "d2b48c"},
            {"teal", "008080"}, {"thistle", "d8bfd8"}, {"tomato", "ff6347"}, {"turquoise", "40e0d0"}, {"violet", "ee82ee"},
            {"wheat", "f5deb3"}, {"white", "ffffff"}, {"whitesmoke", "f5f5f5"}, {"yellow", "ffff00"}, {"yellowgreen", "9acd32"},
        };

        /// <summary>
        /// Returns the hex value for a CSS color name, or the given string if it is not a known color name.
        /// </summary>
        /// <param name="colorName">A CSS color name.</param>
        public static string? ColorNameToHex(string? colorName)
        {
            // Stripping " -._" lets "alice blue", "Alice-Blue" and "alice_blue" all match
            // "aliceblue". A null name becomes the empty string, which matches no key.
            string name = colorName.RemoveCharacters(" -._");
            if (cssColorNames.TryGetValue(name, out string? hex))
            {
                hex = '#' + hex;
            }
            else
            {
                // On a miss the original input is returned, not the stripped one, so "1e 90 ff"
                // keeps its spaces.
                hex = colorName;
            }
            return hex;
        }

        /// <summary>
        /// Converts a hex color value, and optionally alpha value, to a Color value.
        /// </summary>
        /// <param name="hexColor">The color value.</param>
        /// <remarks>Alpha is not supported at this time, so any alpha value supplied in the string will be ignored.</remarks>
        public static Color HexToColor(string hexColor)
        {
            ReadOnlySpan<char> hex = hexColor;
            if (hex.Length > 0 && hex[0] == '#')
            {
                hex = hex[1..];
            }
            // Empty spans and any non-hex character return black before parsing. This means
            // Parse(char) cannot throw on this path; for example "#12345g" yields black.
            if (!hex.IsHex()) return Color.Black;

            // Each pair of digits is one channel. For example "1e90ff" gives r = 0x1e = 30, g =
            // 0x90 = 144 and b = 0xff = 255.
            if (hex.Length == 6)
            {
                int r = Parse(hex[..2]);
                int g = Parse(hex.Slice(2, 2));
                int b = Parse(hex.Slice(4, 2));
                return Color.FromArgb(r, g, b);
            }
            else if (hex.Length == 3)
            {
                int r = Parse(hex[0]);
                int g = Parse(hex[1]);
                int b = Parse(hex[2]);
                // Shorthand digits are doubled: r + (r << 4) equals r * 17. So "f80" gives 255,
                // 136 and 0.
                return Color.FromArgb((r + (r << 4)), (g + (g << 4)), (b + (b << 4)));
            }
            // Any other length, such as four or eight digits carrying alpha, falls through to
            // black.
            return Color.Black;
        }

        /// <summary>
        /// Digits are read most significant first, each shifting the total left by four bits. For
        /// "1e" this gives 0 * 16 + 1 = 1, then 1 * 16 + 14 = 30.
        /// </summary>
        private static int Parse(ReadOnlySpan<char> chars)
        {
            int result = 0;
            for (int i = 0; i < chars.Length; i++)
            {
                int v = Parse(chars[i]);
                result = (result << 4) + v;
            }
            return result;
        }

        /// <summary>
        /// Accepts both letter cases. It throws ArgumentException for any other character, which
        /// HexToColor avoids by checking IsHex first.
        /// </summary>
        private static int Parse(char c)
        {
            if (c >= '0' && c <= '9')
                return c - '0';
            if (c >= 'a' && c <= 'f')
                return c - 'a' + 10;
            if (c >= 'A' && c <= 'F')
                return c - 'A' + 10;
            throw new ArgumentException($"Cannot convert {c} to a integer");
        }

        /// <summary>
        /// This string overload serves ColorValue. It returns false on the first non-hex character,
        /// so "#abc" fails. The final length test makes the empty string false.
        /// </summary>
        private static bool IsHex(this string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (!(c >= '0' && c <= '9' || c >= 'a' && c <= 'f' || c >= 'A' && c <= 'F')) return false;
            }
            return s.Length > 0;
        }

        /// <summary>
        /// The span overload applies the same rule with pattern syntax, used by HexToColor after
        /// the '#' is sliced off.
        /// </summary>
        private static bool IsHex(this ReadOnlySpan<char> s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (!(c is >= '0' and <= '9' or >= 'a' and <= 'f' or >= 'A' and <= 'F')) return false;
            }
            return s.Length > 0;
        }

        /// <summary>
        /// Kept characters are copied into a buffer the length of the input, and count tracks how
        /// many were kept.
        /// </summary>
        private static string RemoveCharacters(this string? s, string charsToRemove)
        {
            if (s == null) return string.Empty;
            char[] chars = new char[s.Length];
            int count = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (!charsToRemove.Contains(s[i]))
                {
                    chars[count++] = s[i];
                }
            }
            // When nothing was removed the original string is returned without building a new one.
            // Otherwise only the kept prefix is used, so "Dark Blue" keeps 8 of 9 characters and
            // becomes "DarkBlue".
            if (count == s.Length) return s;
            return new string(chars, 0, count);
        }
    }
}
