/*
 * Converts a multimedia FORM value into an ExhibitType, through ExhibitTypeMap when loaded, for
 * GedElementExhibit to read. An unrecognised format is logged as an error and leaves the type
 * Unknown. A recognised but non-standard one only draws a warning.
 */
using CalnoVia.Genealogy;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementExhibitFormat {Tag,nq} {val,nq}")]
public class GedElementExhibitFormat : GedElement
{
    private static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");
    public ExhibitType ExhibitType { get; protected set; }

    public override void Loaded()
    {
        base.Loaded();
        SetExhibitType();
    }

    private void SetExhibitType()
    {
        ExhibitTypeMapItem item = ExhibitTypeMap.GetExhibitTypeMapItem(val);
        ExhibitType = item.ExhibitType;
        // Unknown is kept as the type, and GedElementExhibit then ignores it when choosing a type.
        if (ExhibitType == ExhibitType.Unknown)
        {
            log.Error($"Line {LineNumber:N0}: Unrecognized multimedia format '{val}'");
        }
        else if (!item.IsStandard)
        {
            log.Warn($"Line {LineNumber:N0}: Non-standard multimedia format '{val}'");
        }
    }
}
