/*
 * Stores its trimmed value on the root as the title for the next name, before the base load runs,
 * and is never added to its parent.
 */
using System;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
	[System.Diagnostics.DebuggerDisplay("GedElementTitleNextName {Tag,nq} {val,nq}")]
	public class GedElementTitleNextName : GedElement
	{
		public override bool AddToParent() => false;

		public override void Loaded()
		{
			Root.TitleForNextName = val.Trim();
			base.Loaded();
		}
	}
}
