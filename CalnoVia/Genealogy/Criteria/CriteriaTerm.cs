using System.Text;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Criteria;

/// <summary>
/// Base class for any part of a filter tree.
/// </summary>
public abstract class CriteriaTerm
{
    /// <summary>
    /// Each indent level is one tab, so depth 2 yields two tabs before the text.
    /// </summary>
    protected const string kExplainPrefix = "\t";

    protected string? _itemTitle;

    /// <summary>
    /// Evaluate a person
    /// </summary>
    /// <param name="person">Person to evaluate</param>
    /// <returns>True if the criteria is met</returns>
    public virtual bool Evaluate(Person person)
    {
        // The base accepts nothing; a subclass that does not override this overload never matches
        // a person.
        return false;
    }

    /// <summary>
    /// Evaluate a person's tag
    /// </summary>
    /// <param name="person">Person to evaluate</param>
    /// <param name="tag">Tag to evaluate</param>
    /// <returns>True if criteria is met</returns>
    public virtual bool Evaluate(Person person, Tag tag)
    {
        // Tag evaluation also defaults to false, so tag filters only pass where a subclass
        // overrides this overload.
        return false;
    }

    /// <summary>
    /// Evaluate a citation
    /// </summary>
    /// <param name="citation">Citation to evaluate</param>
    /// <returns>True if criteria is met</returns>
    public virtual bool Evaluate(Citation citation)
    {
        return false;
    }

    /// <summary>
    /// Create an explanation of how the criteria works
    /// </summary>
    /// <param name="sb">Builder to store the explanation in</param>
    /// <param name="depth">Indentation depth</param>
    public virtual void Explain(StringBuilder sb, int depth)
    {
        // A null or empty title writes nothing, leaving only whatever a subclass appends.
        if (!string.IsNullOrEmpty(_itemTitle))
        {
            AppendPrefix(sb, depth).AppendLine(_itemTitle);
        }
    }

    /// <summary>
    /// Set the title used when Explain() is called
    /// </summary>
    /// <param name="prefix">Prefix used if title doesn't already use it</param>
    /// <param name="title">Title for this item</param>
    protected void SetItemTitle(string prefix, string title)
    {
        // The case-insensitive prefix check keeps titles from doubling, e.g. "ancestor of: Smith"
        // stays as is while "Smith" becomes "Ancestor of: Smith".
        if (title.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
        {
            _itemTitle = title;
        }
        else
        {
            _itemTitle = prefix + ": " + title;
        }
    }

    /// <summary>
    /// Prepend the standard indentation
    /// </summary>
    /// <param name="sb">The StringBuilder to modify</param>
    /// <param name="depth">Number of indents</param>
    /// <returns>sb</returns>
    public static StringBuilder AppendPrefix(StringBuilder sb, int depth)
    {
        // Appends the tab depth times; depth 0 appends nothing.
        return sb.AppendRepeat(kExplainPrefix, depth);
    }
}
