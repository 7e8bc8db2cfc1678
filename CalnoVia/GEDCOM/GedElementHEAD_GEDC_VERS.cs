/*
 * Checks HEAD.GEDC.VERS with exact, case-sensitive string comparison. "5.5" is accepted with an
 * info message, "5.5.1" passes silently, and anything else is logged as an error.
 */
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementHEAD_GEDC_VERS {Tag,nq} {val,nq}")]
public class GedElementHEAD_GEDC_VERS : GedElement
{
    private static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");

    public override void Loaded()
    {
        base.Loaded();
        if (val == "5.5")
        {
            log.Info($"Line {LineNumber:N0}: HEAD.GEDC.VERS is 5.5, but reader allows 5.5.1 tags");
        }
        else if (val != "5.5.1")
        {
            log.Error($"Line {LineNumber:N0}: Invalid HEAD.GEDC.VERS value '{val}'");
        }
    }
}
