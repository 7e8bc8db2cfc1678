using CalnoVia.VariableExpression.Expressions;

namespace CalnoVia.VariableExpression.Parselets;

/// <summary>
/// Parselet for identifier and function expressions.
/// </summary>
/// <seealso cref="IPrefixParselet" />
public class NameParselet : IPrefixParselet
{
    /// <inheritdoc />
    public IExpression Parse(Parser parser, Token token) => new Identifier(parser.Adapter, token.Text);
}
