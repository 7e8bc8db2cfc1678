/*
 * Token kinds for date text: not set, text, number or old-style year, stored in a byte.
 */
namespace CalnoVia.Genealogy;

public enum GenDateTokenType : byte
{
    NotSet,
    Text,
    Number,
    OldStyleYear
}
