using System.Diagnostics;

namespace CalnoVia.VariableExpression;

/// <summary>
/// Represents a lexical token.
/// </summary>
[DebuggerDisplay("{Type}, {Text}")]
public sealed class Token
{
    /// <summary>
    /// Fields are readonly, so a token never changes after construction.
    /// </summary>
    private readonly TokenType _tokenType;
    private readonly string _text;

    /// <summary>
    /// Initializes a new instance of the <see cref="Token" /> class.
    /// </summary>
    /// <param name="type">The kind/classification of token created.</param>
    /// <param name="text">The text portion of the expression being lexed that comprised the token.</param>
    public Token(TokenType type, string text)
    {
        _tokenType = type;
        _text = text;
    }

    /// <summary>
    /// Gets the kind/classification of token this represents.
    /// </summary>
    public TokenType Type
    {
        // DebuggerStepThrough keeps the debugger from stepping into these trivial getters.
        [DebuggerStepThrough]
        get => _tokenType;
    }

    /// <summary>
    /// Gets the text portion of the expression being lexed that comprised the token.
    /// </summary>
    public string Text
    {
        [DebuggerStepThrough]
        get => _text;
    }

    /// <summary>
    /// Returns <see cref = "Text" />.
    /// </summary>
    public override string ToString() => Text;
}
