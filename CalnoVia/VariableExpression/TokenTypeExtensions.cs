namespace CalnoVia.VariableExpression;

/// <summary>
/// Methods extending <see cref="TokenType"/>.
/// </summary>
public static class TokenTypeExtensions
{
    /// <summary>
    /// Gets the textual representation of a token type if a symbol token, otherwise <c>"\0"</c>.
    /// </summary>
    /// <param name="type">The token type.</param>
    /// <returns>Symbol token textual value or <code>"\0"</code>.</returns>
    public static string Symbol(this TokenType type)
    {
        // Two-character operators map to their full text (>=, <=, !=). Tokens that are not
        // symbols, such as names and literals, give "\0".
        return type switch
        {
            TokenType.Asterisk => "*",
            TokenType.Caret => "^",
            TokenType.Colon => ":",
            TokenType.Comma => ",",
            TokenType.Equal => "=",
            TokenType.Exclamation => "!",
            TokenType.GreaterThan => ">",
            TokenType.GreaterThanOrEqualTo => ">=",
            TokenType.LessThan => "<",
            TokenType.LessThanOrEqualTo => "<=",
            TokenType.Minus => "-",
            TokenType.NotEqual => "!=",
            TokenType.ParenLeft => "(",
            TokenType.ParenRight => ")",
            TokenType.Period => ".",
            TokenType.Plus => "+",
            TokenType.Question => "?",
            TokenType.Slash => "/",
            TokenType.Tilde => "~",
            _ => "\0"
        };
    }
}
