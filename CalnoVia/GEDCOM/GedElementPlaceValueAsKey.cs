/*
 * Place record that uses its own value as its XRef before loading, so it is indexed under its
 * text. The listing hides that key.
 */
using System.Diagnostics;
using System.Text;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementPlaceValueAsKey {Tag,nq} {val,nq}")]
public class GedElementPlaceValueAsKey : GedElementPlaceRecord
{
    #region Methods (2) 

    // Public Methods (1) 

    public override void Loaded()
    {
        XRef = val;
        base.Loaded();
    }
    protected override void WriteListingEntry(StringBuilder sb, int depth)
    {
        string
            sv = XRef;
        // The XRef is blanked only for the base listing and put back afterwards.
        XRef = string.Empty;
        base.WriteListingEntry(sb, depth);
        XRef = sv;
    }

    #endregion Methods 
}
