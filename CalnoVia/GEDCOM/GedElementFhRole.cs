/*
 * Retags a role whose value is "Princ." (any case) as _PRINCIPAL before the normal base load.
 */
using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
	[DebuggerDisplay("GedElementFhRole {Tag,nq} {val,nq}")]
	public class GedElementFhRole : GedElement
	{
		public override void Loaded()
		{
			if (val.EqualsIgnoreCase("Princ."))
			{
				Tag = "_PRINCIPAL";
			}
			base.Loaded();
		}
	}
}
