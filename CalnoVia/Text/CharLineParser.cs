using System.Runtime.CompilerServices;

namespace CalnoVia.Text;

/// <summary>
/// Forward-only cursor over the current line of an ILineReader, read in place in the reader's
/// buffer; positions are relative to the start of the line and out-of-range reads return NullChar.
/// </summary>
public sealed class CharLineParser : ITextParser
{
    #region Constants

    public const char NullChar = '\0';

    #endregion

    #region Fields

    private char[] _text = Array.Empty<char>();
    private int _start;
    private int _length;
    private int _position;

    #endregion

    #region Properties

    public int Position => _position;

    public int Length => _length;

    public int Remaining => _length - _position;

    public bool EndOfText
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => _position >= _length;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Takes the reader's current line, without copying it.
    /// </summary>
    public void LineText(ILineReader reader)
    {
        _text = reader.Text;
        _start = reader.Start;
        _length = reader.Length;
        _position = 0;
    }

    public char CharAt(int index)
    {
        return (index < _length) ? _text[_start + index] : NullChar;
    }

    /// <summary>
    /// Skips spaces, then returns the text up to the next space or the end of the line; the
    /// position is left on the delimiter.
    /// </summary>
    public ReadOnlySpan<char> GetTokenOfSpan()
    {
        while ((_position < _length) && (_text[_start + _position] == ' '))
            _position++;

        int start = _position;
        while ((_position < _length) && (_text[_start + _position] != ' '))
            _position++;

        return new ReadOnlySpan<char>(_text, _start + start, _position - start);
    }

    /// <summary>
    /// Reads the next token as a decimal integer; a missing or non-numeric token throws
    /// FormatException.
    /// </summary>
    public int GetTokenOfInteger()
    {
        ReadOnlySpan<char> token = GetTokenOfSpan();
        if (!int.TryParse(token.ToString(), System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out int value))
            throw new FormatException($"'{token.ToString()}' is not an integer");

        return value;
    }

    public void MoveAhead()
    {
        if (_position < _length)
            _position++;
    }

    public void MoveAhead(int ahead)
    {
        _position = Math.Min(_position + ahead, _length);
    }

    public void MoveTo(int index)
    {
        // As in TextParser, a negative index moves to the end.
        _position = (index >= 0) ? Math.Min(index, _length) : _length;
    }

    public char Peek()
    {
        return (_position < _length) ? _text[_start + _position] : NullChar;
    }

    public char Peek(int ahead)
    {
        int next = _position + ahead;
        return (next < _length) ? _text[_start + next] : NullChar;
    }

    public string Substring(int start)
    {
        return (start < _length) ? new string(_text, _start + start, _length - start) : string.Empty;
    }

    public string Substring(int start, int length)
    {
        length = Math.Min(length, _length - start);

        return (start < _length) ? new string(_text, _start + start, length) : string.Empty;
    }

    #endregion
}
