/*
 * A formatter variable handler that appends a source's NOTE and TEXT parts as HTML-encoded markup
 * when the current source context asks for them. Whether each part is added depends on whether the
 * context is a citation or a source, and on the matching flag in the note or text options. The
 * parts are read from the set the dispatcher holds under the empty name.
 */
using System.Net;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;

namespace CalnoVia.Genealogy;

internal sealed class SourceExtraTextHandler : IVariableHandler
{
    /// <summary>
    /// Both arguments are unused; Handler points back at this instance.
    /// </summary>
    public SourceExtraTextHandler(FormatterContext context, string parameters)
    {
        Handler = this;
    }

    public IVariableHandler Handler { get; }
    
    public bool IncludePrefix { get; set; }
    
    /// <summary>
    /// Returns false without writing when the app context is not an ISourceFormatterContext.
    /// Otherwise it returns true only if at least one non-empty part was appended. The note is
    /// written before the text, each preceded by a space.
    /// </summary>
    public bool Emit(FormatterContext context, string parameters)
    {
        if (context.AppContext is not ISourceFormatterContext currentContext)
        {
            return false;
        }

        var emitted = false;
        var sb = context.StringBuilder;
        
        if (ShouldAdd(currentContext, currentContext.SourceNoteOptions))
        {
            var text = GetValue(context, "NOTE");
            if (!text.IsNullOrEmpty())
            {
                sb.Append(" <span class=\"gs-source-note\">");
                sb.Append(WebUtility.HtmlEncode(text));
                sb.Append("</span>");
                emitted = true;
            }
            
        }
        
        if (ShouldAdd(currentContext, currentContext.SourceTextOptions))
        {
            var text = GetValue(context, "TEXT");
            if (!text.IsNullOrEmpty())
            {
                sb.Append(" <div class=\"gs-source-text\">");
                sb.Append(WebUtility.HtmlEncode(text));
                sb.Append("</div>");
                emitted = true;
            }
        }
        
        return emitted;
    }
    
    /// <summary>
    /// A citation needs the AppendToCitations bit and a source needs the AppendToSources bit; any
    /// other context adds nothing.
    /// </summary>
    private static bool ShouldAdd(ISourceFormatterContext currentContext, SourceTextOptions partOptions)
    {
        if (currentContext.SourceContext == SourceContext.Citation && (partOptions & SourceTextOptions.AppendToCitations) != 0)
        {
            return true;
        }
        
        if (currentContext.SourceContext == SourceContext.Source && (partOptions & SourceTextOptions.AppendToSources) != 0)
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Returns empty when no parts are registered under the empty name.
    /// </summary>
    public static string GetValue(FormatterContext context, string partName)
    {
        var parts = context.VariableDispatcher.GetParts(string.Empty);
        
        return parts == null ? string.Empty : parts[partName];
    }
}
