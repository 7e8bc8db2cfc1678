/*
 * Family records: one holding a RestrictedTag child is detached without its children, and any
 * other is loaded and registered in Root.FamilyIndex.
 */
namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementFamily {Tag,nq} {val,nq}")]
public class GedElementFamily : GedElementRecord
{
    public override void Loaded()
    {
        if (this.GetSingleChild(RestrictedTag) != null)
        {
            Parent.RemoveChild(this, removeChildren: false);
        }
        else
        {
            base.Loaded();
            Root.FamilyIndex.AddRecord(this);
        }
    }
}
