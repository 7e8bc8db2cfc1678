/*
 * Declares building an emit-expression parameter from a function name and its argument parameters.
 */
using System.Collections.Generic;

namespace CalnoVia.VariableFormatter.EmitExpression
{
    public interface IEmitExpressionFactory
    {
        IParameter GetEmitExpression(string functionName, List<IParameter> parms);
    }

}
