/*
 * Choices for a suffix comma: insert it, keep it as is, or remove it.
 */
namespace CalnoVia.Genealogy;


public enum SuffixComma
{
	Insert,
	AsIs,
	Remove,
}
