using CalnoVia.Utility;
using CalnoVia.VariableFormatter;

namespace CalnoVia.TMG;

/// <summary>
/// Dispatcher for TMG text: the standard codes, TMG's e-mail, web and map codes, and (while parts
/// are set) the named parts of a source, name or place. Any other code is written back in
/// brackets, so codes such as [PERSON:…], [CIT:TMG:…] and [NL] pass through.
/// </summary>
public sealed class TmgDispatcher : IVariableDispatcher
{
    private readonly Dictionary<string, Type> _handlers
        = new(StringComparer.OrdinalIgnoreCase);

    private readonly Dictionary<string, INamedParts> _partsGroups
        = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Format for a part that has no value, with {0} receiving the lowercased part name; null or
    /// empty emits nothing for it.
    /// </summary>
    public string? UnknownFormat { get; set; }

    public IVariableHandler GetItemHandler(
        FormatterContext context,
        string parameters)
    {
        var codeAndParameters = new CodeAndParameters(parameters);
        // Registered codes win over the part handler; when neither applies, this dispatcher
        // handles the code itself and Emit writes it back in brackets.
        if (_handlers.TryGetValue(codeAndParameters.Code, out Type? handlerType))
        {
            context.CurrentCode = codeAndParameters.Code;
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
            var partHandler = new NamedPartsHandler(context, parameters, UnknownFormat!, TextHandler);
            return partHandler.Handler;
        }

        return this;
    }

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

    public void RegisterHandlers()
    {
        StandardHandlers.Register(this);
        // Registered after the standard set, so they replace any standard entry with the same code.
        RegisterHandler("EMAIL", typeof(CodeEMailHandler));
        RegisterHandler("WEB", typeof(CodeWebHandler));
        RegisterHandler("GEO-PLACE", typeof(CodeGeoPlaceHandler));
        RegisterHandler("GEO-LINK", typeof(CodeGeoLinkHandler));
    }

    public void RegisterHandler(
        string code,
        Type handlerType)
    {
        _handlers.Remove(code);
        _handlers.Add(code, handlerType);
    }

    /// <summary>
    /// Writes an unhandled code back as it came, in brackets.
    /// </summary>
    public bool Emit(
        FormatterContext context,
        string parameters)
    {
        var sb = context.StringBuilder;

        sb.Append('[');
        sb.Append(parameters);
        sb.Append(']');

        return true;
    }

    public INamedParts? GetParts(string group)
    {
        if (_partsGroups.TryGetValue(group, out INamedParts? value))
        {
            return value;
        }

        // A group that is not set falls back to the default group.
        return _partsGroups.TryGetValue("default", out value) ? value : null;
    }

    public void SetParts(
        string group,
        INamedParts? parts)
    {
        // Null parts remove the group, yet the part handler is still switched on.
        _partsGroups.Remove(group);
        if (parts is not null)
        {
            _partsGroups.Add(group, parts);
        }

        UsePartHandler = true;
    }

    public ISwitchHandler GetSwitchHandler(
        FormatterContext context,
        EmitSwitchStart emitter)
    {
        throw new NotImplementedException(
            "Switch operator '" + emitter.SwitchOperator + "' is not implemented.");
    }
}
