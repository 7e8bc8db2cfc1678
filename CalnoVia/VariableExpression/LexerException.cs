using System;
using System.Diagnostics.CodeAnalysis;
using CalnoVia.Text;
using CalnoVia.VariableFormatter;

namespace CalnoVia.VariableExpression;

/// <summary>
/// An exception reported during the lexing (tokenizing) of an expression.
/// </summary>
/// <seealso cref="Exception" />
public class LexerException : Exception
{
    /// <summary>Initializes a new instance of the <see cref="LexerException"/> class.</summary>
    /// <param name="message">The message that describes the error.</param>
    public LexerException(string message)
        : base(message)
    {
    }
}
