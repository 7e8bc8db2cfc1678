using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace CalnoVia.Utility;
/// <summary>
/// A TextBlockReader is used to efficiently read text line by line.
/// </summary>
public sealed class TextBlockReader : IDisposable
{

    /// <summary>
    /// 2 buffers are used in this implementation.  The current buffer is read
    /// sequentially and the reader then switches to the other buffer when all
    /// text is read from the current buffer.  This TextBlockBuffer class maintains
    /// state and provides code that either syncrhonously (Load) or asyncrhonously
    /// (LoadAsync) loads a file's contents into a buffer.
    /// </summary>
    private class TextBlockBuffer
    {

        #region Public Members

        /// <summary>
        /// Index of this buffer in the parent's buffers array. NextBuffer uses it to toggle between
        /// 0 and 1.
        /// </summary>
        public int ID;

        public char[] Text { get; private set; }

        public int Position { get; set; }

        /// <summary>
        /// Size is the allocated capacity. Length is the count of valid chars from the last read,
        /// and -1 before any load.
        /// </summary>
        public int Size { get; protected set; }
        public int Length { get; set; }

        public Task<int> ReaderTask;
        #endregion Public Members

        #region Constructors/Destructors

        public TextBlockBuffer(TextBlockReader parent, int id, int size)
        {
            this.parent = parent;
            ID = id;
            text = new char[size];
            Text = text;
            Size = size;
            Position = 0;
            // Length -1 with EndOfStream true means that, before any load, EndOfBlock is true and
            // the parent's ReadLine returns false.
            Length = -1;
            EndOfStream = true;

            // eols is indexed by char code, and only slots 13 and 10 are non-zero, so one lookup
            // tests for CR or LF.
            eols[13] = '\r';
            eols[10] = '\n';
        }
        #endregion Constructors/Destructors

        #region Public Properties

        /// <summary>
        /// Allows the read of other buffer to wait until a read in progress
        /// is completed.
        /// </summary>
        public bool ReadPending
        {
            get
            {
                // Locked because ReaderAsync clears this flag from whichever thread runs the
                // continuation.
                lock (readPendingLock)
                {
                    return readPending;
                }
            }
            set
            {
                lock (readPendingLock)
                {
                    readPending = value;
                }
            }
        }

        #endregion Public Properties

        #region Public Methods/Functions

        /// <summary>
        /// Loads the next block of text on a separate thread.
        /// </summary>
        /// <param name="count">The number of characters to read.</param>
        public void LoadAsync(int count)
        {
            // A count beyond Size would read past the end of the text array.
            if (count > this.Size)
            {
                throw new ArgumentException("count is greater than Text[] size");
            }
            Position = 0;
            // Length is 0 while the read is in flight, so EndOfBlock reports true until
            // ReaderAsync stores the real count.
            Length = 0;

            // Set before the task starts, so NextBuffer and LoadBuffer see the read as pending
            // from this point on.
            ReadPending = true;
            ReaderTask = ReaderAsync(count);
        }   // LoadAsync(int)

        /// <summary>
        /// Loads the next block of text on the same thread.
        /// </summary>
        /// <param name="count">The number of characters to read.</param>
        public int Load(int count)
        {
            if (count > this.Size)
            {
                throw new ArgumentException("count is greater than Text[] size");
            }
            Position = 0;
            ReadPending = true;
            // StreamReader.Read may return fewer than count chars, and returns 0 once the stream
            // is exhausted.
            Length = parent.fileStream.Read(text, 0, count);
            ReadPending = false;
            EndOfStream = parent.fileStream.EndOfStream;
            // The stream is closed and cleared at end of stream. Callers load a buffer only while
            // EndOfStream is false, so the null stream is not read again.
            if (parent.fileStream.EndOfStream)
            {
                parent.fileStream.Close();
                parent.fileStream = null;
            }   // if EOS
            return Length;
        }
        #endregion Public Methods/Functions

        #region Public Properties
        public bool EndOfStream { get; protected set; }

        public bool EndOfBlock
        {
            get
            {
                return this.Position >= this.Length;
            }
        }
        #endregion Public Properties

        #region Private Methods/Functions

        private async Task<int> ReaderAsync(int count)
        {
            try
            {
                // Length is written only after the await completes. Until then it stays 0 from
                // LoadAsync.
                Length = await parent.fileStream.ReadAsync(text, 0, count);
            }
            catch (Exception e)
            {
                throw new IOException("ReadAsync threw exception", e);
            }
            finally
            {
                // In the finally, so ReadPending is cleared and end of stream is checked even when
                // the read fails.
                ReadPending = false;
                EndOfStream = parent.fileStream.EndOfStream;
                if (EndOfStream)
                {
                    // Close stream when finished!
                    parent.fileStream.Close();
                    parent.fileStream = null;
                }   // if EOS
            }
            return Length;
        }

        /// <summary>
        /// Moves the current buffer's position past any EOL chars and stops
        /// either when the first EOL is encountered or when the buffer's length is reached.
        /// </summary>
        /// <returns>True if an end of line EOL was found, otherwise false.</returns>
        public bool MoveToEndOfLine()
        {
            // Stops on the first CR or LF and leaves Position on it. Returns false when the block
            // runs out first.
            while (Position < Length)
            {
                // The range check keeps the eols lookup inside its 14 slots. Codes 14 and above
                // are never line ends.
                if (text[Position] < kCrAsciiPlusOne && eols[text[Position]] != kNullChar)
                {
                    return true;
                }
                Position++;
            }
            return false;
        }   // MoveToEndOfLine
        public char Peek()
        {
            // Returns '\0' at or past Length.
            return (Position < this.Length) ? text[Position] : kNullChar;
        }
        #endregion Private Methods/Functions

        #region Private Constants
        private const int kCrAsciiPlusOne = 14;
        #endregion Private Constants

        #region Private Data

        private readonly char[] text;
        private readonly char[] eols = new char[kCrAsciiPlusOne];
        private readonly TextBlockReader parent;
        private readonly object readPendingLock = new object();
        private bool readPending;

        #endregion Private Data
    }   // class TextBlockBuffer



    /// <summary>
    /// Initializes a new instance of the TextBlockReader using the specified path
    /// using the default buffer size.
    /// </summary>
    /// <param name="filePath">The complete file path to read from.</param>
    public TextBlockReader(string filePath = "", int bufferSize = kDefaultBufferSize)
    {
        text = Array.Empty<char>();
        this.BufferSize = bufferSize;
        // Exactly two buffers. One is read while the other is refilled.
        this.buffers = new TextBlockBuffer[kBufferCount];
        for (int i = 0; i < kBufferCount; i++)
        {
            buffers[i] = new TextBlockBuffer(parent:this, id:i, size:bufferSize);
        }
        currentBuffer = buffers[0];
        text = currentBuffer.Text;

        // Only the empty default skips Open. A null path still goes to Open.
        if (filePath != string.Empty)
        {
            this.Open(filePath);
        }

    }    // TextBlockReader(string, int = kDefaultBufferSize)

    #region Public Methods/Functions
    /// <summary>
    /// Opens the specified file for read-only text buffer access.
    /// The encoding format to use may be explicity specified or a 
    /// default encoding (Encoding.Default) will be used.  
    /// </summary>
    /// <param name="filePath">A string containing the file's complete path.</param>
    /// <param name="encoding">If null (default), Encoding.Default will be used, otherwise the specified encoding will be used.</param>
    /// <param name="detectByteOrderMark">When true, the standard MSFT detection algorithm will attempt to detect the encoding type.</param>
    public void Open(string filePath, Encoding? encoding = null, bool detectByteOrderMark = false)
    {
        // The StreamReader's internal buffer uses the same size as each block. On .NET,
        // Encoding.Default is UTF-8.
        fileStream = new StreamReader(
                                    filePath,
                                    encoding: encoding == null ? Encoding.Default : encoding,
                                    detectEncodingFromByteOrderMarks: detectByteOrderMark,
                                    bufferSize: this.BufferSize
                                    );
        LoadBuffer(0);
        if (UseAsyncBuffers)
        {
            buffers[0].ReaderTask.Wait();
        }
        // The second buffer is loaded only if the first read did not reach end of stream, since
        // the stream is closed and set to null after that.
        if (!EndOfStream)
        {
            LoadBuffer(1);
        }   // if !EOS
    }   // Open(string, Encoding?)

    private void LoadBuffer(int index)
    {
        if (UseAsyncBuffers)
        {
            // Refuses to start a second read into a buffer whose previous read has not finished.
            if (buffers[index].ReadPending)
            {
                throw new FileLoadException("Attempt to schedule concurrent reads to the same buffer");
            }
            buffers[index].LoadAsync(this.BufferSize);
            return;
        }
        buffers[index].Load(this.BufferSize);
        return;
    }   // LoadBuffer(int)

    public bool EndOfStream
    {
        get { return currentBuffer.EndOfStream; }
    }

    /// <summary>
    /// Returns false only when the current block is used up and the stream is exhausted. On true,
    /// the line lies in Text from StartOfLine to EndOfLine, without its EOL.
    /// </summary>
    public bool ReadLine()
    {
        if (!currentBuffer.EndOfBlock)
        {
            // Skips the second char of a CR LF or LF CR pair that ended the previous line.
            SkipEolToIgnore();
        }

        if (!currentBuffer.EndOfBlock)
        {
            ReadLineFromCurrentBlock();
        }
        else
        {
            if (EndOfStream)
            {
                return false;
            }   // if EOS
            ReadLineFromNextBlock();
        }   // if !EOB ... else

        // The bounds are inclusive. A line at 10..14 has length 5, and an empty line (EndOfLine =
        // StartOfLine - 1) has length 0.
        Length = EndOfLine - StartOfLine + 1;
        return true;
    }   // ReadLine()

    private void ReadLineFromCurrentBlock()
    {
        StartOfLine = currentBuffer.Position;
        if (currentBuffer.MoveToEndOfLine())
        {
            // An EOL was found before current buffer's EOB
            EndOfLine = currentBuffer.Position - 1;     // Don't include the EOL
            // Records the partner of this EOL char so the next ReadLine skips it as part of the
            // same line end.
            SetEolToIgnore(currentBuffer.Peek());
            // Steps past the EOL char itself.
            currentBuffer.Position++;   // Set to beginning of next line
        }
        else
        {
            if (!EndOfStream)
            {
                ReadLineThatSpansBlocks();
            }
            else
            {
                // The last buffer didn't have an EOL character!
                EndOfLine = currentBuffer.Position - 1;
            }
        }   // if EOL found ... else
    }   // ReadLineFromCurrentBlock()

    private void ReadLineThatSpansBlocks()
    {
        // We didn't hit an EOL (and/or CRLF) before
        // the current buffer ended and the buffer we're
        // switching to is NOT the last buffer!
        TextBlockBuffer nextBuffer = NextBuffer();
        // Length above 0 means the following block holds data to finish the line.
        if (nextBuffer.Length > 0)
        {
            // Shift the partial line to the start of the current buffer; b is its length
            int b = currentBuffer.Position - StartOfLine;
            // BlockCopy counts bytes, so char offsets and counts are multiplied by sizeof(char),
            // which is 2. A 24-char head starting at 1000 copies 48 bytes from byte 2000 to byte
            // 0.
            System.Buffer.BlockCopy(currentBuffer.Text, StartOfLine * sizeof(char), currentBuffer.Text, 0, b * sizeof(char));

            // The rest of the line must be found in the next block, and the joined line must fit
            // in BufferSize. Otherwise this throws.
            if (!nextBuffer.MoveToEndOfLine() || b + nextBuffer.Position > BufferSize)
            {
                throw new IOException("Missing CR and/or LF; line length exceeds capacity");
            }

            if (nextBuffer.Position > 0)
            {
                SetEolToIgnore(nextBuffer.Peek());
                // Appends the next block's part after the shifted head, so the whole line now
                // starts at 0 in the current buffer.
                System.Buffer.BlockCopy(nextBuffer.Text, 0, currentBuffer.Text, b * sizeof(char), nextBuffer.Position * sizeof(char));
                // Length is cut to the joined line, so the current buffer's old tail is no longer
                // treated as data.
                currentBuffer.Length = b + nextBuffer.Position;
            }
            else
            {
                // The EOL was the first character of the buffer!
                SetEolToIgnore(nextBuffer.Peek());
                currentBuffer.Length = b;
            }

            StartOfLine = 0;    // Start of line is in the same buffer!
            EndOfLine = currentBuffer.Length - 1;   // Don't include the EOL
            // Steps past the EOL in the next block. The next ReadLine finds the current block at
            // its end, switches, and resumes there.
            nextBuffer.Position++;
        }   // Read remaining text from current buffer..
        else
        {
            // The last buffer didn't have an EOL character!
            EndOfLine = currentBuffer.Position - 1;
        }
    }   // ReadLineThatSpansBlocks()

    private void ReadLineFromNextBlock()
    {
        // After switching, a pending CR or LF partner at the start of the new block is skipped,
        // which covers a CR LF split across blocks.
        currentBuffer = SwitchToNextBuffer();
        SkipEolToIgnore();
        ReadLineFromCurrentBlock();
    }   // ReadLineFromNextBlock()

    private TextBlockBuffer SwitchToNextBuffer()
    {
        TextBlockBuffer nextBuffer = NextBuffer();
        text = nextBuffer.Text;
        // Waits for an in-flight read before the buffer's contents are used.
        if (nextBuffer.ReadPending)
        {
            Console.WriteLine("SwitchToNextBuffer() waiting for buffer {0} to be ready", nextBuffer.ID.ToString());
            nextBuffer.ReaderTask.Wait();
        }
        // currentBuffer is still the block just left, and all of its lines have been read, so it
        // is refilled. This is skipped at end of stream because the stream is closed and null
        // then.
        if (!nextBuffer.EndOfStream)
        {
            LoadBuffer(currentBuffer.ID);
        }
        return nextBuffer;
    }   // SwitchToNextBuffer()

    private TextBlockBuffer NextBuffer()
    {
        // Toggles between the two buffers by ID.
        int nextIndex = currentBuffer.ID == 0 ? 1 : 0;

        if (buffers[nextIndex].ReadPending)
        {
            Console.WriteLine("NextBuffer() waiting for buffer {0} to be ready", nextIndex.ToString());
            buffers[nextIndex].ReaderTask.Wait();
        }
        return buffers[nextIndex];
    }   // NextBuffer

    private void SkipEolToIgnore()
    {
        // Skips at most one char, and only the partner of the last EOL. "\r\r" counts as two line
        // ends, giving an empty line between them.
        if (!currentBuffer.EndOfBlock && eolToIgnore != '\0' && currentBuffer.Peek() == eolToIgnore)
        {
            currentBuffer.Position++;
            // Cleared after one skip, so "\r\n\n" still ends an empty line at the second '\n'.
            eolToIgnore = '\0';
        }
    }   // SkipEolToIgnore()

    private void SetEolToIgnore(char eolChar)
    {
        // When an \r is found, the next EOL char to "ignore" will be \n (10) and
        //  when a \n  is found, the next EOL to "ignore" wil be a \r (13).
        eolToIgnore = (eolChar == '\r' ? '\n' : '\r');
    }   // SetEolToIgnore

    #endregion Public Methods/Functions

    #region Public Properties
    /// <summary>
    /// The reference to the underlying character array for the current buffer.
    /// </summary>
    public char[] Text
    {
        // The array that StartOfLine, EndOfLine and Position index into.
        get { return text; }
    }
    /// <summary>
    /// The length of the current line.
    /// </summary>
    public int Length { get; private set; }

    /// <summary>
    /// The number of characters remaining after the current position to the end of the current line.
    /// </summary>
    public int Remaining
    {
        // For example, Position 10 and EndOfLine 14 give 4, the chars at 11 through 14.
        get { return this.EndOfLine - this.Position; }
    }
    #endregion Public Properties

    #region Public Methods/Functions

    public void Reset()
    {
        this.Position = this.StartOfLine;
    }

    public char Peek()
    {
        // Returns '\0' outside StartOfLine..EndOfLine, which is what lets the Move loops stop at
        // the end of the line.
        return (
            this.Position >= this.StartOfLine && this.Position <= this.EndOfLine) ? text[Position] : kNullChar
        ;
    }

    /// <summary>
    /// A call with no arguments binds to the parameterless Peek above. This overload is reached
    /// only when an offset is passed.
    /// </summary>
    public char Peek(int ahead = 0)
    {
        int index = this.Position + ahead;
        return (
            index >= this.StartOfLine && index <= this.EndOfLine) ? text[index] : kNullChar
        ;
    }

    public char CharAt(int index)
    {
        return (
            index >= this.StartOfLine && index <= this.EndOfLine) ? text[index] : kNullChar
        ;
    }

    public string Substring(int start)
    {
        // Returns an empty string rather than throwing when start lies outside the current line.
        return (start >= this.StartOfLine && start <= this.EndOfLine) ? new string(text, start, this.EndOfLine - start + 1) : string.Empty;
    }   // Substring(start)

    public string Substring(int start, int length)
    {
        // A zero length at a valid start also yields an empty string.
        return (start >= this.StartOfLine && length >= 0 && start + length - 1 <= this.EndOfLine) ?
            new string(text, start, length)
            :
            string.Empty;
    }   // Substring(start, length)

    public void MoveAhead(int ahead = 1)
    {
        // Clamped to one past the last char, the same position MoveToEnd sets.
        Position = Math.Min(Position + ahead, EndOfLine + 1);
    }

    public bool MoveTo(char c)
    {
        // When c is not found, Position ends one past EndOfLine and the method returns false.
        while (Position <= EndOfLine && c != text[Position])
        {
            Position++;
        }
        return Position <= EndOfLine;
    }

    public bool MoveTo(char[] chars)
    {
        while (Position <= EndOfLine && !IsInArray(Peek(), chars))
        {
            Position++;
        }
        return Position <= EndOfLine;
    }

    public void MoveToEnd()
    {
        Position = EndOfLine + 1;
    }

    public void MovePast(char[] chars)
    {
        // Stops at the end of the line because Peek returns '\0' there.
        while (IsInArray(Peek(), chars))
        {
            Position++;
        }
    }

    private static bool IsInArray(char c, char[] chars)
    {
        for (int i = 0; i < chars.Length; i++)
        {
            if (c == chars[i])
            {
                return true;
            }
        }
        return false;
    }

    public void MoveToEndOfLine()
    {
        char c = Peek();
        // Lines exclude their EOL, so this normally runs to one past EndOfLine.
        while (c != '\r' && c != '\n' && Position <= EndOfLine)
        {
            Position++;
            c = Peek();
        }
    }

    public void MovePastWhitespace()
    {
        // Stops at the end of the line, since the '\0' that Peek returns there is not whitespace.
        while (Char.IsWhiteSpace(Peek()))
        {
            Position++;
        }
    }

    public void MoveToWhitespace()
    {
        while (Position <= EndOfLine && !Char.IsWhiteSpace(Peek()))
        {
            Position++;
        }
    }
    #endregion Public Methods/Functions

    #region IDisposable implementation
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            // since this Dispose method can be called by the Finalize method,
            // you cannot call Dispose on managed objects without first checking
            // to see if they are null.
            if (fileStream != null)
            {
                fileStream.Close();
            }
        }

        // Set on both paths, so later calls return at once.
        disposed = true;
    }

    ~TextBlockReader()
    {
        // Passes false so that finalization does not touch fileStream.
        Dispose(false);
    }
    #endregion IDisposable implementation

    #region Private Members
    bool disposed;
    #endregion Private Members

    #region Private Constants
    /// <summary>
    /// One million chars per block. Two blocks plus the StreamReader's buffer of the same size are
    /// allocated.
    /// </summary>
    private const int kDefaultBufferSize = (1024 * 1024);
    private const int kBufferCount = 2;
    private const char kNullChar = '\0';
    #endregion Private Constants

    #region Public Members
    public int StartOfLine { get; private set; }
    public int EndOfLine { get; private set; }

    public int Position { get; set; }

    public int BufferSize { get; private set; }

    public bool UseAsyncBuffers { get; set; }
    #endregion Public Members

    #region Private Data
    /// <summary>
    /// '\0' means no CR or LF partner is waiting to be skipped.
    /// </summary>
    private char eolToIgnore = '\0';
    private char[] text;
    private readonly TextBlockBuffer[] buffers;
    private TextBlockBuffer currentBuffer;
    #endregion Private Data

    private StreamReader fileStream;
}
