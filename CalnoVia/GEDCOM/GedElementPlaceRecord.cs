/*
 * Place that, after the place load, adds itself to the root place index when at level 0 or 1. It
 * keeps its own XRef, which starts empty.
 */
using System.Diagnostics;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementPlaceRecord {Tag,nq} {val,nq}")]
public class GedElementPlaceRecord : GedElementPlace
{
    #region Methods (1) 

    // Public Methods (1) 

    public override void Loaded()
    {
        base.Loaded();
        if (Level <= 1)
        {
            Root.PlaceIndex.AddRecord(this);
        }
    }

    #endregion Methods 

    #region Properties (1) 

    public override string XRef { get; set; } = string.Empty;

    #endregion Properties 
}
