/*
 * Declares the bridge that resolves function calls by name and parameter expressions, and resolves
 * identifier values to strings.
 */
using System.Collections.Generic;

using CalnoVia.VariableExpression.Expressions;

namespace CalnoVia.VariableExpression
{
    public interface IAdapter
    {
        IExpression GetFunction(IAdapter adapter, string name, List<IExpression> parameters);
        string GetValue(Identifier identifier);
    }
}
