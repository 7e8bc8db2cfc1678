/*
 * Maps each character through a lookup table indexed by char code and drops characters whose entry
 * is '\0'. OutsideRangeOption handles characters at or above the table size: Allow copies them,
 * UseDefault writes OutsideRangeDefault, and Ignore, the default, drops them. Example: new
 * TranslateAscii() followed by AddCharacters('a', 'z') makes Translate("ab-C") return "ab".
 */
namespace CalnoVia.Text;

public enum TranslateOutsideRange
{
    Allow,
    UseDefault,
    Ignore
}

public class TranslateAscii
{
    /// <summary>
    /// Table entry meaning "drop this character".
    /// </summary>
    private const char kNullCharacter = '\0';
    private const int kAsciiCount = 256;

    private readonly int _limit;
    private readonly char[] _table;

    public TranslateAscii()
        : this(kNullCharacter) { }

    public TranslateAscii(char insideRangeDefault)
        : this(insideRangeDefault, kAsciiCount) { }

    public TranslateAscii(int limit)
        : this(kNullCharacter, limit) { }

    public TranslateOutsideRange OutsideRangeOption { get; set; } = TranslateOutsideRange.Ignore;

    public char OutsideRangeDefault { get; set; } = '_';

    /// <summary>
    /// Every entry starts as insideRangeDefault. With '\0', all in-range characters are dropped
    /// until added; with any other value, unmapped characters become that value.
    /// </summary>
    public TranslateAscii(char insideRangeDefault, int limit)
    {
        _limit = limit;
        _table = new char[limit];

        for (int i = 0; i < limit; i++)
            _table[i] = insideRangeDefault;
    }

    public void AddCharacter(char cIn)
    {
        AddCharacter(cIn, cIn);
    }

    public void AddCharacter(char cIn, char cOut)
    {
        // cIn must be below the limit, since it indexes the table directly. Passing '\0' as cOut
        // removes a character.
        _table[cIn] = cOut;
    }

    public void AddCharacters(char start, char end)
    {
        // Inclusive at both ends: each code from start to end maps to itself.
        for (int i = start; i <= end; i++)
            _table[i] = (char)i;
    }

    public string Translate(string text)
    {
        var buffer = StringBuilderPool.Get(text.Length);

        try
        {
            for (int i = 0; i < text.Length; i++)
            {
                int c = text[i];
                if (c < _limit)
                {
                    if (_table[c] != kNullCharacter)
                        buffer.Append(_table[c]);
                }
                else if (OutsideRangeOption == TranslateOutsideRange.Allow)
                {
                    buffer.Append((char)c);
                }
                else if (OutsideRangeOption == TranslateOutsideRange.UseDefault)
                {
                    buffer.Append(OutsideRangeDefault);
                }
            }

            return buffer.ToString();
        }
        finally
        {
            StringBuilderPool.Return(buffer);
        }
    }
}
