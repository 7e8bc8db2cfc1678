/*
 * Reads the LATI and LONG child values into numeric coordinates once the base load has run.
 */
using System.Diagnostics;

using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementMap {Tag,nq} {val,nq}")]
public class GedElementMap : GedElement
{
    #region Properties (2) 

    public double Latitude { get; protected set; }
    public double Longitude { get; protected set; }

    #endregion Properties 

    #region Methods (3) 

    // Public Methods (1) 

    public override void Loaded()
    {
        base.Loaded();
        Latitude = GetCoordinate("LATI");
        Longitude = GetCoordinate("LONG");
    }
    // Private Methods (1) 

    double GetCoordinate(string element)
    {
        // The TryParseCoordinate result is ignored, so whatever the method leaves in the out value
        // is returned for unparsable or missing input.
        _ = GeoCoordinate.TryParseCoordinate(GetSingleChildValue(element), out double lc);
        return lc;
    }

    #endregion Methods 
}
