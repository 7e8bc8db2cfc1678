/*
 * Checks an adoption parent value after loading: a value not exactly HUSB, WIFE or BOTH is
 * upper-cased in place and checked again, and an error with the line number is logged only if it
 * still fails.
 */
using System.Collections.Generic;


namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// Processes an ADOP event's HUSB, WIFE, BOTH tags.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("GedElementAdoptingParent {Tag,nq} {val,nq}")]
    public class GedElementAdoptingParent : GedElement
    {
        private static readonly CalnoVia.Utility.ILogger          log     = CalnoVia.Utility.LogManager.GetLogger (kGedcomFileLoggerName);
        private static readonly List<string> Parents =
        [
	        "HUSB",
	        "WIFE",
	        "BOTH"
        ];

        /// <summary>
        /// Invoked in GEDCOM post-load processing.
        /// </summary>
        public override void Loaded ()
        {
            base.Loaded ();
            if (Parents.IndexOf (val) < 0)
            {
                // For example, 'wife' becomes 'WIFE' and passes, while 'mom' stays as 'MOM' and is
                // logged.
                val = val.ToUpperInvariant ();
                if (Parents.IndexOf (val) < 0)
                {
                    log.Error ($"Line {LineNumber:N0}: Invalid {tag} value '{val}'");
                }
            }
        }
    }
}
