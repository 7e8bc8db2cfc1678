/*
 * Numbers reference entries so that identical citations share one number. Each distinct pair of
 * source ID and text gets the next number, starting at 1. A later addition of the same pair
 * returns that number and adds any exhibits and repository link to the existing entry. Source IDs
 * seen along the way are recorded separately, so callers can ask whether a source was cited. Clear
 * empties both collections, so numbering restarts at 1.
 */
using CalnoVia.Text;

namespace CalnoVia.Genealogy;

[System.Diagnostics.DebuggerDisplay("Count = {Count}")]
public class CitationReferences
{
    /// <summary>
    /// Marks a reference with no source; this value is never recorded in the source set.
    /// </summary>
    public const int kNoSource = -1;

    private readonly List<CitationRepository> _citationRepositories;
    private readonly Dictionary<string, CitationReference> _references;
    private readonly Dictionary<int, int> _sources;
    private int _setNumber = 0;

    public CitationReferences(List<CitationRepository> citationRepositories)
    {
        this._citationRepositories = citationRepositories;
        // Keys compare ignoring case, so texts that differ only in letter case map to the same
        // reference.
        this._references = new Dictionary<string, CitationReference>(StringComparer.OrdinalIgnoreCase);
        this._sources = [];
        this.SetNumber = 0;
    }

    public int Count => this._references.Count;
    public int SetNumber { get => this._setNumber; set => this._setNumber = value; }

    public void Clear()
    {
        this._references.Clear();
        this._sources.Clear();
    }

    public int AddReference(Citation citation, string text)
    {
        int sourceID = kNoSource;
        if (citation.Source != null)
        {
            sourceID = citation.Source.ID;
        }

        if (sourceID != kNoSource)
        {
            this.AddSourceReferenceIfNew(sourceID);
        }

        return this.AddOrFindCitationReference(sourceID, text, citation.Exhibits, this.GetExternalLink(citation));
    }

    /// <summary>
    /// Returns an empty string when the citation has no href part. Otherwise it asks the
    /// repositories, in list order, for a link built from the href part and the citation's own
    /// parts.
    /// </summary>
    private string GetExternalLink(Citation citation)
    {
        if (citation.HrefPart.IsNullOrEmpty())
        {
            return string.Empty;
        }
        return this._citationRepositories.GetLink(citation, citation.Parts);
    }

    public int AddReference(int sourceID, string text)
    {
        if (sourceID != kNoSource)
        {
            this.AddSourceReferenceIfNew(sourceID);
        }

        return this.AddOrFindCitationReference(sourceID, text);
    }

    public int AddReference(string text)
    {
        return this.AddOrFindCitationReference(kNoSource, text);
    }

    /// <summary>
    /// Copies the references out and sorts them by number, which is the order in which they were
    /// first added.
    /// </summary>
    public List<CitationReference> GetReferences()
    {
        var list = new List<CitationReference>(this._references.Count);
        foreach (KeyValuePair<string, CitationReference> kvp in this._references)
        {
            list.Add(kvp.Value);
        }

        list.Sort(new Comparison<CitationReference>((CitationReference x, CitationReference y) =>
            x.ReferenceNumber.CompareTo(y.ReferenceNumber)));

        return list;
    }

    private int AddOrFindCitationReference(int sourceID, string text)
    {
        return this.AddOrFindCitationReference(sourceID, text, null, null);
    }

    private int AddOrFindCitationReference(int sourceID, string text, Exhibits? exhibits, string? link)
    {
        var key = GetCitationReferenceKey(sourceID, text);
        if (!this._references.TryGetValue(key, out CitationReference? citationReference))
        {
            // A new number is one more than the current count, so with three references held the
            // next new one gets 4.
            citationReference = new CitationReference(this._references.Count + 1, sourceID, text);
            this._references.Add(key, citationReference);
        }

        if (exhibits != null)
        {
            citationReference.AddExhibits(exhibits);
        }

        if (!link.IsNullOrEmpty())
        {
            citationReference.AddRepositoryLink(link!);
        }

        return citationReference.ReferenceNumber;
    }

    public bool ContainsReference(int sourceID, string text)
    {
        string key = GetCitationReferenceKey(sourceID, text);
        return this._references.ContainsKey(key);
    }

    /// <summary>
    /// The source ID is zero-padded to six digits ahead of the text, so ID 42 with text p. 3 gives
    /// 000042p. 3, and kNoSource gives the prefix -000001.
    /// </summary>
    private static string GetCitationReferenceKey(int sourceID, string text)
    {
        return sourceID.ToString("000000") + text;
    }

    private void AddSourceReferenceIfNew(int sourceID)
    {
        this._sources.TryAdd(sourceID, sourceID);
    }

    public bool ContainsSource(int sourceID)
    {
        return this._sources.ContainsKey(sourceID);
    }
}
