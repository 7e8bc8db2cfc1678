namespace CalnoVia.VariableExpression.Parselets;

/// <summary>
/// Parselet that supports a grouping expression.
/// </summary>
public class GroupParselet : IPrefixParselet
{
    /// <inheritdoc />
    public IExpression Parse(Parser parser, Token token)
    {
        // Power 0 resets precedence inside the parentheses, so (a + b) * c groups as written.
        IExpression expression = parser.ParseExpression(0);
        parser.Consume(TokenType.ParenRight);
        return expression;
    }
}
