using System.Diagnostics;

namespace CalnoVia.Text;

/// <summary>
/// EndOfSentenceToken
/// </summary>
[DebuggerDisplay("{TokenType} ({Text})")]
public sealed class EndOfSentenceToken(EndOfSentenceTokenType tokenType, string text)
{
    /// <summary>
    /// Length
    /// </summary>
    public int Length { get; private set; } = text.Length;

    /// <summary>
    /// Text
    /// </summary>
    public string Text { get; private set; } = text;

    /// <summary>
    /// TokenType
    /// </summary>
    public EndOfSentenceTokenType TokenType { get; set; } = tokenType;

    /// <summary>
    /// Is Ending Token
    /// </summary>
    public bool EndingToken { get; set; }

    /// <summary>
    /// EndOfSentenceToken
    /// </summary>
    public EndOfSentenceToken(EndOfSentenceTokenType tokenType, int length) : this(tokenType, string.Empty) => Length = length;
}
