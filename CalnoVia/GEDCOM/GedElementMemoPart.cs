/*
 * Routes a memo part's name and value to the nearest ancestor that holds memo parts, skipping
 * ancestors that only have general named parts. If no such ancestor exists, it logs an error with
 * the line number. A name already present gets a numeric suffix so the earlier entry is kept.
 */
using System.Diagnostics;

using CalnoVia.Genealogy;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementMemoPart {Tag,nq} {val,nq}")]
public class GedElementMemoPart : GedElementPart
{
    #region Fields (1) 

    private static readonly ILogger
        log = LogManager.GetLogger("GEDCOM.File");

    #endregion Fields 

    #region Methods (2) 

    // Protected Methods (1) 

    protected override void AddPartToParent(string name, string value)
    {
        GedElement? parent = Parent;
        while (parent is not null)
        {
            if (parent is IGenMemoParts hnp)
            {
                if (hnp.MemoParts.ContainsKey(name))
                {
                    // For example, with "Phone" taken the name becomes "Phone2", and with that
                    // also taken it becomes "Phone3".
                    name = GetIndexedName(hnp.MemoParts, name);
                }
                hnp.MemoParts[name] = value;
                break;
            }
            parent = parent.Parent;
        }
        if (parent is null)
        {
            log.Error(kNoParent, LineNumber.ToString("N0"), "MemoPart", name);
        }
    }
    // Private Methods (1) 

    private static string GetIndexedName(INamedParts parts, string name)
    {
        for (int i = 2; i < 10; i++)
        {
            string
                cn = name + i.ToString();
            if (!parts.ContainsKey(cn))
            {
                return cn;
            }
        }
        // When every suffix from 2 through 9 is taken, the plain name is returned, so the store
        // overwrites the existing entry.
        return name;
    }

    #endregion Methods 
}
