/*
 * Declares an expression that can give its value as a boolean.
 */
namespace CalnoVia.VariableExpression.Expressions

{
    public interface IBooleanExpression
    {
        bool ValueAsBoolean { get; }

    }
}
