/*
 * Holds one numbered reference entry built from a source ID and citation text, and collects the
 * exhibits and external repository links attached to it over time.
 */
namespace CalnoVia.Genealogy;
using System;
using System.Collections.Generic;

public class CitationReference(int referenceNumber, int sourceID, string text) : IHasExhibits
{
    private readonly int _referenceNumber = referenceNumber;
    private readonly int _sourceID = sourceID;
    private readonly string _text = text;
    private Exhibits? _exhibits;
    private IList<string>? _externalLinks;

    public int ReferenceNumber => _referenceNumber;
    public int SourceID => _sourceID;
    public string Text => _text;

    public Exhibits? Exhibits { get => _exhibits; private set => _exhibits = value; }
    public IList<string>? ExternalLinks { get => _externalLinks; private set => _externalLinks = value; }

    /// <summary>
    /// Creates the exhibit collection on first use, then merges the given exhibits in through
    /// AddUnique.
    /// </summary>
    public void AddExhibits(Exhibits exhibits)
    {
        this.Exhibits ??= (new Exhibits());
        this.Exhibits.AddUnique(exhibits);
    }

    /// <summary>
    /// A link already held is ignored, so each link appears once, in the order first added.
    /// </summary>
    public void AddRepositoryLink(string link)
    {
        ExternalLinks ??= [];
        if (this.ExternalLinks.Contains(link))
        {
            return;
        }
        this.ExternalLinks.Add(link);
    }

}
