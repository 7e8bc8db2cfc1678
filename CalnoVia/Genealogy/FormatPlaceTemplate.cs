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
///   Format a place using a template.
///   </summary>
public sealed class FormatPlaceTemplate : IPartsFormat
{
    const int kInitialBuilderLength = 64;

    static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);

    /// <summary>
    ///   Create a FormatPlaceTemplate instance with transformer, part
    ///   name mapper, and a name.
    ///   </summary>
    /// <param name="parser">
    ///   Format parser.
    ///   </param>
    /// <param name="partMap">
    ///   Optional part name mapper.
    ///   </param>
    /// <param name="template">Template</param>
    /// <param name="name">
    ///   Formatter name.
    ///   </param>
    public FormatPlaceTemplate(IParser parser, NameAlias? partMap, string template, string name)
    {
        _parser = parser;
        _partMap = partMap;
        Name = name;
        Template = template;
    }

    /// <summary>
    ///   Get the name of the formatter.
    ///   </summary>
    public string Name { get; }

    /// <summary>
    ///   Get the formatter's format template.
    ///   </summary>
    public string Template { get; }

    /// <summary>
    ///   Format a place.
    ///   </summary>
    /// <param name="parts">
    ///   Places parts.
    ///   </param>
    /// <returns>
    ///   Formatted place.
    ///   </returns>
    public string Format(INamedParts parts)
    {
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
    ///   Format a place for a specific purpose, such as
    ///   use in output, footnote, bibliography, or sorting.
    ///   </summary>
    /// <param name="parts">
    ///   Places parts.
    ///   </param>
    public string Format(INamedParts parts, PartsFormatType formatType)
    {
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
    ///   Format a place for a specific purpose, such as
    ///   use in output, footnote, bibliography, or sorting.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer
    ///   </param>
    /// <param name="parts">
    ///   Places parts.
    ///   </param>
    /// <returns>
    ///   Output buffer.
    ///   </returns>
    public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType)
    {
        return Format(sb, parts);
    }

    /// <summary>
    ///   Format a place and write output to the buffer.
    ///   </summary>
    /// <param name="sb">
    ///   Output buffer.
    ///   </param>
    /// <param name="parts">
    ///   Name parts.
    ///   </param>
    /// <returns>
    ///   Output buffer.
    ///   </returns>
    public StringBuilder Format(StringBuilder sb, INamedParts parts)
    {
        // Items are parsed and optimized once, on the first call, and then reused.
        List<I> items = GetItems(_parser);

        // Format
        _dispatcher.SetParts("default", parts);
        _formatter.Format(_dispatcher, items, sb);

        // Trim off trailing ", "
        RemoveTrailingCommaOrSpace(sb);
        return sb;
    }

    public StringBuilder Format(StringBuilder sb, INamedParts parts, IUsedParts? usedParts)
    {
        List<I> items = GetItems(_parser);

        // Format
        _dispatcher.SetParts("default", parts);

        // The previous app context is restored in finally, so the dispatcher is left as it was
        // even when formatting throws.
        object? old = _dispatcher.AppContext;
        try
        {
            // Optional use UsedParts object, if provided
            _dispatcher.SetAppContext(usedParts);
            _formatter.Format(_dispatcher, items, sb);

            // Trim off trailing ", "
            RemoveTrailingCommaOrSpace(sb);
        }
        finally
        {
            // Restore original app context
            _dispatcher.SetAppContext(old);
        }

        return sb;
    }

    /// <summary>
    /// Strips any run of trailing commas and spaces left by empty trailing parts.
    /// </summary>
    static void RemoveTrailingCommaOrSpace(StringBuilder sb)
    {
        while (sb.Length > 0 &&
                (sb[sb.Length - 1] == ' ' ||
                sb[sb.Length - 1] == ','))
        {
            sb.Length--;
        }
    }

    List<I> GetItems(IParser parser)
    {
        // Compile and cache the list
        if (!_compiled)
        {
            // The flag is set before parsing, so a failing template is not parsed again; it keeps
            // an empty item list.
            _compiled = true;

            _dispatcher = new();
            _formatter = new();

            try
            {
                _items = parser.ParseFormat(Template);

                // Remap aliased parts - null of no map, and that's a little faster
                if (_partMap != null)
                {
                    // Aliases are resolved before optimizing, so the :OUP decorations are added to
                    // the aliased names.
                    ResolvePartNameAliases();
                }

                OptimizeItems();
            }
            catch (Exception e)
            {
                log.Error("Error '{0}' parsing place template '{1}': '{2}'",
                    e.Message, Name, Template);

                // Return something; error already logged
                _items = new List<I>(1);
            }
        }

        return _items!;
    }

    void ResolvePartNameAliases()
    {
        for (int i = 0; i < _items!.Count; i++)
        {
            if (_items[i] is EmitVariable part)
            {
                // If part isn't available, or there isn't an alias defined, reuse object
                string aliasedName = _partMap!.GetAlias(part.VariableText!);
                if (!aliasedName.EqualsIgnoreCase(part.VariableText!))
                {
                    _items[i] = new EmitVariable(aliasedName);
                }
            }
        }
    }

    /// <summary>
    ///   Seek a common pattern for the template, a conditional expression
    ///   holding a part and a comma, and map it to a single EmitVariable, instead.
    ///   </summary>
    void OptimizeItems()
    {
        List<I> items = new();

        // A conditional block [start, part, ",", end] or [start, ",", part, end] becomes one
        // variable carrying the comma as Suffix or Prefix.
        for (int i = 0; i < _items!.Count; i++)
        {
            I? item = null;

            // Need at least + 1 + 1 + 1
            if (i < _items.Count - 3)
            {
                // Suffix comma checked first
                item = GetItemWithCommaSuffix(_items, i);
                if (item is not null)
                {
                    items.Add(item);
                    // Together with the loop increment this skips all four items of the folded
                    // block.
                    i += 3;
                }

                // The prefix form is tried only when the suffix form did not match.
                if (item is null)
                {
                    item = GetItemWithCommaPrefix(_items, i);
                    if (item is not null)
                    {
                        items.Add(item);
                        i += 3;
                    }
                }
            }

            if (item is null)
            {
                // Add :OUP to variables
                if (_items[i] is EmitVariable part)
                {
                    item = new EmitVariable($"{part.VariableText}:OUP");
                    items.Add(item);
                }
            }

            if (item is null)
            {
                // Format as usual
                items.Add(_items[i]);
            }
        }

        _items = items;
    }

    static EmitVariable? GetItemWithCommaPrefix(List<I> items, int index)
    {
        if (items[index] is EmitConditionalExprStart)
        {
            if (items[index + 1] is EmitText text)
            {
                if (items[index + 2] is EmitVariable part)
                {
                    if (items[index + 3] is EmitConditionalExprEnd)
                    {
                        // Only a bare "," or ", " is folded; any other text leaves the block as it
                        // is.
                        if (text.Text is not ", " and
                            not ",")
                        {
                            return null;
                        }

                        return new EmitVariable($"{part.VariableText}:OUP:PREFIX:{text.Text}");
                    }
                }
            }
        }

        return null;
    }

    static EmitVariable? GetItemWithCommaSuffix(List<I> items, int index)
    {
        if (items[index] is EmitConditionalExprStart)
        {
            if (items[index + 1] is EmitVariable part)
            {
                if (items[index + 2] is EmitText text)
                {
                    if (items[index + 3] is EmitConditionalExprEnd)
                    {
                        if (text.Text is not ", " and
                            not ",")
                        {
                            return null;
                        }

                        return new EmitVariable($"{part.VariableText}:OUP:SUFFIX:{text.Text}");
                    }
                }
            }
        }

        return null;
    }

    readonly IParser _parser;
    readonly NameAlias? _partMap;

    bool _compiled;
    PartsOnlyDispatcher _dispatcher = null!;
    Formatter _formatter = null!;
    List<I>? _items;
}
