/*
 * Place load. It stores the full text in @Full with line breaks turned into ", ", then reads the
 * place index, derives the ID, takes map coordinates and splits note parts.
 */
using System;
using System.Diagnostics;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementPlace {Tag,nq} {val,nq}")]
public class GedElementPlace : GedElementLocation
{
    #region Methods (1) 

    // Public Methods (1) 

    public override void Loaded()
    {
        if (val.IndexOf(Environment.NewLine) == -1)
        {
            Parts["@Full"] = val;
        }
        else
        {
            // "Leeds" and "England" on separate lines become "Leeds, England".
            Parts["@Full"] = val.Replace(Environment.NewLine, ", ");
        }

        EventPlaceIndex = GetPlaceIndex();
        GetID();
        GetMapLatLong();
        GetNoteParts();
    }

    #endregion Methods 
}
