/*
 * Presents a citation's named parts as a read-only lookup. A part missing from the citation itself
 * is taken from the citation's source. Only the string indexer and the Citation property do any
 * work. Every other interface member throws NotSupportedException, so callers can only read parts
 * by name.
 */
using CalnoVia.Utility;
using System.Collections;
using System.Text;
using CalnoVia.Text;

namespace CalnoVia.Genealogy;

public class CitationParts : INamedParts
{
    public CitationParts(Citation citation)
    {
        this.Citation = citation;
    }
    /// <summary>
    /// A part that is null or empty on the citation falls back to the source's value when a source
    /// exists. With no source, a null part becomes an empty string.
    /// </summary>
    public string this[string name] { get =>
            this.Citation.Parts[name].IsNullOrEmpty()
                    && this.Citation.Source != null
                    ? this.Citation.Source.Parts[name]
                    : this.Citation.Parts[name] ?? string.Empty; set => throw new NotSupportedException(); }
    public Citation Citation { get; set; }

    public int Count => throw new NotSupportedException();

    public IEnumerable<string> Keys => throw new NotSupportedException();

    public bool TryAdd(string name, string value)
    {
        throw new NotSupportedException();
    }
    public bool ContainsKey(string name)
    {
        throw new NotSupportedException();
    }

    public void CopyFrom(Dictionary<string, string> parts)
    {
        throw new NotSupportedException();
    }
    public void CopyFrom(INamedParts source)
    {
        throw new NotSupportedException();
    }

    public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
    {
        throw new NotSupportedException();
    }

    public StringBuilder Show(StringBuilder sb)
    {
        throw new NotSupportedException();
    }

    IEnumerator IEnumerable.GetEnumerator() =>
        throw new NotSupportedException();

}
