/*
 * Normalises a sex value to "M", "F" or "U". A single letter in either case is upper-cased.
 * Anything else, including empty or longer values, is logged and replaced by "U".
 */
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementGender {Tag,nq} {val,nq}")]
public class GedElementGender : GedElement
{
    private static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");
    private const string kDefault = "U";
    private const string kValidGenders = "MmFfUu";
    private static readonly string[] genders = new string[]
    {
        "M", "M", "F", "F", "U", "U" // same order as above
    };

    public override void Loaded()
    {
        base.Loaded();
        // The index into kValidGenders selects the matching entry in genders. For example, "f" is
        // at index 3 and becomes "F".
        int i = val.Length == 1 ? kValidGenders.IndexOf(val[0]) : -1;
        if (i != -1 && i < genders.Length)
        {
            val = genders[i];
        }
        else
        {
            log.Error($"Line {LineNumber:N0}: Invalid {tag} value '{val}'");
            val = kDefault;
        }
    }
}
