/*
 * Strips one leading newline from a top-level note's value after loading; nested notes keep it.
 */
using System.Diagnostics;

namespace CalnoVia.GEDCOM
{
    [DebuggerDisplay("GedElementReunionNote {Tag,nq} {val,nq}")]
    public class GedElementReunionNote : GedElementNote {
        public override void Loaded() {
            base.Loaded();
            if ((Level == 0) & val.StartsWith(System.Environment.NewLine)) {
                val = val.Substring(System.Environment.NewLine.Length);
            }
        }
    }
}
