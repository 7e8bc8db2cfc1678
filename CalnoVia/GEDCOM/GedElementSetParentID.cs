/*
 * Never added to its parent; on load, a value that parses as an integer becomes the parent's ID,
 * and any other value changes nothing.
 */
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
	[System.Diagnostics.DebuggerDisplay("GedElementSetParentID {Tag,nq} {val,nq}")]
	public class GedElementSetParentID : GedElement
	{
		public override bool AddToParent() => false;

		public override void Loaded()
		{
			base.Loaded();

			if (int.TryParse(val, out int id))
			{
				Parent.ID = id;
			}
		}
	}
}
