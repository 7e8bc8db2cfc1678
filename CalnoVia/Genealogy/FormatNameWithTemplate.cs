using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using System.Collections.Generic;
using static CalnoVia.Text.StringExtensions;

using I = CalnoVia.VariableFormatter.IEmitter;

namespace CalnoVia.Genealogy;

/// <summary>
///   Format a person's name using a template.
/// </summary>
public sealed class FormatNameWithTemplate : INameFormat, IPartsFormat
{

    /// <summary>
    /// Starting capacity for the pooled builder used by FormatN.
    /// </summary>
    const int kInitialBuilderLength = 64;

    static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);

    readonly IParser _parser;
    readonly NameAlias? _partMap;
    /// <summary>
    /// Set by Compile on first use, not by the constructor; read them only through GetItems.
    /// </summary>
    List<I> outputItems = null!;
    List<I> sortItems = null!;

    PartsOnlyDispatcher dispatcher = null!;
    Formatter formatter = null!;
    bool _compiled;

    /// <summary>
    /// Only meaningful after Compile has run; SurnameIsFirst forces that.
    /// </summary>
    bool _surnameIsFirst;

    public FormatNameWithTemplate(IParser parser, NameAlias? partMap, string outputTemplate, string? sortTemplate, string name)
    {
        _parser = parser;
        _partMap = partMap;

        Name = name;
        OutputTemplate = outputTemplate;
        SortTemplate = sortTemplate;
    }

    public string Name { get; }

    public string DelimiterForSuffix { get; set; } = string.Empty;

    public string OutputTemplate { get; }

    public string? SortTemplate { get; }

    /// <summary>
    /// Decided from the sort template alone, not from any particular name's parts.
    /// </summary>
    public bool SurnameIsFirst
    {
        get
        {
            if (!_compiled)
            {
                Compile();
            }

            return _surnameIsFirst;
        }
    }

    public bool UseMiddleInitials { get; set; }

    /// <summary>
    ///   Format a name.
    ///   </summary>
    /// <param name="parts">
    ///   Name components.
    ///   </param>
    /// <returns>
    ///   Formatted name.
    ///   </returns>
    public string Format(INamedParts parts)
    {
        // The builder goes back to the pool in finally, so the string must be taken before
        // returning.
        StringBuilder sb = StringBuilderPool.Get();
        try
        {
            return Format(sb, parts).ToString();
        }
        finally
        {
            StringBuilderPool.Return(sb);
        }
    }

    /// <summary>
    ///   Format a name for a specific use, such
    ///   as output or sorting.
    ///   </summary>
    /// <param name="parts">
    ///   Name components.
    ///   </param>
    /// <param name="formatType">
    ///   Name usage.
    ///   </param>
    /// <returns>
    ///   Formatted name.
    ///   </returns>
    public string Format(INamedParts parts, PartsFormatType formatType)
    {
        StringBuilder sb = StringBuilderPool.Get();
        try
        {
            return Format(sb, parts, formatType).ToString();
        }
        finally
        {
            StringBuilderPool.Return(sb);
        }
    }

    /// <summary>
    ///   Format a name.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer
    ///   </param>
    /// <param name="parts">
    ///   Name components.
    ///   </param>
    /// <returns>
    ///   Output buffer.
    ///   </returns>
    public StringBuilder Format(StringBuilder sb, INamedParts parts)
    {
        // Use output template
        return Format(sb, parts, PartsFormatType.OutputName);
    }

    /// <summary>
    ///   Format a name for a specific use, such
    ///   as output or sorting.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer
    ///   </param>
    /// <param name="parts">
    ///   Name components.
    ///   </param>
    /// <param name="formatType">
    ///   Name use.
    ///   </param>
    /// <returns>
    ///   Output buffer.
    ///   </returns>
    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType)
    {
        // Triggers the lazy compile on first call.
        List<I> items = GetItems(formatType);

        // The dispatcher and formatter belong to this instance and are reset on every call, so
        // concurrent calls on one instance share them.
        dispatcher.SetParts("default", parts);
        formatter.Format(dispatcher, items, sb);

        // Templates often end in a separator whose next part was empty; the trailing ", " is
        // removed here.
        RemoveTrailingComma(sb);

        return sb;
    }

    /// <summary>
    /// Inferred given names and surnames are blanked rather than shown.
    /// </summary>
    public string FormatN(TagName name)
    {
        StringBuilder sb = StringBuilderPool.Get(kInitialBuilderLength);
        try
        {
            if (name.InferGiven || name.InferSurname)
            {
                // Works on a copy so the blanking never changes the caller's name.Parts.
                NamedPartsList parts = new();
                parts.CopyFrom(name.Parts);

                if (name.InferGiven)
                {
                    // Avoid showing an inferred given name
                    parts["Given"] = string.Empty;
                }

                if (name.InferSurname)
                {
                    // Avoid showing an inferred surname
                    parts["Surname"] = string.Empty;
                }

                return Format(sb, parts).ToString();
            }

            return Format(sb, name.Parts).ToString();
        }
        finally
        {
            StringBuilderPool.Return(sb);
        }
    }

    /// <summary>
    /// Removes any run of trailing spaces and commas, e.g. "Smith, John, " becomes "Smith, John".
    /// Text that is only commas and spaces becomes empty.
    /// </summary>
    static void RemoveTrailingComma(StringBuilder sb)
    {
        while (sb.Length > 0)
        {
            if (sb[sb.Length - 1] is not ' ' and
                not ',')
            {
                break;
            }

            sb.Length--;
        }
    }

    /// <summary>
    /// Builds both item lists once per instance; the templates are fixed after construction.
    /// </summary>
    [MemberNotNull(nameof(sortItems), nameof(outputItems), nameof(dispatcher), nameof(formatter))]
    void Compile()
    {
        // Do this first so we don't iterate
        _compiled = true;

        // Local building blocks
        dispatcher = new();
        formatter = new();

        outputItems = GetItems(OutputTemplate, "output");
        sortItems = GetItems(SortTemplate, "sort");

        // Check if surname comes first; affects sort and subscript
        // We could use the actual parts, but this is generalized for
        // the template, instead.
        _surnameIsFirst = false;
        // Only the first sort item is checked. Because StartsWith is used, a variable with extra
        // text after "Surname" also counts.
        if (sortItems.Count > 0)
        {
            if (sortItems[0] is EmitVariable item)
            {
                _surnameIsFirst = item.VariableText.StartsWithIgnoreCase("Surname") ||
                                  item.VariableText.StartsWithIgnoreCase("PreSurname");
            }
        }
    }

    /// <summary>
    ///   Get the cached sort or output list.
    ///   </summary>
    /// <param name="formatType">
    ///   Sort or output name
    ///   </param>
    /// <returns>
    ///   Cached list.
    ///   </returns>
    List<I> GetItems(PartsFormatType formatType)
    {
        // Compile and cache the list
        if (!_compiled)
        {
            // Compile runs at most once; a template that fails to parse still leaves an empty
            // list.
            Compile(); //lazy
        }

        if (formatType == PartsFormatType.OutputName)
        {
            return outputItems;
        }

        // Any format type other than OutputName uses the sort list.
        return sortItems!;
    }

    /// <summary>
    ///   Parse output or sort template into a list.
    ///   </summary>
    /// <param name="template">
    ///   Output or sort template.
    ///   </param>
    /// <param name="templateName">
    ///   We don't use enumeration to save
    ///   creating a string. Currently we expect
    ///   'output' or 'sort'
    ///   </param>
    /// <returns>
    ///   Emitters for output or sort.
    ///   </returns>
    List<I> GetItems(string? template, string templateName)
    {
        // A parse or optimize failure is logged and gives an empty list, so formatting with that
        // template produces empty text instead of throwing.
        try
        {
            List<I> items = _parser.ParseFormat(template);

            // Remap aliased parts; null if no map and this is a
            // little faster.
            if (_partMap != null)
            {
                // Runs before OptimizeItems, so the Prefix and Suffix decorations are added to the
                // aliased names.
                ResolvePartNameAliases(items);
            }

            items = OptimizeItems(items);
            return items;
        }
        catch (Exception e)
        {
            log.Error("Error '{0}' parsing {1} template '{2}': '{3}'",
                e.Message, templateName, Name, template!);

            // Return something; error already logged
            return new List<I>(1);
        }
    }

    /// <summary>
    ///   Map available parts into their aliased output name.
    ///   Assumes the check for empty list is outside the call.
    ///   </summary>
    /// <param name="items">
    ///   Emitter items.
    ///   </param>
    void ResolvePartNameAliases(List<I> items)
    {
        // A new EmitVariable replaces the parsed one only when the alias differs from the name,
        // ignoring case.
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] is EmitVariable part)
            {
                // If part isn't available, or there isn't an alias defined, reuse object
                string aliasedName = _partMap!.GetAlias(part.VariableText!);
                if (!aliasedName.EqualsIgnoreCase(part.VariableText!))
                {
                    items[i] = new EmitVariable(aliasedName);
                }
            }
        }
    }

    /// <summary>
    /// Folds literal text between variables into the neighbouring variables as Prefix or Suffix, so
    /// the separator is only written when that part is written.
    /// </summary>
    static List<I> OptimizeItems(List<I> items)
    {
        // The first pass may set slots to null; the second pass drops them.
        for (int i = 0; i < items.Count; i++)
        {
            GetItemPrefixSuffix(items, i);
        }

        List<I> list = new();
        for (int i = 0; i < items.Count - 1; i++)
        {
            if (items[i] is not null)
            {
                list.Add(items[i]);
            }
        }

        list.Add(items[items.Count - 1]);
        return list;
    }

    /// <summary>
    /// Splits a text item at '('. The text before it becomes the previous variable's Suffix, and
    /// '(' plus the rest becomes the next variable's Prefix. For example, ", (" between Given and
    /// Nickname gives Given:SUFFIX:, and Nickname:PREFIX:(.
    /// </summary>
    static void GetItemPrefixSuffix(List<I> items, int index)
    {
        if (items[index] is not EmitText current)
        {
            return;
        }

        var (suffix, prefix, n) = current.Text.SplitAt('(');

        if (n != -1)
        {
            // The split drops the '(' itself, so it is put back at the front of the prefix.
            prefix = '(' + prefix;
        }

        // Longer literal text with no '(' is kept as real text. Text of one character after
        // trimming, such as "," or " ", is folded.
        if (suffix.Trim().Length > 1 && prefix.Length == 0)
        {
            // Plain text without a prefix; leave it as is
            return;
        }

        EmitVariable? prev = index > 0 ? items[index - 1] as EmitVariable : null;
        EmitVariable? next = index + 1 < items.Count ? items[index + 1] as EmitVariable : null;

        // Text with no variable beside it on that side is kept as text, not lost.
        if (suffix.Length > 0 && prev is not null)
        {
            items[index - 1] = new EmitVariable($"{prev.VariableText}:SUFFIX:{suffix}");
            suffix = string.Empty;
        }

        if (prefix.Length > 0 && next is not null)
        {
            items[index + 1] = new EmitVariable($"{next.VariableText}:PREFIX:{prefix}");
            prefix = string.Empty;
        }

        if (prefix.Length > 0 || suffix.Length > 0)
        {
            items[index] = new EmitText(prefix + suffix);
            return;
        }

        // No prefix. No suffix.
        items[index] = default!;
    }
}
