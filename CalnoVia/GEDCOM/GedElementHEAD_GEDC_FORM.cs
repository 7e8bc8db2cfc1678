/*
 * Checks that HEAD.GEDC.FORM is LINEAGE-LINKED, ignoring case. A mismatch is only logged as an
 * error and the value is kept.
 */
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementHEAD_GEDC_FORM {Tag,nq} {val,nq}")]
public class GedElementHEAD_GEDC_FORM : GedElement
{
    private static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");

    public override void Loaded()
    {
        base.Loaded();
        if (!val.EqualsIgnoreCase("LINEAGE-LINKED"))
        {
            log.Error($"Line {LineNumber:N0}: Invalid HEAD.GEDC.FORM value '{val}'");
        }
    }
}
