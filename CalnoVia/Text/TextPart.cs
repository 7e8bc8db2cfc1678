/*
 * Declares shared enums and the interfaces the text classes build on. ICustomStringTransform is
 * the single-method contract each Transform class here implements, and ITextParser is the cursor
 * contract TextParser fulfils.
 */
using CalnoVia.Utility;

namespace CalnoVia.Text;

public enum DatePartSequence
{
    YearMonthDay,
    MonthDayYear,
    DayMonthYear
}

public enum EndOfSentenceTokenType
{
    ClausePunctuation,
    Skip,
    WhiteSpace,
    Paren,
    Quote,
    EndPunctuation,
    FirstText,
    Text
}

/// <summary>
/// StringTransforms wraps Transform as a delegate, while StringTransformStack calls it directly on
/// each stacked object.
/// </summary>
public interface ICustomStringTransform
{
    string Transform(string s);
}

public interface ILineReader
{
    int End { get; }

    bool EndOfStream { get; }

    int Length { get; }

    void Open(string filePath, System.Text.Encoding encoding, int bufferSize = 1 << 20);

    bool ReadLine();

    int Start { get; }

    char[] Text { get; }
}

public interface ITextParser
{
    bool EndOfText { get; }
    int Length { get; }
    int Position { get; }
    int Remaining { get; }

    char CharAt(int index);
    void MoveAhead();
    void MoveAhead(int ahead);
    void MoveTo(int index);
    char Peek();
    char Peek(int ahead);
    string Substring(int start);
    string Substring(int start, int length);
}

public interface ITextSource
{
    string Text { get; }
    int SelectionStart { get; set; }
    int SelectionLength { get; set; }
}
