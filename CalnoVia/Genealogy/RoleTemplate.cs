/*
 * Holds one template string and lazily compiles it through an IParser into a cached list of
 * emitters. GetItems compiles on first use, then returns the cached list until the text changes or
 * Reset is called. A parse failure is logged, empties the template and leaves the list null, yet
 * still marks the template compiled, so the failure is not retried.
 */
using System.Reflection;
using CalnoVia.VariableFormatter;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public sealed class RoleTemplate(string template) : IRoleTemplate
{
    public static readonly string kTemplateParseError = "Error '{0}' parsing template '{1}'";
    public static readonly string kTemplateUnbalancedCharacters = "Unbalanced {0} characters in template '{1}'";
    public static readonly string kTemplateUnsupported = "Unsupported {0} parsing template '{1}'";
    public static readonly string kTemplateFormatError = "Error '{0}' formatting template '{1}'";
    public static readonly string kFsnHeadingCode = "[HEADING]";
    public static readonly string kFsnNoteCode = "[NOTE]";

    public List<IEmitter> GetItems(IParser parser)
    {
        if (!IsCompiled)
        {
            Compile(parser);
        }

        return items!;
    }

    public bool IsCompiled { get; set; }

    public string Template
    {
        get => _template;
        // Assigning the same text keeps the compiled state. Any different value forces a recompile
        // on the next GetItems, including null, which is stored as empty.
        set
        {
            if (!_template.Equals(value))
            {
                IsCompiled = false;
            }
            _template = value ?? string.Empty;
        }
    }

    public bool Excluded { get; set; }

    /// <summary>
    /// Setting Template to empty inside a catch clears IsCompiled when the text was not already
    /// empty, which is why finally must set it true again. After a failure GetItems returns null
    /// despite the null-forgiving operator.
    /// </summary>
    private void Compile(IParser parser)
    {
        var toBeCompiledText = Template ?? string.Empty;
        try
        {
            items = parser.ParseFormat(toBeCompiledText);
        }
        catch (UnbalancedException x)
        {
            log.Error(kTemplateUnbalancedCharacters, x.Message, toBeCompiledText);
            Template = string.Empty;
            items = null;
        }
        catch (UnsupportedException x)
        {
            log.Error(kTemplateUnsupported, x.Message, toBeCompiledText);
            Template = string.Empty;
            items = null;
        }
        catch (Exception x)
        {
            log.Error(kTemplateParseError, x.Message, toBeCompiledText);
            Template = string.Empty;
            items = null;
        }
        finally
        {
            IsCompiled = true;
        }
    }

    /// <summary>
    /// Forces the next GetItems to parse again, for example with a different parser.
    /// </summary>
    public void Reset()
    {
        IsCompiled = false;
        items = null;
    }

    public override string ToString() => _template;

    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());
    private List<IEmitter>? items;
    private string _template = template ?? string.Empty;
}
