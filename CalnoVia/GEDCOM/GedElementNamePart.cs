/*
 * Name part that writes its name and value into the nearest ancestor holding name parts, and logs
 * an error with the line number when no such ancestor exists.
 */
using System.Diagnostics;

using CalnoVia.Genealogy;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementNamePart {Tag,nq} {val,nq}")]
public class GedElementNamePart : GedElementPart
{
    #region Fields (1) 

    private static readonly ILogger
        log = LogManager.GetLogger("GEDCOM.File");

    #endregion Fields 

    #region Methods (1) 

    // Protected Methods (1) 

    protected override void AddPartToParent(string name, string value)
    {
        GedElement? parent = Parent;
        while (parent is not null)
        {
            if (parent is IGenNameParts hnp)
            {
                // Assignment overwrites any existing entry with the same name, so a repeated piece
                // replaces the earlier one.
                hnp.NameParts[name] = value;
                break;
            }
            parent = parent.Parent;
        }
        if (parent is null)
        {
            log.Error(kNoParent, LineNumber.ToString("N0"), "NamePart", name);
        }
    }

    #endregion Methods 
}
