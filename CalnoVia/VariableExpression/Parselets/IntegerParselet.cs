using CalnoVia.VariableExpression.Expressions;

namespace CalnoVia.VariableExpression.Parselets;

/// <summary>
/// Parselet for unsigned integer literals.
/// </summary>
/// <seealso cref="IPrefixParselet" />
public class IntegerParselet : IPrefixParselet
{
    /// <inheritdoc />
    public IExpression Parse(Parser parser, Token token) => new IntegerValue(token.Text);
}
