using CalnoVia.VariableExpression.Expressions;

namespace CalnoVia.VariableExpression.Parselets;

/// <summary>
/// Parselet for conditional expressions (<code>condition ? ifTrue : ifFalse</code>).
/// </summary>
public class ConditionalParselet : IInfixParselet
{
    /// <inheritdoc />
    public IExpression Parse(Parser parser, IExpression left, Token token)
    {
        // The branch before the colon is parsed with power 0, so it may hold any expression,
        // including another conditional.
        IExpression then = parser.ParseExpression(0);
        parser.Consume(TokenType.Colon);

        // We only use one operator for the conditional (? :) operator and it's right-associative, so pass one less than its precedence to parse the rest
        IExpression otherwise = parser.ParseExpression(BindingPower.Conditional - 1);

        return new ConditionalExpression(left, then, otherwise);
    }

    /// <inheritdoc />
    public int GetBindingPower() => BindingPower.Conditional;
}
