namespace CalnoVia.Text;

using System;
using System.Text;

//
//  Decodes bytes to chars
//
public class AnselDecoder : Decoder
{
    #region Public Methods
    /// <summary>
    /// The flush flag is ignored; the count is the same either way.
    /// </summary>
    public override int GetCharCount(byte[] bytes, int index, int count, bool flush)
    {
        return GetCharCount(bytes, index, count);
    }
    /// <summary>
    /// Counts chars for ANSEL, where a combining byte comes before its base byte and both still
    /// yield a char.
    /// </summary>
    public override int GetCharCount(byte[] bytes, int index, int count)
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

        int i = 0;
        for (; count > 0; count--)
        {
            byte b = bytes[index + i];
            i++;
            // Bytes 0 to 127 map one-to-one onto chars.
            if (b > 127)    // Negative (MSB high bit is set)
            {
                // Check for combining chars
                if (AnselEncoding.GetMarc8Index(b) >= AnselEncoding.kMarc8CombinerStart)
                {
                    // A combining char has been found, so consume two bytes and still return only one char
                    i++;
                    count--;
                }   // if combining char
            }   // if non-ascii
        }   // for each byte
        if (count < 0)
        {
            i--;    // Didn't really have a second byte in the full compining char!
        }   // if

        // Adds one for a combiner held over from a previous GetChars call on this instance.
        if (_pendingCombine > 0)
        {
            i++;    // Account for pending combine char
        }   // if pending combining char
        return i;
    }   // GetCharCount(byte[], int, int)

    /// <summary>
    /// ANSEL puts a combining byte before its base, while Unicode puts the mark after the base. The
    /// combiner is therefore written one slot ahead, and the base fills the slot before it.
    /// </summary>
    public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
    {
        //
        // Validate Parameters
        //
        if (bytes == null)
        {
            throw new ArgumentNullException("bytes");
        }

        if (chars == null)
        {
            throw new ArgumentNullException("chars");
        }

        if (byteIndex < 0 || byteIndex > bytes.Length)
        {
            throw new ArgumentOutOfRangeException("byteIndex");
        }

        if (byteCount < 0 || byteCount > bytes.Length - byteIndex)
        {
            throw new ArgumentOutOfRangeException("byteCount");
        }

        if (charIndex < 0 || charIndex > chars.Length)
        {
            throw new ArgumentOutOfRangeException("charIndex");
        }

        // Requires one output char of room per input byte.
        if (chars.Length - charIndex < byteCount)
        {
            // Not enough room in output buffer!
            throw new ArgumentException("chars is too small for bytes to be decoded");
        }

        int byteCountToDecode = byteCount;
        int charsDecoded = charIndex;

        // check if a combining char needs to be output from the previous call to GetChars()
        bool usedPending = (_pendingCombine > 0);
        if (usedPending)
        {
            // We had separated a combining character from an output char in the previous
            // call to GetChars(), so now output it!
            chars[charsDecoded + 1] = _pendingCombine;
            _pendingCombine = (char)0;  // Clear it once consumed
        }   // if pending combining char

        try
        {
            while (byteCountToDecode-- > 0)
            {
                char cin = (char)bytes[byteIndex++];

                if (cin < 128)
                {
                    // Ascii!
                    chars[charsDecoded++] = cin;
                    if (usedPending)
                    {
                        // Since pending combining char is being output along with this byte, 
                        // we need to skip chars[charsDecoded] - Recall that the pending combining
                        // char is output to the UCS value at chars[charsDecoded + 1] and therefore
                        // we incremented the chars[charsDecoded] here and now wish to continue
                        // at chars[charsDecoded + 2]...
                        charsDecoded++;
                        usedPending = false;
                    }   // if

                    continue;
                }   // if ascii

                int index = AnselEncoding.GetMarc8Index(cin);
                if (index != -1)
                {
                    if (index < AnselEncoding.kMarc8CombinerStart)
                    {
                        // marc8 and UCS are parallel tables, so a position found in marc8 gives
                        // the code point at the same position in UCS.
                        chars[charsDecoded++] = (char)AnselEncoding.UCS[index];
                        if (usedPending)
                        {
                            // Skip the slot already holding the combining char, as for ascii above.
                            charsDecoded++;
                            usedPending = false;
                        }   // if
                    }
                    else
                    {
                        // This byte is a combining character
                        if (usedPending)
                        {
                            // Since the pending combining had outputted, we need to skip
                            // the output char for this last character...see two "if(usedPending)" comment above...
                            charsDecoded++;
                        }   // if
                        if (byteCountToDecode > 0)
                        {
                            // Another byte is available, so the combining char is output
                            // along with the next letter/character.
                            chars[charsDecoded + 1] = (char)AnselEncoding.UCS[index];
                            usedPending = true;
                        }
                        else
                        {
                            // Ifa second byte isn't available, remember to prepend the combining
                            // char to the next char of the next buffer!
                            _pendingCombine = (char)AnselEncoding.UCS[index];
                        }   // if there are bytes left ... else
                    }   // if !combining char ... else combining!
                }
                else
                {
                    // Couldn't find a mapping starting at the index...
                    chars[charsDecoded++] = '?';
                }   // if index == -1 ... else
            }   // for each byte

            // The count includes combining marks written ahead.
            return (charsDecoded - charIndex);
        }   // try
        catch (Exception e)
        {
            // Any failure, such as writing a combiner past the end of chars, is reported as
            // FormatException. byteIndex has already moved past the failing byte.
            throw new System.FormatException($"Invalid ANSEL data at {byteIndex}", e);
        }   // catch
    }   // GetChars(byte[], int, int, char[], int)
    #endregion Public Methods

    #region Private Data
    /// <summary>
    /// Persists across calls. '\0' means no combiner is pending.
    /// </summary>
    private char _pendingCombine = '\0';
    #endregion Private Data
}   // class AnselDecoder
