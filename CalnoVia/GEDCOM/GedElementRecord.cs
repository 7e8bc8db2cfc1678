/*
 * Base for records, holding its own ID (starting at -1), its XRef and its resolved record.
 * CopyProperties also copies the XRef from the source line.
 */
using System.Diagnostics;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementRecord {Tag,nq} {val,nq}")]
public class GedElementRecord : GedElement
{
    #region Methods (1) 

    // Public Methods (1) 

    public override void CopyProperties(GedLine gedLine)
    {
        base.CopyProperties(gedLine);
        XRef = gedLine.XRef;
    }

    #endregion Methods 

    #region Properties (3) 

    public override int ID { get; set; } = -1;

    public override string XRef { get; set; } = string.Empty;

    public override GedElement? XRefRecord { get; set; } = null;

    #endregion Properties 
}
