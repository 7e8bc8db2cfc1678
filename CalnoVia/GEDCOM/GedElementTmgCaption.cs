/*
 * After base note loading, strips a leading "caption:" and a trailing ";" from the value.
 */
using CalnoVia.Text;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementTmgCaption {Tag,nq} {val,nq}")]
public class GedElementTmgCaption
    : GedElementNote
{
    public override void Loaded()
    {
        base.Loaded();
        val = val.RemovePrefix("caption:");
        val = val.RemoveSuffix(";");
    }
}
