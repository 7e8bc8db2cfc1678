/*
 * On load, renames its tag to TitleOfNameElement and trims its value before the base load runs.
 */
using System;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
	[System.Diagnostics.DebuggerDisplay("GedElementTitleOfName {Tag,nq} {val,nq}")]
	public class GedElementTitleOfName : GedElement
	{
		public override void Loaded()
		{
			tag = TitleOfNameElement;
			val = val.Trim();
			base.Loaded();
		}
	}
}
