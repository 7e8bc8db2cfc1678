/*
 * Turns an infix assignment into an AssignExpression that stores the right-hand value under the
 * left identifier's name.
 */
using System.Diagnostics.CodeAnalysis;
using CalnoVia.VariableExpression.Expressions;
using CalnoVia.VariableFormatter;

namespace CalnoVia.VariableExpression.Parselets;

/// <summary>
/// Parselet for assignment.
/// </summary>
public class AssignParselet : IInfixParselet
{
    /// <inheritdoc />
    public IExpression Parse(Parser parser, IExpression left, Token token)
    {
        // Parsing at one below Assignment makes a = b = c parse as a = (b = c).
        IExpression right = parser.ParseExpression(BindingPower.Assignment - 1);

        if (left is not Identifier) throw new ParserException("The left-hand side of an assignment must be an identifier.");

        return new AssignExpression(((Identifier)left).Name, right);
    }

    /// <inheritdoc />
    public int GetBindingPower() => BindingPower.Assignment;
}
