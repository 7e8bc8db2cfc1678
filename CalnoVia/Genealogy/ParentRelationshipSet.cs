/*
 * Turns per-relationship label strings into sets of six kinship labels. Each ParentRelationshipSet
 * splits a "||"-separated string by position into father, mother, parent, son, daughter and child
 * labels. ParentRelationshipSets builds one set for each canonical key in
 * ParentRelationshipKey.Keys from the properties entry "strings-parent-relationships.<key>" and
 * stores the sets case-insensitively. On lookup it falls back to an optional default set.
 */
using CalnoVia.Properties;
using System;
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Genealogy;

public class ParentRelationshipSet
{
    /// <summary>
    /// Positions within the split label string; kLabelCount is the number of labels read.
    /// </summary>
    const int kFather = 0;
    const int kMother = 1;
    const int kParent = 2;
    const int kSon = 3;
    const int kDaughter = 4;
    const int kChild = 5;
    const int kLabelCount = 6;

    public ParentRelationshipSet(string labelChoices)
    {
        // Example: "father || mother || parent" yields three trimmed labels, and the son, daughter
        // and child labels stay empty. Segments past the sixth are ignored.
        var choices = labelChoices.Split("||");

        var labels = new string[kLabelCount];

        for (int i = 0; i < kLabelCount; ++i)
        {
            if (i < choices.Length)
            {
                labels[i] = choices[i].Trim();
            }
            else
            {
                labels[i] = string.Empty;
            }
        }

        Child = labels[kChild];
        Daughter = labels[kDaughter];
        Father = labels[kFather];
        Mother = labels[kMother];
        Parent = labels[kParent];
        Son = labels[kSon];
    }

    public string Child { get; }
    public string Daughter { get; }
    public string Father { get; }
    public string Mother { get; }
    public string Parent { get; }
    public string Son { get; }
}

public class ParentRelationshipSets : System.Collections.Generic.IEnumerable<ParentRelationshipSet>
{
    private readonly System.Collections.Generic.Dictionary<string, ParentRelationshipSet> _sets;

    private ParentRelationshipSet? _defaultSet;

    public ParentRelationshipSets(PropertiesContext context)
    {
        _sets = new System.Collections.Generic.Dictionary<string, ParentRelationshipSet>(StringComparer.OrdinalIgnoreCase);

        foreach (var key in ParentRelationshipKey.Keys)
        {
            AddSet(context, key);
        }
    }

    public void AddDefaultSet(string labels)
    {
        _defaultSet = new ParentRelationshipSet(labels);
    }

    private void AddSet(PropertiesContext context, string key)
    {
        var set = new ParentRelationshipSet(context.GetStringsValue($"strings-parent-relationships.{key}"));

        // Keys are distinct canonical values, so Add does not meet a duplicate here.
        _sets.Add(key, set);
    }

    public System.Collections.Generic.IEnumerator<ParentRelationshipSet> GetEnumerator()
    {
        return _sets.Values.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _sets.Values.GetEnumerator();
    }

    public bool TryGetValue(string key, [MaybeNullWhen(false)] out ParentRelationshipSet set)
    {
        if (_sets.TryGetValue(key, out set))
        {
            return true;
        }

        // Any key without its own set gets the default set. The call fails only when AddDefaultSet
        // has not been called.
        set = _defaultSet;

        return _defaultSet != null;
    }
}
