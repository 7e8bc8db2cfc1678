/*
 * On load, copies this element's value into the ColorCode part of a person parent; any other
 * parent is left alone.
 */
namespace CalnoVia.GEDCOM
{
	[System.Diagnostics.DebuggerDisplay("GedElementRmColorCode {Tag,nq} {val,nq}")]
	public sealed class GedElementRmColorCode : GedElement
	{
		public override void Loaded()
		{
			if (Parent is GedElementPerson person)
			{
				person.Parts["ColorCode"] = val;
			}
		}
	}
}
