/*
 * Token kinds covering text, inline runs, lists, tables, alignment and indenting.
 */
namespace CalnoVia.Genealogy.FamilyHistorian.FTF;


internal enum TokenType
{
	Align = 0,
	Indent = 1,
	InlineEnd = 2,
	InlineStart = 3,
	InlineSuspend = 4,
	InlineText = 5,
	ListItem = 6,
	TableRow = 7,
	TableEnd = 8,
	TableStart = 9,
	Text = 10,
}
