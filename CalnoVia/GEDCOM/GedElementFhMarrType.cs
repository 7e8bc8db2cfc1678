/*
 * Loads a marriage-type element as memo text only when the document property
 * familyhistorian.marriage-type-is-text is "1"; otherwise base loading is skipped.
 */
using System.Diagnostics;

namespace CalnoVia.GEDCOM
{
	[DebuggerDisplay("GedElementFhMarrType {Tag,nq} {val,nq}")]
	public class GedElementFhMarrType : GedElementMemoPart
    {
        public override void Loaded()
        {
            if (Root.PropertyCollection.GetPropertyValue("familyhistorian.marriage-type-is-text") == "1")
            {
                base.Loaded();
            }
        }
    }
}
