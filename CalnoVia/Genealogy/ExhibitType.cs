/*
 * Media kind of an exhibit, numbered 1 to 5, with Unknown as 0.
 */
namespace CalnoVia.Genealogy;

public enum ExhibitType
{
    Unknown = 0,
    Image = 1,
    Text = 2,
    Document = 3,
    Audio = 4,
    Video = 5,
}
