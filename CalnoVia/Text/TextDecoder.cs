using System.Text;

namespace CalnoVia.Text;

/// <summary>
/// Turns a byte buffer into text: a BOM is used first, then a UTF-8 check, then the system ANSI
/// code page.
/// </summary>
public static class TextDecoder
{
    public const int DefaultBytesToInspect = 1024 * 16;

    /// <summary>
    /// Registers code page encodings so GetEncoding(0) can return a non-Unicode ANSI code page.
    /// </summary>
    static TextDecoder()
    {
        RegisterCodePages();
    }

    /// <summary>
    /// Registers the code-page provider; Mono has the code pages built in, and there the
    /// package's provider calls kernel32, which breaks Encoding.GetEncoding(0).
    /// </summary>
    internal static void RegisterCodePages()
    {
        if (Type.GetType("Mono.Runtime") is null)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }
    }

    public static Encoding? DetectAndDecode(string filepath, out string? text, int bytesToInspect = DefaultBytesToInspect)
    {
        return DetectAndDecode(File.ReadAllBytes(filepath), out text, bytesToInspect);
    }

    public static string DetectAndDecode(string filepath, int bytesToInspect = DefaultBytesToInspect)
    {
        try
        {
            return DetectAndDecode(File.ReadAllBytes(filepath), bytesToInspect);
        }
        catch (Exception ex)
        {
            // The inner exception is replaced by a new one carrying only its message and the file
            // path.
            throw new Exception("Error reading or decoding " + filepath + ": " + ex.Message);
        }
    }

    public static string DetectAndDecode(byte[] buffer, int bytesToInspect = DefaultBytesToInspect)
    {
        DetectAndDecode(buffer, out string? text, bytesToInspect);

        return text!;
    }

    /// <summary>
    /// This algorithm correctly decodes BOM-marked UTF8, UTF16, UTF32 and acts reasonably in
    /// decoding other encodings as either UTF-8 or the current system locale.
    /// </summary>
    /// <param name="buffer">The buffer to decode</param>
    /// <param name="bytesToInspect">The number of bytes to check before defaulting to the system encoding.</param>
    /// <returns>A text string</returns>
    public static Encoding? DetectAndDecode(byte[] buffer, out string? text, int bytesToInspect = DefaultBytesToInspect)
    {
        Encoding? encoding = ByteOrderMark.GetEncodingFromBom(buffer, null);
        if (encoding != null)    // found a BOM
        {
            // The BOM bytes are skipped so the text does not start with U+FEFF.
            int preambleLength = encoding.GetPreamble().Length;
            text = encoding.GetString(buffer, preambleLength, buffer.Length - preambleLength);
            return encoding;
        }

        // Zero, negative or oversized limits mean the whole buffer is inspected.
        if ((bytesToInspect <= 0) || (bytesToInspect > buffer.Length))
            bytesToInspect = buffer.Length;

        if (IsUtf8(buffer, bytesToInspect))
        {
            encoding = Encoding.UTF8;
            // Only the first bytes are checked, but the whole buffer is decoded; an invalid byte
            // later on becomes a replacement character.
            text = encoding.GetString(buffer);
            return encoding;
        }

        // fall back to ANSI
        // Encoding.Default is the ANSI code page on .NET Framework; GetEncoding(0) would go to the
        // code page provider, which fails on Mono. Where the system has no ANSI code page (Mono on
        // Linux gives UTF-8), Windows-1252 stands in.
        encoding = Encoding.Default;
        if (encoding.CodePage == Encoding.UTF8.CodePage)
            encoding = Encoding.GetEncoding(1252);
        text = encoding.GetString(buffer);
        return encoding;
    }

    /// <summary>
    /// 
    /// The UTF-8 encoding scheme has these characteristics:                      
    /// 
    ///  Code point ↔ UTF-8 conversion
    /// 
    /// First code point  Last code point   Byte 1  Byte 2  Byte 3  Byte 4 
    ///       U+0000            U+007F     0xxxxxxx                        
    ///       U+0080            U+07FF     110xxxxx 10xxxxxx               
    ///       U+0800            U+0FFF     1110xxxx 10xxxxxx 10xxxxxx      
    ///       U+1000            U+CFFF     1110xxxx 10xxxxxx 10xxxxxx      
    ///       U+D000            U+D7FF     1110xxxx 10xxxxxx 10xxxxxx      
    ///       U+E000            U+FFFF     1110xxxx 10xxxxxx 10xxxxxx      
    ///      U+10000           U+3FFFF     11110xxx 10xxxxxx 10xxxxxx 10xxxxxx
    ///      U+40000           U+FFFFF     11110xxx 10xxxxxx 10xxxxxx 10xxxxxx
    ///     U+100000          U+10FFFF     11110xxx 10xxxxxx 10xxxxxx 10xxxxxx
    ///    
    ///
    /// All those non-ASCII characters have their highest bit sets (they are ≥ 128 == > 127).
    /// </summary>
    public static bool IsUtf8(byte[] buffer, int bytesToInspect)
    {
        // Pure ASCII returns false, so such buffers are decoded by the ANSI fallback; this gives
        // the same text in practice.
        bool hadMultiByteChar = false;

        for (int i = 0; i < bytesToInspect; i++)
        {
            int bytesLeft = (bytesToInspect - i);
            // Lead bytes 194 to 223 need one continuation byte, 224 to 239 two and 240 to 244
            // three. Continuations are 128 to 191. Overlong and surrogate forms in the three and
            // four byte ranges still pass.
            if (buffer[i] > 127)
            {
                // A multi-byte sequence cut off by bytesToInspect fails the check, so a sample
                // that ends mid-character is treated as non-UTF-8.
                if ((bytesLeft > 1)
                    && (buffer[i] >= 194) && (buffer[i] <= 223)
                    && (buffer[i + 1] >= 128) && (buffer[i + 1] < 192))      // 2 byte encoding
                {
                    i++;
                    hadMultiByteChar = true;
                }
                else if ((bytesLeft > 2)
                    && (buffer[i] >= 224) && (buffer[i] <= 239)
                    && (buffer[i + 1] >= 128) && (buffer[i + 1] < 192)
                    && (buffer[i + 2] >= 128) && (buffer[i + 2] < 192))      // 3 byte encoding
                {
                    i += 2;
                    hadMultiByteChar = true;
                }
                else if ((bytesLeft > 3)
                      && (buffer[i] >= 240) && (buffer[i] <= 244)
                      && (buffer[i + 1] >= 128) && (buffer[i + 1] < 192)
                      && (buffer[i + 2] >= 128) && (buffer[i + 2] < 192)
                      && (buffer[i + 3] >= 128) && (buffer[i + 3] < 192))    // 4 byte encoding
                {
                    i += 3;
                    hadMultiByteChar = true;
                }
                else
                    return false;
            }
        }

        return hadMultiByteChar;
    }
}
