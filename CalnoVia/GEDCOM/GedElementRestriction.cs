/*
 * Removes the element from its parent when its value is "locked" in any case. Otherwise it retags
 * the element as RestrictedTag, which the name and person loads check for.
 */
using System.Diagnostics;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementRestriction {Tag,nq} {val,nq}")]
public class GedElementRestriction : GedElement
{
    #region Methods (1) 

    // Public Methods (1) 

    public override void Loaded()
    {
        if (val.Equals("locked", System.StringComparison.OrdinalIgnoreCase))
        {
            _ = Parent.RemoveChild(this, true);
        }
        else
        {
            Tag = RestrictedTag;
        }
    }

    #endregion Methods 
}
