/*
 * Implements a conditional that compares the text another variable produces with a fixed string.
 * The parameters are split at ';' into an inner variable code, a comparand, a true text and a
 * false text, and the dispatcher resolves the inner handler at construction. Emit runs that
 * handler with InComparison set, then cuts its output back out of the builder. Depending on an
 * exact match with the comparand, it appends the true or the false text.
 */
using CalnoVia.Text;
using CalnoVia.Utility;
using System.Text;

namespace CalnoVia.VariableFormatter;

public sealed class IfHandler : IVariableHandler
{
    private readonly IVariableHandler _handler;
    private readonly string _comparand;
    private readonly string _trueValue;
    private readonly string _falseValue;

    public IfHandler( FormatterContext context, string parameters )
    {
        Handler = this;
        // Each SplitAt call takes one field, with '\\' passed as the escape character. For
        // example, "AGE;30;old;young" gives exprCode "AGE", comparand "30", true text "old" and
        // false text "young".
        var (exprCode, newParameters, _) = parameters.SplitAt(';', '\\');

        (_comparand, newParameters, _) = newParameters.SplitAt(';', '\\');
        (_trueValue, _falseValue, _) = newParameters.SplitAt(';', '\\');

        // An unknown inner code fails here at construction instead of at emit time.
        var handler =
            context.VariableDispatcher.GetItemHandler(context, exprCode)
            ?? throw new InitializationException( nameof( _handler ) );
        _handler = handler;
    }

    public IVariableHandler Handler { get; }
    public bool IncludePrefix { get; set; } = false;

    public bool Emit( FormatterContext context, string parameters )
    {
        var emitted = false;

        var sb = context.StringBuilder;
        var startPos = sb.Length;

        try
        {
            context.InComparison = true;
            emitted = _handler.Emit( context, parameters );
        }
        finally
        {
            // Reset inside finally, so the flag is cleared even if the inner Emit throws.
            context.InComparison = false;

            var exprResult = string.Empty;

            // The inner handler's output is captured and removed, so only the true or false text
            // stays in the result. If nothing remains after RemoveSignalCharacters, the captured
            // result is the empty string.
            if ( sb.Length > startPos )
            {
                sb.RemoveSignalCharacters( startPos, true, true );

                if ( sb.Length > startPos )
                {
                    exprResult = sb.ToString( startPos, sb.Length - startPos );
                    sb.Length = startPos;
                }
            }

            // The inner handler's return value is discarded; only an exact, case-sensitive match
            // with the comparand decides the branch.
            emitted = exprResult.Equals( _comparand );

            if ( emitted && !string.IsNullOrEmpty( _trueValue ) )
            {
                context.StringBuilder.Append( _trueValue );
            }

            // A non-empty false text counts as emitted. A match with an empty true text still
            // returns true, while a mismatch with an empty false text returns false.
            if ( !emitted && !string.IsNullOrEmpty( _falseValue ) )
            {
                context.StringBuilder.Append( _falseValue );
                emitted = true;
            }
        }

        return emitted;
    }
}
