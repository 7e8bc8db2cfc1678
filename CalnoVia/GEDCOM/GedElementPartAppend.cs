/*
 * Part that adds its value to an existing entry on the nearest named-parts ancestor, separated by
 * a newline, instead of replacing it.
 */
using System;
using System.Diagnostics;

using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementPartAppend {Tag,nq} {val,nq}")]
public class GedElementPartAppend : GedElementPart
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
                string
                    p = hnp.Parts[name];
                // An empty or missing entry takes the value as is. Otherwise "Line A" plus "Line
                // B" becomes "Line A", a newline, then "Line B".
                if (string.IsNullOrEmpty(p))
                {
                    hnp.Parts[name] = value;
                }
                else
                {
                    hnp.Parts[name] = p + Environment.NewLine + value;
                }
                break;
            }
            parent = parent.Parent;
        }
        // The walk ends with a null parent only when no ancestor has named parts.
        if (parent is null)
        {
            log.Error(kNoParent, LineNumber.ToString("N0"), "NamePart", name);
        }
    }

    #endregion Methods 
}
