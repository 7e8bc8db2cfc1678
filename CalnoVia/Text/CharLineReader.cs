namespace CalnoVia.Text;

/// <summary>
/// Reads a text file line by line into a shared char buffer; each line is given as Start and
/// Length within Text. Lines end at CR, LF, CRLF or LFCR, and a leading byte order mark is dropped.
/// </summary>
public sealed class CharLineReader : ILineReader, IDisposable
{
    #region Constants

    private const char ByteOrderMarkChar = '\uFEFF';

    #endregion

    #region Fields

    private Stream? _stream;
    private Decoder _decoder = null!;
    private byte[] _bytes = Array.Empty<byte>();
    private char[] _text = Array.Empty<char>();
    private int _maxChars;
    private int _count;
    private int _next;
    private bool _streamDone;
    private bool _firstLine;

    #endregion

    #region Properties

    public char[] Text => _text;

    public int Start { get; private set; }

    public int Length { get; private set; }

    public int End => Start + Length;

    public bool EndOfStream => (_stream == null) || (_streamDone && (_next >= _count));

    /// <summary>
    /// Bytes read from the file so far.
    /// </summary>
    public long FilePosition => _stream?.Position ?? 0;

    public long FileSize { get; private set; }

    #endregion

    #region Methods

    public void Open(string filePath, Encoding encoding, int bufferSize = 1 << 20)
    {
        Close();
        _stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 4096, FileOptions.SequentialScan);
        FileSize = _stream.Length;
        _decoder = encoding.GetDecoder();
        _bytes = new byte[Math.Max(bufferSize, 16)];
        _maxChars = encoding.GetMaxCharCount(_bytes.Length);
        _text = new char[_maxChars + 1];
        _count = 0;
        _next = 0;
        _streamDone = false;
        _firstLine = true;
        Start = 0;
        Length = 0;
    }

    public bool ReadLine()
    {
        if (_stream == null)
            return false;

        while (true)
        {
            int found = _text.AsSpan(_next, _count - _next).IndexOfAny('\r', '\n');
            if (found >= 0)
            {
                found += _next;
                // A terminator at the end of the buffer may be the first half of a pair, so more
                // text is read before deciding.
                if ((found + 1 >= _count) && !_streamDone)
                {
                    Fill();
                    continue;
                }

                int terminator = 1;
                if (found + 1 < _count)
                {
                    char c = _text[found];
                    char d = _text[found + 1];
                    if (((c == '\r') && (d == '\n')) || ((c == '\n') && (d == '\r')))
                        terminator = 2;
                }

                SetLine(_next, found - _next);
                _next = found + terminator;
                return true;
            }

            if (_streamDone)
            {
                if (_next >= _count)
                {
                    Start = _count;
                    Length = 0;
                    return false;
                }

                // The last line has no terminator.
                SetLine(_next, _count - _next);
                _next = _count;
                return true;
            }

            Fill();
        }
    }

    private void SetLine(int start, int length)
    {
        if (_firstLine)
        {
            _firstLine = false;
            if ((length > 0) && (_text[start] == ByteOrderMarkChar))
            {
                start++;
                length--;
            }
        }

        Start = start;
        Length = length;
    }

    /// <summary>
    /// Moves the unread text to the front of the buffer and decodes the next block of the file
    /// after it; the buffer grows when a single line is longer than it.
    /// </summary>
    private void Fill()
    {
        int remaining = _count - _next;
        if ((remaining > 0) && (_next > 0))
            Array.Copy(_text, _next, _text, 0, remaining);
        _count = remaining;
        _next = 0;

        int needed = _count + _maxChars + 1;
        if (needed > _text.Length)
            Array.Resize(ref _text, Math.Max(needed, _text.Length * 2));

        int read = _stream!.Read(_bytes, 0, _bytes.Length);
        _streamDone = (read == 0);
        _count += _decoder.GetChars(_bytes, 0, read, _text, _count, _streamDone);
    }

    public void Close()
    {
        _stream?.Dispose();
        _stream = null;
    }

    public void Dispose()
    {
        Close();
    }

    #endregion
}
