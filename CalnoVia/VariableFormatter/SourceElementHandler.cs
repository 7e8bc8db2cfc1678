using CalnoVia.Genealogy;
using SE = CalnoVia.Genealogy.SourceElements;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.VariableFormatter;

/// <summary>
/// Emits one field of a source template, "part:type:OPTION:…", from the dispatcher's parts. The
/// template aliases give each field its type (RootsMagic names such as Name or Date, Family
/// Historian codes such as NM or DT), and the type's source element applies the options, e.g.
/// "Author:Name:REVERSE" gives "Smith, John". Unknown types and options give the plain text.
/// </summary>
public sealed class SourceElementHandler : IVariableHandler
{
    private readonly string _groupName;
    private readonly string _partName;
    private readonly StringTransforms _transforms = new StringTransforms();
    private bool _isName;

    public SourceElementHandler(FormatterContext context, string parameters)
    {
        Handler = this;

        var cp = new CodeAndParameters(parameters);
        // As in NamedPartsHandler: "group.part", or just "part" in the default group.
        var (first, second, index) = cp.Code.SplitAt('.');
        _groupName = (index == -1) ? NamedPartsHandler.kDefaultGroup : first;
        _partName = (index == -1) ? first : second;

        cp.Reset(cp.Parameters);
        ITransformedSourceElement element = GetElement(context, cp.Code.ToUpperInvariant());
        foreach (string option in cp.Parameters.Split([':'], StringSplitOptions.RemoveEmptyEntries))
        {
            element.AddParameter(_transforms, option.Trim().ToUpperInvariant());
        }
    }

    public IVariableHandler Handler { get; }

    public bool IncludePrefix { get; set; }

    public bool Emit(FormatterContext context, string parameters)
    {
        INamedParts? parts = context.VariableDispatcher.GetParts(_groupName);
        string value = (parts != null) ? parts[_partName] : string.Empty;
        if (string.IsNullOrEmpty(value))
            return false;

        // A name field holds its parts as JSON (Family Historian); plain name text is given as
        // it is.
        if (!_isName || value.StartsWith("{", StringComparison.Ordinal))
            value = _transforms.Transform(value);
        if (string.IsNullOrEmpty(value))
            return false;

        context.StringBuilder.Append(value);
        return true;
    }

    private ITransformedSourceElement GetElement(FormatterContext context, string type)
    {
        switch (type)
        {
            case "NAME":
            case "NM":
                _isName = true;
                return new SE.Name(_transforms);
            case "DATE":
            case "DT":
                IDateFormatterContext? dateContext = context.VariableDispatcher switch
                {
                    RootsMagic.SourceDispatcher rm => rm.DateFormatterContext,
                    FamilyHistorian.SourceDispatcher fh => fh.DateFormatterContext,
                    _ => null
                };
                return (dateContext != null) ? new SE.Date(_transforms, dateContext) : new SE.Text();
            case "PLACE":
            case "PL":
                return new SE.Place(_transforms);
            case "REPOSITORY":
            case "RP":
                return new SE.Repository(_transforms);
            case "URL":
            case "UL":
                return new SE.Url(_transforms);
            default:
                return new SE.Text();
        }
    }
}
