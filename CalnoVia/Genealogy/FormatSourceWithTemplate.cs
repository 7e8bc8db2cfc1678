/*
 * Formats a set of named parts into a source citation, using a full footnote, short footnote or
 * bibliography template. On the first format call, all three template strings are parsed into
 * emitter lists, their part-name aliases are resolved against the part map, and the lists are
 * cached. A missing or unparsable template is logged and replaced by a shared error-marker list.
 * Each call passes the parts to the dispatcher as "default", runs the formatter over the chosen
 * emitters, and trims trailing spaces and commas.
 */
using System.Runtime.InteropServices;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;

namespace CalnoVia.Genealogy;

/// <summary>Formats a source from a list of named parts according to template and default specifications.</summary>
public sealed class FormatSourceWithTemplate : IPartsFormat
{
  private const int kInitialBuilderLength = 128;
  private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

  private readonly IParser _parser;
  private readonly NameAlias _partMap;
  /// <summary>
  /// Filled, along with the short and bibliography lists and the formatter, only on the first
  /// GetItems call.
  /// </summary>
  private List<IEmitter> _fullTemplateItems;
  private List<IEmitter> _shortTemplateItems;
  private List<IEmitter> _biblioTemplateItems;
  private Formatter _formatter;
  /// <summary>
  /// Set before parsing, so a template that fails is not parsed again; its cached list becomes the
  /// error items.
  /// </summary>
  private bool _isCompiled;

  public FormatSourceWithTemplate(IParser parser, IVariableDispatcher dispatcher,
      NameAlias partMap, string fullTemplate, string shortTemplate, string biblioTemplate, string name)
  {
    _parser = parser;
    Dispatcher = dispatcher;
    _partMap = partMap;
    Name = name;
    FullTemplate = fullTemplate;
    ShortTemplate = shortTemplate;
    BiblioTemplate = biblioTemplate;

    PunctuationHandler = new PunctuationHandlerEnglish();
  }

  public string BiblioTemplate { get; }

  public IVariableDispatcher Dispatcher { get; private set; }

  public string FullTemplate { get; }

  public string Name { get; }

  public IPunctuationHandler PunctuationHandler { get; set; }

  public string ShortTemplate { get; }

  public ISourceFormatterContext SourceFormatterContext { get; set; }

  public string Format(INamedParts parts)
  {
    var sb = StringBuilderPool.Get();
    try
    {
      // ToString copies the text before the finally block hands the pooled builder back.
      return Format(sb, parts, PartsFormatType.Default).ToString();
    }
    finally
    {
      StringBuilderPool.Return(sb);
    }
  }

  public string Format(INamedParts parts, PartsFormatType formatType)
  {
    var sb = StringBuilderPool.Get();
    try
    {
      return Format(sb, parts, formatType).ToString();
    }
    finally
    {
      StringBuilderPool.Return(sb);
    }
  }

  public StringBuilder Format(StringBuilder sb, INamedParts parts)
  {
    return Format(sb, parts, PartsFormatType.Default);
  }

  public StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType)
  {
    var items = GetItems(formatType);

    var dispatcher = Dispatcher;
    // With null parts, the dispatcher keeps whatever "default" parts it already holds.
    if (parts != null)
    {
      dispatcher.SetParts("default", parts);
    }

    _formatter.Format(dispatcher, items, sb, PunctuationHandler);
    // Strips the trailing run of spaces and commas, so "Smith, 1900, " becomes "Smith, 1900".
    RemoveTrailingComma(sb);
    return sb;
  }

  private static void RemoveTrailingComma(StringBuilder sb)
  {
    while (sb.Length > 0)
    {
      if (sb[^1] != ' ' && sb[^1] != ',')
      {
        return;
      }

      sb.Length--;
    }
  }

  private List<IEmitter> GetItems(PartsFormatType formatType)
  {
    // Must run before _formatter is used, because the formatter is created only here.
    if (!_isCompiled)
    {
      _isCompiled = true;
      _formatter = new Formatter();
      _fullTemplateItems = GetItems(FullTemplate, "full footnote");
      _shortTemplateItems = GetItems(ShortTemplate, "short footnote");
      _biblioTemplateItems = GetItems(BiblioTemplate, "bibliography");
    }

    // Any format type other than short footnote or bibliography, including Default, uses the full
    // template.
    return formatType switch
    {
      PartsFormatType.ShortFootnote => _shortTemplateItems,
      PartsFormatType.Bibliography => _biblioTemplateItems,
      _ => _fullTemplateItems,
    };
  }

  private List<IEmitter> GetItems(string template, string templateName)
  {
    if (string.IsNullOrEmpty(template))
    {
      // The static error list is shared by every instance and template, so it must not be changed
      // in place.
      return templateErrorItems;
    }

    try
    {
      var items = _parser.ParseFormat(template);

      if (_partMap is not null)
      {
        // Changes the parsed list in place, swapping in new EmitVariable items rather than editing
        // the existing ones.
        ResolvePartNameAliases(items);
      }

      return items;
    }
    catch (UnbalancedException ex)
    {
      log.Error($"Unbalanced {ex.Message} characters in {Name} template for {templateName}: '{template}'");
    }
    catch (UnsupportedException ex)
    {
      log.Error($"Unsupported {ex.Message} in {Name} template for {templateName}: '{template}'");
    }
    catch (Exception ex)
    {
      log.Error($"Error parsing {Name} template for {templateName} '{template}': {ex.Message}");
    }

    return templateErrorItems;
  }

  /// <summary>Replaces EmitVariable instances whose value matches a part map alias with the canonical name.</summary>
  private void ResolvePartNameAliases(List<IEmitter> items)
  {
    for (int i = 0; i < items.Count; i++)
    {
      if (items[i] is not EmitVariable emitVariable)
      {
        continue;
      }

      if (_partMap.ContainsKey(emitVariable.VariableText))
      {
        var canonicalName = _partMap.GetAlias(emitVariable.VariableText);
        if (!canonicalName.EqualsIgnoreCase(emitVariable.VariableText))
        {
          // A whole-text match is replaced, unless the canonical name differs only in letter case.
          items[i] = new EmitVariable(canonicalName);
        }
      }
      else
      {
        // Otherwise only the name before ':' is aliased and the format suffix is kept: if the map
        // gives "Author" for "auth", then "auth:upper" becomes "Author:upper".
        var (partName, partFormat, _) = emitVariable.VariableText.SplitAt(':');
        if (!string.IsNullOrEmpty(partName) && !string.IsNullOrEmpty(partFormat))
        {
          var canonicalName = _partMap.GetAlias(partName);
          if (!canonicalName.EqualsIgnoreCase(partName))
          {
            items[i] = new EmitVariable(canonicalName + ":" + partFormat);
          }
        }
      }
    }
  }

  private static readonly List<IEmitter> templateErrorItems = GetTemplateErrorItems();

  private static List<IEmitter> GetTemplateErrorItems()
  {
    int length = 2;
    var items = new List<IEmitter>(length);
    // SetCount sizes the list so that the span below can fill both slots directly.
    CollectionsMarshal.SetCount(items, length);
    var span = CollectionsMarshal.AsSpan(items);
    span[0] = new EmitText("<strong>Template Error</strong>");
    // The text is followed by an end emitter, matching the two-item layout the list was sized for.
    span[1] = new EmitEnd();
    return items;
  }
}
