using System;
using System.IO;
using System.Text;

namespace CalnoVia.Utility;

/// <summary>
/// Returns blocks that end on a line end, so no line is split across ReadBlock calls. Text after
/// the last line end is carried into the next read.
/// </summary>
public sealed class CharBlockReader : IDisposable
{
    private bool disposed;
    private const int kMinimumBlockSize = 4096;
    private const char kNullChar = '\0';
    private const int kCrAsciiPlusOne = 14;     // cr is largest control ascii value we're looking for

    private StreamReader fileStream;

    private int position;
    private int count;
    private int bufferSize;
    private char eolCharacter;
    private int eolPosition;

    public CharBlockReader()
    {
        Text = [];
        EndOfStream = true;
    }

    public int EndOfBlock { get; private set; }

    public bool EndOfStream { get; private set; }

    public char EolCharacter => eolCharacter;

    public int Length { get; private set; }

    public int StartOfBlock { get; private set; }

    public char[] Text { get; private set; }

    public void Open(string filePath, Encoding encoding, int bufferSize = 1048576)
    {
        if (bufferSize < kMinimumBlockSize)
        {
            string message = $"Minimum block size is {kMinimumBlockSize}";
            throw new ArgumentOutOfRangeException(message);
        }
        // The array is twice the block size so a carried-over fragment plus a full read can fit.
        Text = new char[bufferSize * 2];
        this.bufferSize = bufferSize;
        try
        {
            // true lets a byte order mark override the given encoding.
            fileStream = new StreamReader(filePath, encoding, true, bufferSize);
        }
        catch (Exception e)
        {
            var message = $"Error opening {filePath}:\n";
            throw new IOException(message, e);
        }
    }

    private void SetEolCharacters()
    {
        // The following table is used to find CR, LF, or NEW LINE  
        char[] eolChars = new char[kCrAsciiPlusOne];
        eolChars[kCrAsciiPlusOne -1] = '\n';    // new line for some reason
        eolChars['\n'] = '\r';                  // carriage return
        // The first CR or LF found decides the line end. If its partner follows, the second char
        // of the pair is used instead. For example, CR LF uses LF.
        for (int index = 0; index < count; index++)
        {
            if (Text[index] < kCrAsciiPlusOne && eolChars[Text[index]] != kNullChar)
            {
                eolCharacter = Text[index];
                if (Text[index + 1] == eolChars[eolCharacter])
                {
                    eolCharacter = Text[index + 1];
                }
                return;
            }
        }
        // A first read containing neither CR nor LF throws.
        throw new IOException("Invalid file format, end of line character(s) not recognized");
    }

    // Returns false if eof
    public bool ReadBlock()
    {
        // Leftover text after the last line end is moved to the front before more is read.
        if (position < count)
        {
            MoveFragmentAndLoadBuffer();
        }
        else
        {
            LoadBuffer(0, bufferSize); 
        }

        // Returns false only when nothing is left and the stream is exhausted.
        if (position >= count && EndOfStream)
        {
            return false; // there's nothing in the buffer to process
        }
        // Get rid of the EOL and go to the next sequence of text for next pass.
        position = eolPosition + 1;
        // Length includes the line-end char. For example, a block spanning 0 to 99 has Length 100.
        Length = EndOfBlock - StartOfBlock + 1;
        return true;
    }

    private void MoveFragmentAndLoadBuffer()
    {
        // Move the in-process fragment to the beginning of the buffer
        int fragmentCount = count - position;
        Buffer.BlockCopy(Text, position * sizeof(char), Text, 0, fragmentCount * sizeof(char));
        LoadBuffer(fragmentCount, bufferSize);
    }

    private void LoadBuffer(int offset, int count)
    {
        // Read may return fewer chars than requested. count includes the carried fragment.
        this.count = offset + fileStream.Read(Text, offset, count);
        if (this.count > 0)
        {
            if (eolCharacter == kNullChar)
            {
                SetEolCharacters();
            }
            FindLastEolInBuffer();
            position = 0;
            StartOfBlock = position;
            EndOfBlock = eolPosition;
        }
        EndOfStream = fileStream.EndOfStream;
    }

    /// <summary>
    /// A buffer with no line-end char throws IOException, unless the stream is at its end,
    /// in which case the whole buffer is the final block.
    /// </summary>
    private void FindLastEolInBuffer()
    {
        for (int index = count - 1; index >= 0; index--)
        {
            if (Text[index] == eolCharacter)
            {
                eolPosition = index;
                return;
            }
        }
        if (fileStream.EndOfStream)
        {
            eolPosition = count - 1;
            return;
        }
        throw new IOException("Invalid file format, end of line character not found in block");
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    private void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            // Only the StreamReader is closed, and only on the Dispose path.
            fileStream?.Close();
        }

        disposed = true;
    }
    // Use C# finalizer syntax for finalization code.
    // This finalizer will run only if the Dispose method does not get called.
    ~CharBlockReader()
    {
        // Do not re-create Dispose clean-up code here.
        // Calling Dispose(disposing: false) is optimal in terms of
        // readability and maintainability.
        Dispose(false);
    }
}
