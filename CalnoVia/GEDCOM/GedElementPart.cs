/*
 * Base for elements whose text becomes a named entry on an ancestor. Continuation lines collect in
 * a buffer. On load, the text is trimmed, named, converted, passed through the AdjustValue hook
 * and handed to AddPartToParent, after which citations move to the parent. The name comes from a
 * preset _name, then the rule's "name" attribute, then the tag. The default AddPartToParent walks
 * up to the nearest ancestor with named parts, and subclasses override it to redirect or combine
 * values. For NOTE pointers, ResolveRecordPointer swaps in the referenced note's text.
 */
using System;
using System.Diagnostics;
using System.Text;

using CalnoVia.Html;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementPart {Tag,nq} {val,nq}")]
public class GedElementPart : GedElement
{
    #region Fields (2) 

    protected const string
        kNoParent = "Line {0}: No appropriate parent for {1} item '{2}'";
    /// <summary>
    /// Subclasses may set this before calling the base load, which then keeps it instead of the
    /// attribute or the tag.
    /// </summary>
    protected string _name = string.Empty;
    private StringBuilder? sb;
    private static readonly ILogger
        log = LogManager.GetLogger("GEDCOM.File");

    #endregion Fields 

    #region Methods (9) 

    // Public Methods (6) 

    public override bool AddToParent() => false;

    public override void Loaded()
    {
        if (sb is not null)
        {
            val = sb.ToString();
            sb = null;
        }

        // Leading characters are trimmed using the root's character set, while trailing trimming
        // removes only whitespace.
        val = val.TrimStart(Root.TrimStartChars);
        val = val.TrimEnd();


        if (string.IsNullOrEmpty(_name))
        {
            _name = Rule.Attributes["name"];
        }
        if (string.IsNullOrEmpty(_name))
        {
            _name = tag;
        }

        Root.NoteTextConverter?.Convert(this);

        // AdjustValue runs after note text conversion, so overrides such as email or URL handling
        // see the converted text.
        val = AdjustValue(val);
        AddPartToParent(_name, val);
        MoveCitationsToParent(null);
    }

    protected virtual string AdjustValue(string value) => value;

    public override void ResolveRecordPointer()
    {
        // Only NOTE tags below level 0 whose value is a pointer are resolved, and if no note is
        // found the value stays unchanged.
        if (tag.EqualsIgnoreCase("NOTE") && (Level > 0) && this.ValueIsPointer())
        {
            GedElementNote? note = Root.NoteIndex.GetRecord(this);
            if (note is not null)
            {
                val = note.Value;
            }
        }
    }

    public override string Value
    {
        get => sb is not null ? sb.ToString() : val;
        set
        {
            if (sb is not null)
            {
                _ = sb.Clear();
                _ = sb.Append(value);
            }
            else
            {
                val = value;
            }
        }
    }

    public override void ConcatenateToValue(string text, bool addNewLine = false)
    {
        if (sb is null)
        {
            sb = new StringBuilder(1024);
            _ = sb.Append(val);
        }
        if (addNewLine)
        {
            _ = sb.AppendLine();
        }
        _ = sb.Append(text);
    }

    // Protected Methods (3) 

    protected virtual void AddPartToParent(string name, string value)
    {
        // Only the text "true", in any case, turns on the numbered-name handling.
        bool multiple = Rule.Attributes["multiple"].Equals("true", StringComparison.OrdinalIgnoreCase);

        GedElement? parent = Parent;
        while (parent is not null)
        {
            if (parent is IHasNamedParts hnp)
            {
                if (!multiple)
                {
                    // Without "multiple", a repeated name overwrites the earlier value.
                    hnp.Parts[name] = value;
                }
                else
                {
                    // With "multiple", the first value takes the plain name, and later ones get a
                    // numbered name from GetNextName.
                    if (!hnp.Parts.TryAdd(name, value))
                    {
                        name = GetNextName(hnp.Parts, name);
                        hnp.Parts[name] = value;
                    }
                }
                break;
            }
            parent = parent.Parent;
        }
        if (parent is null)
        {
            log.Error(kNoParent, LineNumber.ToString("N0"), "Part", name);
        }
    }

    private static string GetNextName(INamedParts parts, string prefix)
    {
        int hpn = parts.GetHighestPartNumber(prefix);
        // If GetHighestPartNumber returns 2 for "Note", the new name is "Note3". A result of 0
        // returns the prefix itself, so the value overwrites the existing entry.
        return (hpn == 0) ? prefix : (prefix + (hpn + 1).ToString());
    }

    #endregion Methods 
}
