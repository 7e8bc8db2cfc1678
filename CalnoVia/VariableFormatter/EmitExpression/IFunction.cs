/*
 * Declares a function called during formatting with four entries, one per result kind; each takes
 * the formatter context and IParameter arguments, which produce their values through GetValue.
 */
using System.Collections.Generic;

namespace CalnoVia.VariableFormatter.EmitExpression
{
    public interface IFunction
    {
        bool CallOuter(FormatterContext context, List<IParameter> parameters);
        bool CallBoolean(FormatterContext context, List<IParameter> parameters);
        int CallInteger(FormatterContext context, List<IParameter> parameters);
        string CallString(FormatterContext context, List<IParameter> parameters);
    }
}
