/*
 * A minimal dispatcher that resolves every variable code as a named part from one stored set of
 * parts. GetParts ignores the group name and throws until SetParts has run. As a handler it emits
 * nothing, switches and handler registration throw NotSupportedException, and TextHandler is never
 * assigned.
 */
using CalnoVia.Utility;

namespace CalnoVia.VariableFormatter;

public sealed class PartsOnlyDispatcher : IVariableDispatcher, IVariableHandler
{
    private INamedParts? _parts;

    public IVariableHandler Handler => this;
    public bool IncludePrefix { get; set; }

    public bool Emit( FormatterContext context, string parameters )
    {
        return false;
    }

    public IVariableHandler? GetItemHandler( FormatterContext context, string parameters )
    {
        // With no unknown text and no text handler, a missing part writes nothing and returns
        // false. A group written in the code is parsed but ignored by GetParts.
        return new NamedPartsHandler( context, parameters, string.Empty, null ).Handler;
    }

    public INamedParts? GetParts( string group )
    {
        if (_parts == null)
        {
            throw new InitializationException( nameof( _parts ) );
        }

        return _parts;
    }
    public void SetParts( string group, INamedParts parts )
    {
        _parts = parts;
    }

    public ISwitchHandler? GetSwitchHandler( FormatterContext context, EmitSwitchStart emitter )
    {
        throw new NotSupportedException();
    }

    public void RegisterHandler( string code, Type handlerType )
    {
        throw new NotSupportedException();
    }

    public object? AppContext { get; private set; }
    public void SetAppContext( object? obj )
    {
        AppContext = obj;
    }

    public ITextHandler? TextHandler { get; }
}
