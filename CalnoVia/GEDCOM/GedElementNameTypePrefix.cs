/*
 * Prefixes the value with "name-" before the base load, so "birth" becomes "name-birth".
 */
using System.Diagnostics;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementNameTypePrefix {Tag,nq} {val,nq}")]
public class GedElementNameTypePrefix : GedElement
{
    #region Methods (1) 

    // Public Methods (1) 

    public override void Loaded()
    {
        val = "name-" + val;
        base.Loaded();
    }

    #endregion Methods 
}
