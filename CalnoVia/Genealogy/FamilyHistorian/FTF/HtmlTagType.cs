/*
 * Tells start tags from end tags; Open shares Start's value.
 */
namespace CalnoVia.Genealogy.FamilyHistorian.FTF;


internal enum HtmlTagType
{
	Start = 0,
	Open = Start,
	End = 1,
}
