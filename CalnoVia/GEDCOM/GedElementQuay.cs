/*
 * After load, logs an error unless the QUAY value is exactly one of the characters 0 to 3. The
 * value itself is kept.
 */
using System.Diagnostics;

using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementQuay {Tag,nq} {val,nq}")]
public class GedElementQuay : GedElement
{
    #region Fields (1) 

    static readonly ILogger
        log = LogManager.GetLogger("GEDCOM.File");

    #endregion Fields 

    #region Methods (1) 

    // Public Methods (1) 

    public override void Loaded()
    {
        base.Loaded();
        // The length check is needed because IndexOf would also accept an empty string or a run
        // such as "01".
        if ((val.Length != 1) || ("0123".IndexOf(val) == -1))
        {
            log.Error($"Line {LineNumber:N0}: Invalid QUAY value '{val}'");
        }
    }

    #endregion Methods 
}
