/*
 * Maps dotted or space-separated ancestor path patterns to result values and, given a node,
 * returns the value of the highest-scoring pattern. AddSelector parses a pattern into a chain of
 * segment selectors linked from leaf to root. It files the chain in a bucket keyed by the last
 * segment's name, or "*" for a trailing wildcard. Evaluate looks only in the node's own name
 * bucket and the "*" bucket, because a leaf can only match a node with its name or, for "*", any
 * node.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Utility;

public sealed class AncestorPathSelector<T>
    where T : class
{
    /// <summary>
    /// Bucket keys ignore case, matching the case-insensitive name test in the text selectors.
    /// </summary>
    private readonly Dictionary<string, PathSelectorList> selectors = new(StringComparer.OrdinalIgnoreCase);

    public void AddSelector(string pathExpression, T matchResult)
    {
        IAncestorPathNodeSelector leaf = ParsePathExpression(pathExpression);
        if (leaf == null)
        {
            return;
        }

        if (!selectors.TryGetValue(leaf.NodeName, out PathSelectorList? selectorList))
        {
            selectorList = new PathSelectorList();
            selectors.Add(leaf.NodeName, selectorList);
        }
        // Re-adding the same pattern text replaces its earlier entry and moves it to the end of
        // the bucket. This text comparison is case-sensitive, so "A.b" and "a.b" are kept as two
        // entries.
        selectorList.Remove(pathExpression);
        selectorList.Selectors.Add(new PathSelectorItem(leaf, pathExpression, matchResult));
    }

    private static IAncestorPathNodeSelector ParsePathExpression(string pathExpression)
    {
        IAncestorPathNodeSelector node = null;
        IAncestorPathNodeSelector leaf = null;
        // Each segment becomes the parent of the next, so "a.*.c" returns a selector for c whose
        // parent is "*", whose parent is a.
        foreach (string name in pathExpression.Split(['.', ' ']))
        {
            if (name == "*")
            {
                leaf = new AncestorPathNodeSelectorWildcard(node);
            }
            else 
            {
                leaf = new AncestorPathNodeSelectorText(node, name);
            }
            node = leaf;
        }
        return leaf;
    }

    public T Evaluate(IAncestorPathNode node)
    {
        return Evaluate(node, null);
    }

    [return: NotNullIfNotNull(nameof(defaultValue))]
    public T Evaluate(IAncestorPathNode node, T defaultValue)
    {
        // Returns defaultValue when neither the node's name bucket nor the wildcard bucket holds a
        // selector scoring above zero.
        T result = defaultValue;
        int bestMatchValue = 0;
        // node must not be null, since its name is read here. Only a strictly greater score
        // replaces the result, so ties keep the first hit: the name bucket beats "*", then earlier
        // entries win.
        foreach (string key in new[] { node.NodeName, "*" })
        {
            if (!selectors.TryGetValue(key, out PathSelectorList? pathSelectorList))
            {
                continue;
            }
            for (int index = 0; index < pathSelectorList.Selectors.Count; index++)
            {
                PathSelectorItem item = pathSelectorList.Selectors[index];
                int matchValue = item.Leaf.Evaluate(node);
                if (matchValue > bestMatchValue)
                {
                    bestMatchValue = matchValue;
                    result = item.MatchResult;
                }
            }
        }
        return result;
    }
    private sealed class PathSelectorItem
    {
        public PathSelectorItem(IAncestorPathNodeSelector leaf, string pathExpression, T matchResult)
        {
            Leaf = leaf;
            PathExpression = pathExpression;
            MatchResult = matchResult;
        }

        public IAncestorPathNodeSelector Leaf { get; }
        public string PathExpression { get; }
        public T MatchResult { get; }
    }
    private sealed class PathSelectorList
    {
        public PathSelectorList()
        {
            Selectors = [];
        }

        public List<PathSelectorItem> Selectors { get; }

        public void Remove(string pathExpression)
        {
            int existingIndex = -1;
            for (int index = 0; index < Selectors.Count; index++)
            {
                if (Selectors[index].PathExpression == pathExpression)
                    existingIndex = index;
            }
            if (existingIndex != -1)
            {
                Selectors.RemoveAt(existingIndex);
            }
        }
    }
}
