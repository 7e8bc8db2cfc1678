/*
 * Keeps a string and a cursor and scans forward over it; TextCodes uses it this way to walk
 * bracketed codes. Peek, Peek(ahead) and CharAt return NullChar past the end instead of throwing,
 * so loops can test a character without a separate bounds check. When a search fails or a step
 * overshoots, the MoveTo and MoveAhead methods put the cursor at Text.Length, so EndOfText is the
 * stop test. The GetToken methods combine a MoveTo with Substring.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace CalnoVia.Text;

public sealed class TextParser : ITextParser
{
    #region Constants

    /// <summary>
    /// Sentinel the peek methods return at or past the end. Text that itself contains '\0' cannot
    /// be told from the end this way, so EndOfText is the reliable test.
    /// </summary>
    public const char NullChar = '\0';

    #endregion

    #region Fields

    /// <summary>
    /// Cursor index into Text; only Reset and the move methods change it.
    /// </summary>
    private int _position;

    #endregion

    #region Constructor

    public TextParser()
    {
        Reset(null);
    }

    public TextParser(string text)
    {
        Reset(text);
    }

    #endregion

    #region Properties

    public string Text { get; private set; } = null!;

    public int Position => _position;

    public int Length => Text.Length;

    public int Remaining => Text.Length - _position;

    public bool EndOfText
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => _position >= Text.Length;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Reads any index, not just the cursor, and gives NullChar at or past the end.
    /// </summary>
    public char CharAt(int index)
    {
        return (index < Text.Length) ? Text[index] : NullChar;
    }

    /// <summary>
    /// Returns the characters from the cursor up to, not including, the next delimiter, or the rest
    /// of the text when there is none. The cursor stays on the delimiter, so callers MoveAhead to
    /// step over it. Example: in "key=val" from 0, GetToken('=') returns "key" and leaves Position
    /// at 3.
    /// </summary>
    public string GetToken(char delimiter)
    {
        int start = _position;
        MoveTo(delimiter);

        return (_position > start) ? Substring(start, _position - start) : string.Empty;
    }

    public string GetToken(char[] chars)
    {
        int start = _position;
        MoveTo(chars);

        return (_position > start) ? Substring(start, _position - start) : string.Empty;
    }

    /// <summary>
    /// Like GetToken, but backs the cursor over trailing spaces, so it ends before them, not on the
    /// delimiter. Example: "ab  ,c" from 0 returns "ab" with Position 2; only ' ' is trimmed, not
    /// tabs.
    /// </summary>
    public string GetTokenTrim(char delimiter)
    {
        int start = _position;
        MoveTo(delimiter);
        while ((_position > start) && (Text[_position - 1] == ' '))
            _position--;

        return (_position > start) ? Substring(start, _position - start) : string.Empty;
    }

    private static bool IsInArray(char c, char[] chars)
    {
        // Arrays of up to four characters are compared without a loop; longer ones fall back to a
        // linear scan with the same result.
        if (chars.Length < 5)
        {
            if ((chars.Length > 0) && (c == chars[0])) return true;
            if ((chars.Length > 1) && (c == chars[1])) return true;
            if ((chars.Length > 2) && (c == chars[2])) return true;
            if ((chars.Length > 3) && (c == chars[3])) return true;
            return false;
        }

        for (int i = 0; i < chars.Length; i++)
        {
            if (c == chars[i]) return true;
        }

        return false;
    }

    public void MoveAhead()
    {
        if (_position < Text.Length)
            _position++;
    }

    public void MoveAhead(int ahead)
    {
        _position = Math.Min(_position + ahead, Text.Length);
    }

    public void MovePast(char[] chars)
    {
        while (IsInArray(Peek(), chars))
            MoveAhead();
    }

    /// <summary>
    /// Stops at the first character that is not '0' to '9'; char.IsAsciiDigit rejects other Unicode
    /// digits.
    /// </summary>
    public void MovePastDigit()
    {
        int i = _position;
        int iEnd = Text.Length;
        while ((i < iEnd) && char.IsAsciiDigit(Text[i]))
            i++;

        _position = i;
    }

    /// <summary>
    /// Move parser position past whitespace characters in string.
    /// </summary>
    public bool MovePastWhitespace()
    {
        // char.IsWhiteSpace('\0') is false, so NullChar at the end stops the loop.
        while (char.IsWhiteSpace(Peek()))
        {
            MoveAhead();
        }
        // Tells the caller whether any text is left after the whitespace.
        return !EndOfText;
    }

    public void MoveTo(char c)
    {
        _position = Text.IndexOf(c, _position);
        if (_position < 0)
            _position = Text.Length;
    }

    public void MoveTo(int index)
    {
        // A negative index moves to the end, not to the start.
        _position = (index >= 0) ? Math.Min(index, Text.Length) : Text.Length;
    }

    /// <summary>
    /// Searches only the span from the cursor onward, so the found offset i is relative and is
    /// added back to _position.
    /// </summary>
    public void MoveTo(ReadOnlySpan<char> chars)
    {
        int i = Text.AsSpan(_position).IndexOfAny(chars);
        _position = (i >= 0) ? _position + i : Text.Length;
    }

    /// <summary>
    /// Uses Ordinal by default and OrdinalIgnoreCase with ignoreCase, so no culture rules apply
    /// either way. The cursor lands on the first character of the match, not after it.
    /// </summary>
    public void MoveTo(string s, bool ignoreCase = false)
    {
        _position = Text.IndexOf(s, _position, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        if (_position < 0)
            _position = Text.Length;
    }

    public void MoveToDigit()
    {
        int i = _position;
        int iEnd = Text.Length;
        while ((i < iEnd) && !char.IsAsciiDigit(Text[i]))
            i++;

        _position = i;
    }

    public void MoveToEnd()
    {
        _position = Text.Length;
    }

    /// <summary>
    /// Stops on '\r' or '\n' without consuming it, so with "\r\n" line ends the cursor is left on
    /// the '\r'.
    /// </summary>
    public void MoveToEndOfLine()
    {
        char c = Peek();
        while ((c != '\r') && (c != '\n') && !EndOfText)
        {
            MoveAhead();
            c = Peek();
        }
    }

    /// <summary>
    /// Move parser position to next whitespace characters in string.
    /// </summary>
    public void MoveToWhitespace()
    {
        int i = _position;
        for (int iEnd = Text.Length; i < iEnd; i++)
        {
            char c = Text[i];
            // Counts space and the control range from tab to carriage return ('\t', '\n', '\v',
            // '\f', '\r') as whitespace, a narrower set than the char.IsWhiteSpace test
            // MovePastWhitespace uses.
            if ((c == ' ') || ((c >= '\t') && (c <= '\r')))
                break;
        }

        _position = i;
    }

    public char Peek()
    {
        return (_position < Text.Length) ? Text[_position] : NullChar;
    }

    public char Peek(int ahead)
    {
        int next = _position + ahead;
        return (next < Text.Length) ? Text[next] : NullChar;
    }

    public void Reset()
    {
        _position = 0;
    }

    [MemberNotNull(nameof(Text))]
    public void Reset(string? text)
    {
        // Null is stored as an empty string, so Text is never null and the parameterless
        // constructor gives a parser already at EndOfText. MemberNotNull lets the constructors
        // rely on this.
        Text = text ?? string.Empty;
        _position = 0;
    }

    public string Substring(int start)
    {
        return (start < Text.Length) ? Text.Substring(start) : string.Empty;
    }

    public string Substring(int start, int length)
    {
        // Length is clamped to what remains after start, so a request past the end returns a
        // shorter string instead of throwing.
        length = Math.Min(length, Text.Length - start);

        return (start < Text.Length) ? Text.Substring(start, length) : string.Empty;
    }

    #endregion
}
