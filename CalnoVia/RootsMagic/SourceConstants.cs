/*
 * Field type names TEXT, NAME, PLACE and DATE, plus a double-bar abbreviation delimiter string.
 */
namespace CalnoVia.RootsMagic;
public static class SourceConstants
{

	public const string FieldTypeText = "TEXT";
	public const string FieldTypeName = "NAME";
	public const string FieldTypePlace = "PLACE";
	public const string FieldTypeDate = "DATE";
	public const string AbbreviationDelimiter = "||";
}
