/*
 * Resolves source variable codes to the handlers that emit them. GetItemHandler splits the
 * parameters into a code and its remainder, looks up a registered handler type for that code
 * without regard to case, and builds a fresh instance from the context and remainder. Unknown
 * codes go to a SourceElementHandler once SetParts has enabled part handling; otherwise this
 * dispatcher handles them itself and echoes the parameters. Named parts groups are kept in a
 * second map that falls back to a "default" group. Codes exist only after RegisterHandlers or
 * RegisterHandler has run.
 */
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;

namespace CalnoVia.FamilyHistorian;

/// <summary>
/// Dispatcher for --Source()-- Sources.
/// This uses the SourceElementHandler to return
/// parts specified in the function tag.
/// </summary>
public sealed class SourceDispatcher(Genealogy.IDateFormatterContext dateFormatterContext) : IVariableDispatcher, IVariableHandler
{
    /// <summary>
    /// Handler types are stored, not instances, so each lookup constructs a new handler.
    /// </summary>
    private readonly Dictionary<string, Type> _handlers
        = new(StringComparer.OrdinalIgnoreCase);

    private readonly Dictionary<string, INamedParts> _partsGroups
        = new(StringComparer.OrdinalIgnoreCase);

    public IVariableHandler GetItemHandler(
        FormatterContext context,
        string parameters)
    {
        var codeAndParameters = new CodeAndParameters(parameters);
        if (_handlers.TryGetValue(codeAndParameters.Code, out Type? handlerType))
        {
            // The code is recorded on the context before the handler's constructor runs, so the
            // handler can read it.
            context.CurrentCode = codeAndParameters.Code;
            // The registered type needs a constructor that accepts the context and the parameter
            // string.
            if (
                Activator.CreateInstance(
                    handlerType,
                    context,
                    codeAndParameters.Parameters) is IVariableHandler handler)
            {
                return handler.Handler;
            }

            throw new ArgumentException("No handler for 'parameters'");
        }

        if (UsePartHandler)
        {              
            // The element handler gets the whole parameter string, not the split remainder.
            var sourceFunction = new SourceElementHandler(context, parameters);
            return sourceFunction.Handler;
        }

        return this;
    }

    public Genealogy.IDateFormatterContext DateFormatterContext { get; } = dateFormatterContext;
    
    public IVariableHandler Handler
        => this;

    public bool IncludePrefix { get; set; }

    public bool UsePartHandler { get; set; }
    
    public ITextHandler? TextHandler { get; set; }

    public object? AppContext { get; private set; }

    public void SetAppContext(
        object? obj)
    {
        AppContext = obj;
    }

    public int HandlerCount
        => _handlers.Count;

    public void RegisterHandlers()
    {
        StandardHandlers.Register(this);
        // Registering this after the standard set makes it replace any standard "SETH" entry.
        RegisterHandler("SETH", typeof(Genealogy.SourceExtraTextHandler));
    }

    public void RegisterHandler(
        string code,
        Type handlerType)
    {
        // Removing first lets a later registration replace an earlier one instead of throwing on a
        // duplicate key.
        _handlers.Remove(code);
        _handlers.Add(code, handlerType);
    }
    
    // Default emitter for elements
    public bool Emit(
        FormatterContext context,
        string parameters)
    {
        var sb = context.StringBuilder;

        // For example, the parameters "Title" are written as "{Title}".
        _ = sb.Append('{');
        _ = sb.Append(parameters);
        _ = sb.Append('}');

        return true;
    }
    
    //setters and getter for parts groups
    public INamedParts? GetParts(string group)
    {
        if (_partsGroups.TryGetValue(group, out INamedParts? value))
        {
            return value;
        }

        //if the group is not found, try the default group
        return _partsGroups.TryGetValue("default", out value) ? value : null;
    }
    
    public void SetParts(
        string group,
        INamedParts? parts)
    {
        _partsGroups.Remove(group);
        // A null value only removes the group.
        if (parts is not null)
        {
            _partsGroups.Add(group, parts);
        }
        
        // This is set even when a group is removed, so unknown codes keep going to the element
        // handler.
        UsePartHandler = true;
    }
    
    public ISwitchHandler GetSwitchHandler(
        FormatterContext context,
        EmitSwitchStart emitter)
    {
        // Switch operators are not handled here, so every call throws.
        throw new NotImplementedException(
            "Switch operator '" + emitter.SwitchOperator + "' is not implemented.");
    }
}
