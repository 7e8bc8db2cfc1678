/*
 * Combinable flags for chart, link and list reference sources; None is zero.
 */
using System.Collections.Generic;

namespace CalnoVia.Genealogy
{
	[System.Flags]
	public enum PersonReferenceSourceType
	{
		None = 0x0,
		Chart = 0x1,
		Link = 0x2,
		List = 0x4,
	}
}
