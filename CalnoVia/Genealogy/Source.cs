/*
 * Represents a source with an id, named parts, exhibits and an optional repository, and formats
 * its parts as text through an IPartsFormat. Its own formatter is the shared StandardFormatter
 * unless a custom one is assigned. The Format overloads let a caller pass another formatter for
 * one call. FormatCustom lets a custom formatter take precedence and first feeds it the
 * repository's parts.
 */
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

public sealed class Source : IHasNamedParts, IHasExhibits
{
    public Source(int id)
    {
        ID = id;
        Exhibits = new Exhibits();
        formatter = StandardFormatter;
        _parts = new NamedParts();
    }

    public int ID { get; private set; }
    
    public INamedParts Parts => _parts;
    
    public IPartsFormat Formatter
    {
        get => formatter;
        // Assigning null restores StandardFormatter, so formatter is never null.
        // HasCustomFormatter, a reference comparison, stays false unless a different instance is
        // assigned.
        set
        {
            if (value != null)
            {
                formatter = value;
            }
            else
            {
                formatter = StandardFormatter;
            }
        }
    }

    public bool HasCustomFormatter => formatter != StandardFormatter;

    public Repository Repository { get; set; }

    public Exhibits Exhibits { get; private set; }

    public static readonly IPartsFormat StandardFormatter = new FormatSourceStandard();

    public string Format(IPartsFormat? sourceFormatter = null,
        PartsFormatType partsFormatType = PartsFormatType.Parts | PartsFormatType.NoParens)
    {
        // The pooled builder's content is turned into a string before the builder is returned to
        // the pool.
        var sb = StringBuilderPool.Get();
        try
        {
            var sbOut = FormatInt(sb, sourceFormatter, partsFormatType);
            return sbOut.ToString();
        }
        finally
        {
            StringBuilderPool.Return(sb);
        }
    }

    public StringBuilder Format(StringBuilder sb, IPartsFormat? sourceFormatter = null,
        PartsFormatType partsFormatType = PartsFormatType.Parts | PartsFormatType.NoParens) =>
        FormatInt(sb, sourceFormatter, partsFormatType);
    
    /// <summary>
    /// A non-null argument overrides the source's own formatter for this call only.
    /// </summary>
    private StringBuilder FormatInt(StringBuilder sb, IPartsFormat? sourceFormatter, PartsFormatType partsFormatType)
    {
        return sourceFormatter == null
            ? formatter.Format(sb, _parts, partsFormatType)
            : sourceFormatter.Format(sb, _parts, partsFormatType);
    }
    
    /// <summary>
    /// A custom formatter takes precedence over the argument. For a FormatSourceWithTemplate, the
    /// "Repository" parts are set on every call, null when there is no repository, so parts from an
    /// earlier source do not remain in its dispatcher. Without a custom formatter, the argument or
    /// StandardFormatter is used.
    /// </summary>
    public StringBuilder FormatCustom(StringBuilder sb, IPartsFormat sourceFormatter, PartsFormatType partsFormatType)
    {
        if (HasCustomFormatter)
        {
            if (formatter is FormatSourceWithTemplate customFormatter)
            {
                if (Repository?.Parts != null)
                {
                    customFormatter.Dispatcher.SetParts("Repository", Repository.Parts);
                }
                else
                {
                    customFormatter.Dispatcher.SetParts("Repository", null);
                }
            }
            return formatter.Format(sb, _parts, partsFormatType);
        }

        return sourceFormatter == null
            ? StandardFormatter.Format(sb, _parts, partsFormatType)
            : sourceFormatter.Format(sb, _parts, partsFormatType);
    }

    public override string ToString()
    {
        return Format();
    }
    
    public string GetContextString() => $"Source {ID}";
    
    /// <summary>
    /// Writes a space, the formatted parts and a line break, then the exhibits and, if present, the
    /// repository.
    /// </summary>
    public void Show(StringBuilder sb)
    {
        sb.Append(' ');
        Format(sb).AppendLine();
        Exhibits.Show(sb, "Source", "  ");
        Repository?.Show(sb);
    }

    private readonly NamedParts _parts;
    private IPartsFormat formatter;
}
