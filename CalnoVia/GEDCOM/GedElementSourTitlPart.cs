/*
 * Stores the value under both _TITL and CitationValuePartName on the nearest named-parts ancestor,
 * and logs an error when no such ancestor exists.
 */
using System.Diagnostics;

using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementSourTitlPart {Tag,nq} {val,nq}")]
public class GedElementSourTitlPart : GedElementPart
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
            if (parent is IHasNamedParts hnp)
            {
                // The computed name is not used for storage and appears only in the log message.
                hnp.Parts["_TITL"] = value;
                hnp.Parts[CitationValuePartName] = value;
                break;
            }
            parent = parent.Parent;
        }
        if (parent is null)
        {
            log.Error(kNoParent, LineNumber.ToString("N0"), "Part", name);
        }
    }

    #endregion Methods 
}
