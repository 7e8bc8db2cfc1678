/*
 * Checks the PEDI value after load against four linkage types, comparing lowercased text, and logs
 * a warning for anything else without changing the value.
 */
using System.Collections.Generic;
using System.Diagnostics;

using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementPedigreeLinkage {Tag,nq} {val,nq}")]
public sealed class GedElementPedigreeLinkage : GedElement
{
    #region Fields (2) 

    static readonly ILogger
        log = LogManager.GetLogger(kGedcomFileLoggerName);
    static readonly List<string>
        LinkageTypes = ["adopted", "birth", "foster", "sealing"];

    #endregion Fields 

    #region Methods (1) 

    // Public Methods (1) 

    public override void Loaded()
    {
        base.Loaded();
        // "Birth" passes, while a value such as "natural" is logged.
        if (LinkageTypes.IndexOf(val.ToLower()) == -1)
        {
            log.Warn($"Line {LineNumber:N0}: Invalid PEDI value '{val}'");
        }
    }

    #endregion Methods 
}
