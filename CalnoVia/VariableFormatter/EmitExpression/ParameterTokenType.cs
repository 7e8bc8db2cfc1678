/*
 * Defines the token kinds read from emit-expression parameter lists, with None meaning unset.
 */
using System;

using CalnoVia.Utility;

namespace CalnoVia.VariableFormatter.EmitExpression
{
    public enum ParameterTokenType { None, String, VariableReference, Identifier, Integer, Comma, ParenLeft, ParenRight }
}
