/*
 * Modifier kind of a genealogical date, stored in a signed byte. Alias names share values with the
 * main members: None, Normal and Unknown are all 0, and ABT equals About (5).
 */
namespace CalnoVia.Genealogy;

public enum GenDateRangeType : sbyte
{
    Unassigned = 0,
    Irregular = 1,
    Before = 2,
    To = 3,
    Estimated = 4,
    About = 5,
    Circa = 6,
    Say = 7,
    Calculated = 8,
    Interpreted = 9,
    After = 10,
    Exact = 11,
    TwoDateType = 12,
    BetweenAnd = 13,
    EitherOr = 14,
    FromTo = 15,
    None = Unassigned,
    Normal = Unassigned,
    Unknown = Unassigned,
    TypeSpan = TwoDateType,
    ABT = About,
    BEF = Before,
    CAL = Calculated,
    EST = Estimated,
    SAY = Say,
    AND = BetweenAnd,
    OR = EitherOr,
}
