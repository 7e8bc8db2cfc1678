using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

/// <summary>
/// Class Exhibits.
/// </summary>
[DebuggerDisplay("{Count} Exhibits")]
public sealed class Exhibits : IReadOnlyList<Exhibit>
{
    #region Public Properties

    /// <summary>
    /// Gets or sets the <see cref="Exhibit"/> at the specified index.
    /// </summary>
    /// <value>
    /// The <see cref="Exhibit"/>.
    /// </value>
    public Exhibit this[int index]
    {
        [DebuggerStepThrough]
        get => _exhibits![index];
        set => _exhibits![index] = value;
    }

    #endregion

    private List<Exhibit>? _exhibits;

    #region Public Methods

    /// <summary>
    /// Adds the specified exhibit.
    /// </summary>
    /// <param name="exhibit">The exhibit.</param>
    /// <param name="referer">The referer.</param>
    public Exhibit Add(Exhibit exhibit, IHasExhibits? referer)
    {
        _exhibits ??= [];

        // Sequence is the position at the time of adding and breaks ties in CompareTo. Insert and
        // the bulk Add leave Sequence unchanged.
        exhibit.Sequence = _exhibits.Count;
        _exhibits.Add(exhibit);

        if (referer != null) {
            exhibit.AddReference(referer);
        }

        return exhibit;
    }

    /// <summary>
    /// Adds the exhibits to the list
    /// </summary>
    /// <param name="exhibits"></param>
    public void Add(Exhibits exhibits)
    {
        if (exhibits == null || exhibits.Count == 0) {
            return;
        }

        _exhibits ??= [];

        // Adds every item without setting Sequence or referers and without removing duplicates.
        _exhibits.AddRange(exhibits);
    }

    /// <summary>
    /// Adds the unique.
    /// </summary>
    /// <param name="exhibits"></param>
    public void AddUnique(Exhibits exhibits)
    {
        if (exhibits == null || exhibits.Count == 0) {
            return;
        }

        if (_exhibits == null) {
            // The first batch is copied as it is, so duplicates within that batch are not removed.
            _exhibits = exhibits.ToList();
            return;
        }

        for (var cntr = 0; cntr < exhibits.Count; ++cntr) {
            AddUnique(exhibits[cntr]);
        }
    }

    /// <summary>
    /// Adds the unique.
    /// </summary>
    /// <param name="exhibit"></param>
    public void AddUnique(Exhibit exhibit)
    {
        _exhibits ??= [];

        // find a match if there is a list
        for (var cntr = 0; cntr < _exhibits.Count; ++cntr) {
            // Duplicates are found with SameAs: same type, title, author, date, and the same path
            // for external exhibits. The first one added is kept.
            if (exhibit.SameAs(_exhibits[cntr])) {
                return; // we assume it's the same exhibit
            }
        }

        // it's new...add it
        _exhibits.Add(exhibit);
    }

    /// <summary>
    /// Gets the number of items in the list.
    /// </summary>
    public int Count
    {
        [DebuggerStepThrough]
        get => _exhibits?.Count ?? 0;
    }

    /// <summary>
    /// Sets the primary.
    /// </summary>
    /// <returns></returns>
    public void SetPrimary()
    {
        if (Count <= 0) {
            return;
        }

        // Find what primaries already exist
        // If exhibit's type already supplied, not a primary
        var existing = GetExistingPrimaries();

        // The existing flags are set first, so a type that already has an explicit primary gets no
        // Preferred exhibit. Otherwise the first suitable exhibit in list order becomes Preferred,
        // so sort the list first to choose by type, date and sequence.
        foreach (var exhibit in _exhibits!) {
            var exhibitTypeId = (int)exhibit.ExhibitType;

            if (existing[exhibitTypeId]) {
                continue;
            }

            // Set that this primary exists (or did, but now its a preferred)
            if (exhibit is { ExhibitType: ExhibitType.Image, IsPrimary: ExplicitBoolean.True }) {
                continue;
            }

            exhibit.IsPrimary = ExplicitBoolean.Preferred;
            existing[exhibitTypeId] = true;
        }
    }

    private bool[] GetExistingPrimaries()
    {
        // Indexed by the ExhibitType integer value, so every type value must be below 6 or the
        // lookup throws.
        var existing = new bool[6];

        if (_exhibits != null) {
            foreach (var exhibit in _exhibits) {
                var exhibitTypeId = (int)exhibit.ExhibitType;

                if (existing[exhibitTypeId]) {
                    continue;
                }

                if (exhibit.IsPrimary.IsTrue()) {
                    existing[exhibitTypeId] = true;
                }
            }
        }

        return existing;
    }

    /// <summary>
    /// Show all of the dataitems in the container
    /// </summary>
    internal void Show(StringBuilder sb, string caption, string prefix)
    {
        ShowInt(sb, caption, prefix);
    }

    public void Show(StringBuilder sb)
    {
        ShowInt(sb, string.Empty, string.Empty);
    }

    private void ShowInt(StringBuilder sb, string caption, string prefix)
    {
        if (_exhibits == null) {
            return;
        }

        if (_exhibits.Count < 1) {
            return;
        }

        sb.AppendLine()
          .Append($"{prefix}{_exhibits.Count} {caption} Exhibit{(_exhibits.Count != 1 ? "s" : "")}")
          .AppendLine();

        var ix = 0;
        foreach (var exhibit in _exhibits) {
            sb.AppendLine().Append($"{prefix}Exhibit {++ix}: ");
            exhibit.Show(sb);
        }
    }

    public IEnumerator<Exhibit> GetEnumerator()
    {
        return _exhibits == null ? Enumerable.Empty<Exhibit>().GetEnumerator() : _exhibits.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public int IndexOf(Exhibit item)
    {
        return _exhibits?.IndexOf(item) ?? -1;
    }

    public void Insert(int index, Exhibit item)
    {
        _exhibits ??= [];

        _exhibits.Insert(index, item);
    }

    public void RemoveAt(int index)
    {
        _exhibits?.RemoveAt(index);
    }

    public void Clear()
    {
        _exhibits?.Clear();
    }

    public bool Contains(Exhibit item)
    {
        return _exhibits?.Contains(item) ?? false;
    }

    public void CopyTo(Exhibit[] array, int arrayIndex)
    {
        _exhibits?.CopyTo(array, arrayIndex);
    }

    public bool Remove(Exhibit item)
    {
        return _exhibits?.Remove(item) ?? false;
    }

    public void Sort()
    {
        // Uses Exhibit.CompareTo: type first, then date, then sequence.
        _exhibits?.Sort();
    }

    public void Sort(Comparison<Exhibit> comparison)
    {
        if (_exhibits is not { Count: > 0 }) {
            return;
        }

        _exhibits.Sort(comparison);
    }
    #endregion
}
