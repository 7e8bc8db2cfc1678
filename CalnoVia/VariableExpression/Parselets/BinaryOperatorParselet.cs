using CalnoVia.VariableExpression.Expressions;

namespace CalnoVia.VariableExpression.Parselets;

/// <summary>
/// Parselet for a simple binary operation.
/// </summary>
/// <seealso cref="IInfixParselet" />
public class BinaryOperatorParselet : IInfixParselet
{
    private readonly int _bindingPower;
    private readonly bool _isRight;

    /// <summary>
    /// Initializes a new instance of the <see cref="BinaryOperatorParselet" /> class.
    /// </summary>
    /// <param name="bindingPower">Binding power (precedence) to use for this parselet.</param>
    /// <param name="isRight">If set to <c>true</c> then right associativity is assumed.</param>
    public BinaryOperatorParselet(int bindingPower, bool isRight)
    {
        _bindingPower = bindingPower;
        _isRight = isRight;
    }

    /// <inheritdoc />
    public IExpression Parse(Parser parser, IExpression left, Token token)
    {
        // Subtracting one for right associativity lets an equal-power operator bind on the right.
        // For example, with isRight, a ^ b ^ c groups as a ^ (b ^ c).
        IExpression right = parser.ParseExpression(_bindingPower - (_isRight ? 1 : 0));

        return new OperatorExpression(left, token.Type, right);
    }

    /// <inheritdoc />
    public int GetBindingPower() => _bindingPower;
}
