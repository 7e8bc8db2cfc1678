/*
 * Declares an expression that can give its value as an integer.
 */
namespace CalnoVia.VariableExpression.Expressions
{
    public interface IIntegerExpression
    {
        int ValueAsInteger { get; }

    }
}
