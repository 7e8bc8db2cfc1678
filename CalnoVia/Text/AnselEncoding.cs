/*
 * Implements a System.Text.Encoding that turns Unicode text into ANSEL bytes and hands decoding to
 * AnselDecoder. While encoding, chars below 128 are copied unchanged. Any other char is searched
 * for in UCS and replaced by the byte at the same position in marc8, and a char with no match
 * becomes '?'. A matched char whose position is kMarc8CombinerStart or later is swapped in front
 * of the byte written just before it. As a result, each char yields exactly one byte, and the two
 * tables must stay the same length and order.
 */
namespace CalnoVia.Text;

using System;
using System.Text;

using EncodingByte = System.Byte;
using EncodingChar = System.Int32;

public sealed class AnselEncoding : Encoding
{
    #region Public Constructors
    /// <summary>
    /// The code page constant goes to the base constructor, so the inherited CodePage reports it;
    /// every name and flag override below is fixed.
    /// </summary>
    public AnselEncoding() : base(US_ASCII_CODE_PAGE)
    {
    }
    #endregion Public Constructors

    #region Public Methods/Functions
    public override string BodyName
    {
        get { return "ansel"; }
    }
    public override string HeaderName
    {
        get { return "ansel"; }
    }
    public override string WebName
    {
        get { return "ansel"; }
    }
    public override string EncodingName
    {
        get { return "ANSEL"; }
    }

    public override bool IsMailNewsDisplay { get { return false; } }
    public override bool IsMailNewsSave { get { return false; } }
    /// <summary>
    /// True here because GetBytes writes exactly one byte per input char.
    /// </summary>
    public override bool IsSingleByte { get { return true; } }

    /// <summary>
    /// Linear search of marc8 that returns the first matching position, or -1. The position also
    /// indexes UCS, because the two tables are parallel.
    /// </summary>
    internal static int GetMarc8Index(
        EncodingChar c
    )
    {
        int index = 0;
        foreach (int i in AnselEncoding.marc8)
        {
            if (i == c)
            {
                break;
            }
            index++;
        }
        // The loop ends without a break only when nothing matched, which leaves index equal to the
        // table length; that case is turned into -1.
        if (index == AnselEncoding.marc8.Length)
        {
            index = -1;
        }
        return index;
    }

    /// <summary>
    /// Same linear search over UCS; GetBytes uses it to find the marc8 position for a char.
    /// </summary>
    internal static int GetUCSIndex(
        EncodingChar c
    )
    {
        int index = 0;
        foreach (int i in AnselEncoding.UCS)
        {
            if (i == c)
            {
                break;
            }
            index++;
        }
        if (index == AnselEncoding.UCS.Length)
        {
            index = -1;
        }
        return index;
    }

    public static bool IsCombiningChar(
        EncodingChar c
    )
    {
        // A char not in UCS gets -1 and so is never combining; only entries at position 45 or
        // later count. For example, a match at position 46 returns true.
        return AnselEncoding.GetUCSIndex(c) >= kMarc8CombinerStart;
    }

    public override int GetByteCount(char[] chars, int index, int count)
    {
        //
        // Validate Parameters
        //
        if (chars == null)
        {
            throw new ArgumentNullException("chars");
        }

        // index may equal chars.Length, which is only valid together with count 0.
        if (index < 0 || index > chars.Length)
        {
            throw new ArgumentOutOfRangeException("index");
        }

        if (count < 0 || count > chars.Length - index)
        {
            throw new ArgumentOutOfRangeException("count");
        }

        int i = 0;

        // Both branches add one, so the result always equals count. For example, 5 chars give 5
        // bytes, matching GetBytes.
        for (; count > 0; count--)
        {
            if (chars[index + i] <= 127)
            {
                i++;
            }
            else
            {
                i++;
            }
        }
        return i;
    }   // GetByteCount(char[], int, int)

    public override int GetByteCount(string s)
    {
        if (s == null)
        {
            throw new ArgumentNullException("s");
        }

        int i = 0;
        for (int idx = 0; idx < s.Length; idx++)
        {
            // Each char counts one byte, as GetBytes writes one byte per char.
            if (s[idx] <= 127)
            {
                i++;
            }
            else
            {
                i++;
            }
        }
        return i;
    }   // GetByteCount(string)

    public override int GetBytes(
        char[] chars,
        int charIndex,
        int charCount,
        byte[] bytes,
        int byteIndex
    )
    {
        //
        // Validate Parameters
        //
        if (chars == null)
        {
            throw new ArgumentNullException("chars");
        }
        if (bytes == null)
        {
            throw new ArgumentNullException("bytes");
        }

        if (charIndex < 0 || charIndex > chars.Length)
        {
            throw new ArgumentOutOfRangeException("charIndex");
        }

        if (byteIndex < 0 || byteIndex > bytes.Length)
        {
            throw new ArgumentOutOfRangeException("byteIndex");
        }

        // Comparing against charCount is exact, since each char produces one byte.
        if (bytes.Length - byteIndex < charCount)
        {
            // Not enough room in output buffer!
            throw new ArgumentException("bytes is too small for chars to be encoded");
        }

        int i = charCount;

        // Hop through source array one char at a time
        while (i-- > 0)
        {
            // The char is widened to int so it can be compared with the int tables.
            EncodingChar ch = chars[charIndex++];

            if (ch < 128)
            {
                bytes[byteIndex++] = (byte)ch;
            }
            else
            {
                // A result of -1 means the char has no ANSEL byte.
                EncodingChar index = AnselEncoding.GetUCSIndex(ch);
                if (index != -1)
                {
                    // Finds ch in UCS and writes the ANSEL byte at the same position in marc8. A
                    // combining char goes before (to the left of) the char it follows.
                    if (index >= kMarc8CombinerStart)
                    {
                        // The combining byte takes the slot of the byte written just before it,
                        // and that byte moves one place right. If the output ends in 'a' and the
                        // char is found at position 46, it becomes marc8[46] followed by 'a'; this
                        // step reads bytes[byteIndex - 1], so some byte must precede it.
                        EncodingByte lastValue = bytes[byteIndex - 1];
                        bytes[byteIndex - 1] = (EncodingByte)AnselEncoding.marc8[index];
                        bytes[byteIndex++] = lastValue;
                    }
                    else
                    {
                        bytes[byteIndex++] = (EncodingByte)AnselEncoding.marc8[index];
                    }
                }
                else
                {
                    // Unmapped chars still use one byte, which keeps the one-to-one count.
                    bytes[byteIndex++] = (byte)'?';
                }
            }
        }   // for each source char...

        // Bytes written always equals charCount, because a swap adds one byte just as a normal
        // write does.
        return charCount;
    }   // GetBytes(char[] chars ...)

    /// <summary>
    /// Same algorithm as the char[] overload, indexing the string directly.
    /// </summary>
    public override int GetBytes(string s, int charIndex, int charCount, byte[] bytes, int byteIndex)
    {
        //
        // Validate Parameters
        //
        if (s == null)
        {
            throw new ArgumentNullException("s");
        }
        if (bytes == null)
        {
            throw new ArgumentNullException("bytes");
        }

        if (charIndex < 0 || charIndex > s.Length)
        {
            throw new ArgumentOutOfRangeException("charIndex", "ArgRange_Array");
        }

        if (byteIndex < 0 || byteIndex > bytes.Length)
        {
            throw new ArgumentOutOfRangeException("byteIndex", "ArgRange_Array");
        }

        // Like the char[] overload, this checks only room and does not check charIndex + charCount
        // against s.Length.
        if (bytes.Length - byteIndex < charCount)
        {
            // Not enough room in output buffer!
            throw new ArgumentException("Arg_InsufficientSpace");
        }

        int countToConvert = charCount;

        // Hop through source array one char at a time
        while (countToConvert-- > 0)
        {
            char ch = s[charIndex++];

            if (ch < 128)
            {
                bytes[byteIndex++] = (byte)ch;
            }
            else
            {
                // This is a non-ascii char, so output the ansel code
                // for either a base char or a combining char...
                EncodingChar index = AnselEncoding.GetUCSIndex(ch);
                if (index != -1)
                {
                    // We've found the character to encode!
                    if (index >= kMarc8CombinerStart)
                    {
                        // The char to encode is a combining char, so output it
                        // before (to the left of) the current output char...
                        EncodingByte lastValue = bytes[byteIndex - 1];
                        bytes[byteIndex - 1] = (EncodingByte)AnselEncoding.marc8[index];
                        // Net effect: one new byte, with the previous byte shifted right.
                        bytes[byteIndex++] = lastValue;
                    }   // if combining char
                    else
                    {
                        // Not a combining char, so output it normally...
                        bytes[byteIndex++] = (EncodingByte)AnselEncoding.marc8[index];
                    }   // if combining ... else not
                }
                else
                {
                    // Composite character couldn't be found...
                    bytes[byteIndex++] = (byte)'?';
                }
            }
        }   // for each source char
        return charCount;
    }   // GetBytes(string ...)

    /// <summary>
    /// Each call creates a new AnselDecoder and returns its count.
    /// </summary>
    public override int GetCharCount(byte[] bytes, int index, int count)
    {
        AnselDecoder decoder = new AnselDecoder();
        return decoder.GetCharCount(bytes, index, count);
    }
    public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
    {
        AnselDecoder decoder = new AnselDecoder();
        return decoder.GetChars(bytes, byteIndex, byteCount, chars, charIndex);

    }

    /// <summary>
    /// Rejects negatives, then allows one char more than the byte count.
    /// </summary>
    public override int GetMaxCharCount(int byteCount)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(byteCount);

        return byteCount + 1;
    }   // GetMaxCharCount(int)

    public override int GetMaxByteCount(int charCount)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(charCount);

        // Twice the char count, for example 10 chars gives 20, which is above the one byte per
        // char that GetBytes writes.
        return charCount * 2;
    }   // GetMaxByteCount (int)

    public override string GetString(byte[] bytes, int index, int count)
    {
        //
        // Validate Parameters
        //
        if (bytes == null)
        {
            throw new ArgumentNullException("bytes");
        }

        if (index < 0 || index > bytes.Length)
        {
            throw new ArgumentOutOfRangeException("index");
        }

        if (count < 0 || count > bytes.Length - index)
        {
            throw new ArgumentOutOfRangeException("count");
        }

        // An empty range returns at once, without creating a decoder.
        if (count == 0)
        {
            return string.Empty;
        }

        // The buffer holds one char per input byte, and the whole buffer becomes the string,
        // whatever count GetChars returns.
        char[] chars = new char[count];
        AnselDecoder decoder = new AnselDecoder();
        decoder.GetChars(bytes, index, count, chars, 0);
        return new string(chars);
    }   // GetString(byte[] ...)

    public override Decoder GetDecoder()
    {
        // Each call returns a new decoder, so separate streams do not share decoder state.
        return new AnselDecoder();
    }   // GetDecoder()

    public override Encoder GetEncoder()
    {
        // This is the base Encoding encoder, which calls back into this class's GetBytes and
        // GetByteCount.
        return base.GetEncoder();
    }   // GetEncoder()
    #endregion Public Methods/Functions

    #region Private Constants
    internal const int US_ASCII_CODE_PAGE = 20127;
    /// <summary>
    /// Equals the -1 that GetMarc8Index and GetUCSIndex return, although those methods use the
    /// literal.
    /// </summary>
    internal const EncodingChar NOT_FOUND = -1;
    /// <summary>
    /// First table position treated as combining, used by IsCombiningChar and by the swap in
    /// GetBytes.
    /// </summary>
    internal const int kMarc8CombinerStart = 45;
    #endregion Private Constants

    #region Private Static Data
    /// <summary>
    /// ANSEL byte values; entry n encodes the char at UCS[n], so inserting or removing an entry
    /// here must be mirrored in UCS.
    /// </summary>
    private static readonly int[] marc8 = new int[]{
136,137,141,142,161,162,163,164,165,166,
167,168,169,170,171,172,173,174,176,177,
178,179,180,181,182,183,184,185,186,188,
189,190,191,192,193,194,195,196,197,198,
199,200,205,206,207,224,225,226,227,228,
229,230,231,232,233,234,235,236,237,238,
239,240,241,242,243,244,245,246,247,248,
249,250,251,252,254
};
    /// <summary>
    /// Unicode values matched against input chars; lookups stop at the first equal entry, and
    /// positions from kMarc8CombinerStart on are the combining chars.
    /// </summary>
    internal static readonly int[] UCS = new int[]{
152,156,8205,8204,321,216,272,222,198,338,
697,183,9837,174,177,416,431,702,703,322,
248,273,254,230,339,698,305,163,240,417,
432,9633,9632,176,8467,8471,169,9839,191,161,
223,8364,101,111,223,777,768,769,770,771,
772,774,775,776,780,778,65056,65057,789,779,
784,807,808,803,804,805,819,818,806,796,
814,65058,65059,824,787};
    #endregion Private Static Data
}   // class AnselEncoding
