/*
 * Turns formatting codes such as BOLD or /ITAL into matching HTML open and close tags and writes
 * the chosen tag into the output. RegisterHandlers registers this handler type with a dispatcher
 * once for every key in the static table. The constructor then looks up the current code in the
 * same table and stores the tag text, or the code's lowercased text when there is no entry. Emit
 * appends the stored text and reports whether anything non-empty was written.
 */
namespace CalnoVia.VariableFormatter;

public sealed class HtmlPairHandler : IVariableHandler
{
    private readonly string value;

    // New Dictionary with case insensitive key compare.
    private static Dictionary<string, string> InitializeElements()
    {
        return new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                   {
                       { "BOLD", "<b>" },
                       { "/BOLD", "</b>" },

                       { "CENTER", "<div class=\"gs-center\">" },
                       { "/CENTER", "</div>" },

                       { "INDENT", "<div class=\"gs-indent\">" },
                       { "/INDENT", "</div>" },

                       { "ITAL", "<i>" },
                       { "/ITAL", "</i>" },

                       { "SCAPS", "<span class=\"gs-sc\">" },
                       { "/SCAPS", "</span>" },

                       { "UND", "<u>" },
                       { "/UND", "</u>" },

                       { "EM", "<em>" },
                       { "/EM", "</em>" },

                       { "STRONG", "<strong>" },
                       { "/STRONG", "</strong>" },

                       { "SUB", "<sub>" },
                       { "/SUB", "</sub>" },

                       { "SUP", "<sup>" },
                       { "/SUP", "</sup>" },
                   };
    }

    /// <summary>
    /// Built once for the type, this table is read both by RegisterHandlers and by each
    /// constructor.
    /// </summary>
    private static readonly Dictionary<string, string> _elements = InitializeElements();

    public static void RegisterHandlers( IVariableDispatcher dispatcher )
    {
        foreach ( var pair in _elements )
        {
            dispatcher.RegisterHandler( pair.Key, typeof( HtmlPairHandler ) );
        }
    }

    public HtmlPairHandler( FormatterContext context, string parameters )
    {
        Handler = this;

        // The lookup ignores case, so a current code of "/Ital" matches "/ITAL" and stores "</i>".
        if ( _elements.TryGetValue( context.CurrentCode, out var value ) )
        {
            this.value = value;
        }
        else
        {
            // A code with no table entry is written as its own lowercased text, so "Foo" emits
            // "foo".
            this.value = context.CurrentCode.ToLower();
        }
    }

    public IVariableHandler Handler { get; }
    public bool IncludePrefix { get; set; } = false;

    public bool Emit( FormatterContext context, string parameters )
    {
        context.StringBuilder.Append( value );
        return !string.IsNullOrEmpty(value);
    }
}
