/*
 * Declares a rule that parses an expression starting from its first token.
 */
namespace CalnoVia.VariableExpression.Parselets
{
    public interface IPrefixParselet
    {
        IExpression Parse(Parser parser, Token token);
    }
}
