using CalnoVia.VariableExpression.Expressions;

namespace CalnoVia.VariableExpression.Parselets;

/// <summary>
/// Parselet for a logical binary operation.
/// </summary>
/// <seealso cref="IInfixParselet" />
public class LogicalParselet : IInfixParselet
{
    private readonly int _bindingPower;

    /// <summary>
    /// Initializes a new instance of the <see cref="LogicalParselet" /> class.
    /// </summary>
    /// <param name="bindingPower">Binding power (precedence) to use for this parselet.</param>
    public LogicalParselet(int bindingPower)
    {
        _bindingPower = bindingPower;
    }

    /// <inheritdoc />
    public IExpression Parse(Parser parser, IExpression left, Token token)
    {
        // The full binding power is passed, not one less, so equal-power logical operators group
        // to the left: a and b and c becomes (a and b) and c.
        IExpression right = parser.ParseExpression(_bindingPower);

        return new LogicalExpression(left, token.Type, right);
    }

    /// <inheritdoc />
    public int GetBindingPower() => _bindingPower;
}
