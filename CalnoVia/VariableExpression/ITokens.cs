/*
 * Defines the token kinds of the expression lexer, covering punctuation, comparison and logical
 * operators, identifiers, integer and string literals, and EOF, together with the token stream
 * interface.
 */
namespace CalnoVia.VariableExpression
{
    public enum TokenType
    {
        Asterisk,
        Caret,
        Colon,
        Comma,
        Equal,
        Exclamation,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        Minus,
        NotEqual,
        ParenLeft,
        ParenRight,
        Period,
        Plus,
        Question,
        Slash,
        Tilde,
        LogicalAnd,
        LogicalNot,
        LogicalOr,
        Identifier,
        Integer,
        String,
        EOF
    }
    public interface ITokens
    {
        /// <summary>
        /// NextTokenType lets a caller see the kind of the upcoming token before calling
        /// GetNextToken.
        /// </summary>
        Token GetNextToken();
        TokenType NextTokenType { get; }
        void Rewind();
    }
}
