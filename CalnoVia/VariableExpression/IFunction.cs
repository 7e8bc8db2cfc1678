/*
 * Declares a callable function that reports its result type through ExpressionType and has four
 * entries, CallOuter, CallBoolean, CallInteger and CallString, each taking the formatter context
 * and the list of parameter expressions.
 */
using System.Collections.Generic;
using CalnoVia.VariableFormatter;

namespace CalnoVia.VariableExpression
{
    public interface IFunction
    {
        bool CallOuter(FormatterContext context, List<IExpression> parameters);
        bool CallBoolean(FormatterContext context, List<IExpression> parameters);
        int CallInteger(FormatterContext context, List<IExpression> parameters);
        string CallString(FormatterContext context, List<IExpression> parameters);
        ExpressionType ExpressionType { get; }
    }
}
