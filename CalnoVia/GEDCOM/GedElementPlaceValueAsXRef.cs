/*
 * Place whose value is used as a key into the place index below level 0. A match sets XRefRecord
 * and copies its ID, while a miss leaves the ID unchanged.
 */
using System.Diagnostics;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementPlaceValueAsXRef {Tag,nq} {val,nq}")]
public class GedElementPlaceValueAsXRef : GedElementPlace
{
    #region Methods (1) 

    // Public Methods (1) 

    public override void ResolveRecordPointer()
    {
        if (Level > 0)
        {
            XRefRecord = Root.PlaceIndex.GetRecord(val);
            if (XRefRecord is not null)
            {
                ID = XRefRecord.ID;
            }
        }
    }

    #endregion Methods 
}
