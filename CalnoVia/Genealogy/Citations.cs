/*
 * A list of citations whose backing List is created only when an item is first added, inserted or
 * set, so an empty instance holds no list. Until then, reads, searches and removals return the
 * empty result or do nothing. The empty results are a zero count, -1, false and an empty
 * enumeration.
 */
using System.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

[System.Diagnostics.DebuggerDisplay("{_citations.Count} Citations")]
public sealed class Citations : IList<Citation>
{
    private List<Citation>? _citations = null;

    public bool IsReadOnly => false;

    public Citation this[int index]
    {
        get => this._citations![index];
        set
        {
            this._citations ??= new List<Citation>();
            this._citations[index] = value;
        }
    }
    /// <summary>
    /// Returns the citation it was given, so a caller can add it and keep using it in one
    /// expression.
    /// </summary>
    public Citation Add(Citation citation)
    {
        this._citations ??= new List<Citation>();
        this._citations.Add(citation);
        return citation;
    }

    void ICollection<Citation>.Add(Citation item)
    {
        this._citations ??= new List<Citation>();
        this._citations.Add(item);
    }

    /// <summary>
    /// Appends the other collection's citations in its enumeration order. Even an empty source
    /// causes this list to be allocated.
    /// </summary>
    public void Add(Citations sourceCitations)
    {
        this._citations ??= new List<Citation>();
        foreach (Citation sourceCitation in sourceCitations)
        {
            this._citations.Add(sourceCitation);
        }
    }

    public int Count => this._citations != null ? this._citations.Count : 0;

    /// <summary>
    /// Writes each citation after a marker numbered from 1, such as " C#1:", and passes the
    /// optional formatter through. Writes nothing when no list exists.
    /// </summary>
    public void Show(StringBuilder sb, IPartsFormat? citationFormatter = null)
    {
        if (this._citations == null)
        {
            return;
        }
        int index = 0;
        foreach (Citation citation in this._citations)
        {
            sb.Append($" C#{++index}:");
            citation.Show(sb, citationFormatter);
        }
    }

    public IEnumerator<Citation> GetEnumerator()
    {
        if (this._citations == null)
        {
            return Enumerable.Empty<Citation>().GetEnumerator();
        }
        return this._citations.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

    public int IndexOf(Citation item)
    {
        if (this._citations == null)
        {
            return -1;
        }
        return this._citations.IndexOf(item);
    }

    public void Insert(int index, Citation item)
    {
        this._citations ??= new List<Citation>();
        this._citations.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
        if (this._citations == null)
        {
            return;
        }
        this._citations.RemoveAt(index);
    }

    public void Clear()
    {
        if (this._citations == null)
        {
            return;
        }
        this._citations.Clear();
    }

    public bool Contains(Citation item)
    {
        if (this._citations == null)
        {
            return false;
        }
        return this._citations.Contains(item);
    }

    public void CopyTo(Citation[] array, int arrayIndex)
    {
        this._citations?.CopyTo(array, arrayIndex);
    }

    public bool Remove(Citation item)
    {
        if (this._citations == null)
        {
            return false;
        }
        return this._citations.Remove(item);
    }

    /// <summary>
    /// Sorts in place by ascending Sequence, and does nothing when no list exists.
    /// </summary>
    public void SortBySequence()
    {
        this._citations?.Sort(this.BySequence);
    }

    /// <summary>
    /// The difference orders the citations by Sequence: for example, sequences 3 and 5 give -2, so
    /// 3 sorts first.
    /// </summary>
    private int BySequence(Citation x, Citation y)
    {
        return x.Sequence - y.Sequence;
    }
}
