/*
 * Declares a rule that extends an already parsed left expression, and reports its binding power.
 */
namespace CalnoVia.VariableExpression.Parselets
{
    public interface IInfixParselet
    {
        IExpression Parse(Parser parser, IExpression left, Token token);

        int GetBindingPower();
    }
}
