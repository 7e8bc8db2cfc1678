/*
 * An element that is never attached to its parent and is only counted, by dotted path, in
 * Root.IgnoredElements.
 */
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementIgnore {Tag,nq} {val,nq}")]
public class GedElementIgnore : GedElement
{
    public override bool AddToParent() => false;

    public override void Loaded()
    {
        // base.Loaded is not called, so no other loading work happens for this element.
        Root.IgnoredElements.Inc(this.GetPath("."));
    }
}
