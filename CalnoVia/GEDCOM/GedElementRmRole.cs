/*
 * A role whose value is "Principal2" (any case) is retagged as _PRINCIPAL before base loading
 * runs.
 */
using CalnoVia.Text;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementRmRole {Tag,nq} {val,nq}")]
public class GedElementRmRole
    : GedElement
{
    public override void Loaded()
    {
        if (val.EqualsIgnoreCase("Principal2"))
        {
            Tag = "_PRINCIPAL";
        }
        base.Loaded();
    }
}
