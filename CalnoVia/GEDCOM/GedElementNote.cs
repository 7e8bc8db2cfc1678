/*
 * Note record that gathers continuation text in a buffer until it is loaded. On load, the text is
 * converted, and top-level notes with an XRef are added to the note index. Deeper notes whose
 * value is a pointer are resolved through that index. While the buffer exists, Value reads and
 * writes go through it.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementNote {Tag,nq} {val,nq}")]
public class GedElementNote : GedElementRecord
{
    #region Fields (1) 

    /// <summary>
    /// Stays null until the first concatenation, and while it is set it holds the current text
    /// instead of val.
    /// </summary>
    private StringBuilder? sb;

    #endregion Fields 

    #region Methods (3) 

    // Public Methods (3) 

    public override void Loaded()
    {
        // The buffer is folded into val and dropped, so later edits go straight to val.
        if (sb is not null)
        {
            val = sb.ToString();
            sb = null;
        }

        Root.NoteTextConverter?.Convert(this);

        base.Loaded();
        // Only level-0 notes with an XRef are indexed, and nested pointer notes look them up later
        // in ResolveRecordPointer.
        if ((Level == 0) && (XRef.Length > 0))
        {
            Root.NoteIndex.AddRecord(this);
        }
    }

    public override void ResolveRecordPointer()
    {
        if ((Level > 0) && this.ValueIsPointer())
        {
            XRefRecord = Root.NoteIndex.GetRecord(this);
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
            // The buffer is seeded with the current val so earlier text is kept: "abc" followed by
            // ConcatenateToValue("def", true) gives "abc", a newline, then "def".
            sb = new StringBuilder(128);
            _ = sb.Append(val);
        }
        if (addNewLine)
        {
            _ = sb.AppendLine();
        }
        _ = sb.Append(text);
    }

    #endregion Methods 
}
