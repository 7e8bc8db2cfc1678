/*
 * Writes one named part from a group of parts, fetched through the context's variable dispatcher,
 * into the context's string builder. The constructor reads the code as "group.part", using
 * kDefaultGroup when there is no dot, and then works through the remaining parameters for flag
 * codes and colon-ended prefix or suffix text. Emit gets the value from GetValue, may trim it for
 * SURNAME, wraps it in prefix and suffix, and falls back to the formatted unknown value when it is
 * empty.
 */
using CalnoVia.Text;

namespace CalnoVia.VariableFormatter;

public sealed class NamedPartsHandler : IVariableHandler
{
    public const string kDefaultGroup = "default";

    private readonly string _groupName;
    private readonly string _partName;

    private readonly string _prefix;
    private readonly string _suffix;

    private readonly string _unknownValue;

    private readonly bool _omitUsedPart;

    private readonly bool _surnameOnly;

    private readonly ITextHandler? _textHandler;

    public NamedPartsHandler( FormatterContext context, string parameters, string unknownValue, ITextHandler? textHandler )
    {
        Handler = this;

        _prefix = string.Empty;
        _suffix = string.Empty;

        _textHandler = textHandler;

        var cp = new CodeAndParameters( parameters );
        // For example, "Name.First" gives group "Name" and part "First". "First" has no dot, so
        // index is -1 and the group becomes kDefaultGroup.
        var (first, second, index) = cp.Code.SplitAt( '.' );
        if ( index == -1 )
        {
            _groupName = kDefaultGroup;
            _partName = first;
        }
        else
        {
            _groupName = first;
            _partName = second;
        }

        if ( !string.IsNullOrEmpty( unknownValue ) )
        {
            // unknownValue is a format string whose {0} receives the lowercased part name, so
            // "<{0}>" with part "First" gives "<first>".
            _unknownValue = string.Format( unknownValue, _partName.ToLower() );
        }
        else
        {
            _unknownValue = string.Empty;
        }

        parameters = cp.Parameters;

        // Each pass resets cp to the remaining text and handles one code. PREFIX and SUFFIX take
        // the text up to the next ':' and carry on after it. Other codes carry on with
        // cp.Parameters, and unrecognised codes are skipped.
        while ( parameters.Length > 0 )
        {
            cp.Reset( parameters );
            var split = cp.Parameters.SplitOnceAt( ":" );
            switch ( cp.Code )
            {
                case "OUP":
                    _omitUsedPart = true;
                    parameters = cp.Parameters;
                    break;

                case "PREFIX":
                    _prefix = split.Before;
                    parameters = split.After;
                    break;

                case "SUFFIX":
                    _suffix = split.Before;
                    parameters = split.After;
                    break;

                case "SURNAME":
                    _surnameOnly = true;
                    parameters = cp.Parameters;
                    break;

                default:
                    parameters = cp.Parameters;
                    break;
            }
        }
    }

    public IVariableHandler Handler { get; }
    public bool IncludePrefix { get; set; } = false;

    public bool Emit( FormatterContext context, string parameters )
    {
        var sb = context.StringBuilder;

        var value = GetValue( context, parameters );

        // SURNAME keeps only the first piece that SplitAt returns when splitting on ',' with '\\'.
        if ( !string.IsNullOrEmpty(value) && _surnameOnly )
        {
            value = 
                value.SplitAt( ',', '\\' ).Item1;
        }

        if ( !string.IsNullOrEmpty( value ) )
        {
            sb.Append( _prefix );
            // The text handler is only applied when the value contains '['.
            if ( (_textHandler != null) && value.IndexOf( '[' ) != -1 )
            {
                value = _textHandler.Format( context.VariableDispatcher, value );

            }
            sb.Append( value );
            sb.Append( _suffix );
            return true;
        }

        // If there is an unknown part value, then say that this variable was handled 
        // when not within a comparison in a sub-context.

        if ( context.Depth < 2 && !context.InComparison && !string.IsNullOrEmpty( _unknownValue ) )
        {
            sb.Append( _unknownValue );
            return true;
        }

        // Returning false means nothing was appended. Prefix and suffix are only written around a
        // non-empty value.
        return false;
    }

    public string GetValue( FormatterContext context, string parameters )
    {
        // If the group is not found, the value is an empty string.
        var namedParts = context.VariableDispatcher.GetParts( _groupName );
        if ( namedParts != null )
        {
            if ( !_omitUsedPart )
            {
                return namedParts[_partName];
            }

            // With OUP set, a part the app context reports as used yields an empty value, so Emit
            // falls back to the unknown value or returns false.
            if ( context.AppContext is IUsedParts usedParts && usedParts.PartUsed( _partName ) )
            {
                return string.Empty;
            }

            return namedParts[_partName];
        }

        return string.Empty;
    }
}
