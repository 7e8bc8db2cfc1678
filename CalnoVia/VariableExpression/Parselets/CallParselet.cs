/*
 * Parses the argument list after an opening parenthesis, then hands calls on a plain name to the
 * parser's adapter and wraps any other callee in a CallExpression.
 */
using System.Collections.Generic;
using CalnoVia.VariableExpression.Expressions;

namespace CalnoVia.VariableExpression.Parselets;

/// <summary>
/// Parselet for call expressions.
/// </summary>
/// <seealso cref="IInfixParselet" />
public class CallParselet : IInfixParselet
{
    /// <inheritdoc />
    public IExpression Parse(Parser parser, IExpression left, Token token)
    {
        List<IExpression> args = new List<IExpression>();

        // A closing parenthesis right away leaves the argument list empty and skips the loop.
        if (!parser.Match(TokenType.ParenRight))
        {
            do
            {
                switch (parser.NextTokenType)
                {
                    // A comma with nothing before it, as in f(,x), adds an empty-string argument.
                    case TokenType.Comma:
                        args.Add(new StringValue(string.Empty));
                        break;

                    // A trailing comma, as in f(x,), adds no argument for the last slot.
                    case TokenType.ParenRight:
                        break;

                    default:
                        args.Add(parser.ParseExpression(0));
                        break;
                }
            } while (parser.Match(TokenType.Comma));

            parser.Consume(TokenType.ParenRight);
        }

        // An identifier callee is resolved by name through the adapter.
        if (left is Identifier ident)
            return parser.Adapter.GetFunction(parser.Adapter, ident.Name, args);

        return new CallExpression(left, args);
    }

    /// <inheritdoc />
    public int GetBindingPower() => BindingPower.Call;
}
