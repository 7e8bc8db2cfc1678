/*
 * Exercises genealogy date handling through Tree.Date, which parses a GEDCOM-style phrase into a
 * GenDateRange. The tests check the range type that each phrase keyword gives and the English text
 * each range formats to. They also check how TryMakeAfter moves a date past its end, and how
 * lifespan formatters join birth and death events.
 */
using CalnoVia.Genealogy;
using Xunit;

namespace CalnoVia.Tests.Genealogy;

public class DatesTests
{
    /// <summary>
    /// Shared by the phrase and lifespan tests. The expected texts show that parts a date lacks are
    /// left out: "About 1850" has no day or month.
    /// </summary>
    private static readonly GenDateFormat DateFormat = new("Aaaa d Mmm yyy");

    [Fact]
    public void GedcomPhrases_ParseToRangesAndFormat()
    {
        (string Phrase, GenDateRangeType Type, string Formatted)[] cases =
        [
            ("12 MAR 1850", GenDateRangeType.Exact, "12 Mar 1850"),
            ("ABT 1850", GenDateRangeType.About, "About 1850"),
            ("BEF 1 JAN 1900", GenDateRangeType.Before, "Before 1 Jan 1900"),
            ("AFT 1900", GenDateRangeType.After, "After 1900"),
            ("BET 1850 AND 1860", GenDateRangeType.BetweenAnd, "Between 1850 and 1860"),
            ("FROM 1850 TO 1860", GenDateRangeType.FromTo, "From 1850 to 1860"),
            ("1850 TO 1860", GenDateRangeType.FromTo, "From 1850 to 1860"),
            ("@#DGREGORIAN@ 11 FEB 1731/32", GenDateRangeType.Exact, "11 Feb 1731/32"),
            ("INT 1850 (from census)", GenDateRangeType.Interpreted, "Interpreted 1850 (from census)"),
        ];
        foreach (var (phrase, type, formatted) in cases)
        {
            GenDateRange date = Tree.Date(phrase);
            // The phrase is passed as the assertion message so that a failing case names itself.
            Assert.True(date.IsRegular, phrase);
            Assert.Equal(type, date.RangeType);
            Assert.Equal(formatted, date.Format(DateFormat, new GenDateFormatInformationEnglish(), new GenDateFormatInformationEnglish(true)));
        }

        // Text the parser cannot read still yields a range, but an irregular one whose Format
        // returns the text unchanged.
        GenDateRange irregular = Tree.Date("sometime in spring");
        Assert.False(irregular.IsRegular);
        Assert.Equal("sometime in spring", irregular.Format());
        Assert.Equal("1850", Tree.Date("12 MAR 1850").FormatYear());
        // A Julian calendar escape throws GenDateCalendarException instead of giving a range.
        Assert.Throws<GenDateCalendarException>(() => Tree.Date("@#DJULIAN@ 1 JAN 1700"));
    }

    [Fact]
    public void TryMakeAfter_GivesTheNextDayOrKeepsAnAfterDate()
    {
        // TryMakeAfter gives the day after the last day a date covers: 31 Dec 1900 becomes 1 Jan
        // 1901, and the month-only MAY 1900 becomes 1 Jun 1900.
        Assert.True(Tree.Date("31 DEC 1900").TryMakeAfter(out var next));
        Assert.Equal("1 Jan 1901", next.Format());
        Assert.True(Tree.Date("MAY 1900").TryMakeAfter(out next));
        Assert.Equal("1 Jun 1900", next.Format());
        // An After range comes back unchanged, while About has no definite end and fails.
        Assert.True(Tree.Date("AFT 1900").TryMakeAfter(out next));
        Assert.Equal("After 1900", next.Format());
        Assert.False(Tree.Date("ABT 1900").TryMakeAfter(out _));
    }

    [Fact]
    public void Lifespans_FormatBirthAndDeath()
    {
        var tree = new Tree();
        var birth = new TagEvent(tree.BirthType) { Date = Tree.Date("12 MAR 1850") };
        var death = new TagEvent(tree.DeathType) { Date = Tree.Date("1900") };

        var standard = new StandardLifespanFormat();
        Assert.Equal("(b. 12 Mar 1850, d. 1900)", standard.Format(birth, death));
        // A null birth drops the "b." part, and with both events null the result is empty rather
        // than "()".
        Assert.Equal("(d. 1900)", standard.Format(null!, death));
        Assert.Equal("", standard.Format(null!, null!));

        var english = new GenDateFormatInformationEnglish();
        // With a year-only format and the parens-dash layout, the two dates collapse to
        // "(1850-1900)".
        var dashes = new GenLifespanFormat(new GenDateFormat("yyy"), english, english, GenLifespanFormat.kFormatParensDash);
        Assert.Equal("(1850-1900)", dashes.Format(birth, death));
        var labels = new GenLifespanFormat(DateFormat, english, english, GenLifespanFormat.kFormatLabels);
        // The labels layout spells out the word and uses no parentheses.
        Assert.Equal("Died 1900", labels.Format(null, death));
    }
}
