/*
 * Place record whose XRef comes from the child named by the "value-element" attribute. The XRef is
 * set before loading so the index registration uses it.
 */
using System.Diagnostics;
using System.Text;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementPlaceSubrecordAsPointer {Tag,nq} {val,nq}")]
public class GedElementPlaceSubrecordAsPointer : GedElementPlaceRecord
{
    #region Methods (2) 

    // Public Methods (1) 

    public override void Loaded()
    {
        XRef = GetSingleChildValue(Rule.Attributes["value-element"]);
        base.Loaded();
    }

    protected override void WriteListingEntry(StringBuilder sb, int depth)
    {
        string
            sv = XRef;
        // The XRef is blanked while the base listing runs and then restored, so the stored key is
        // unaffected.
        XRef = string.Empty;
        base.WriteListingEntry(sb, depth);
        XRef = sv;
    }

    #endregion Methods 
}
