/*
 * Checks how PrinterCodes turns bracketed codes into escaped markup, links, kept codes or nothing.
 * It also checks how TmgStringValue strips exclusion markers and braced text.
 */
using CalnoVia.TMG;
using CalnoVia.VariableFormatter;
using Xunit;

namespace CalnoVia.Tests.TMG;

public class PrinterCodesTests
{
    [Fact]
    public void Replace_ConvertsPrinterCodesAndKeepsOtherCodes()
    {
        // The application code is static state. With "GS" set, [GS:] text still shows inside a
        // hidden section, as the last Replace assert shows.
        ApplicationInformation.ApplicationCode = "GS";
        var codes = new PrinterCodes(PunctuationHandlerFactory.GetHandler("en"));

        Assert.Equal("a[NL]b", codes.Replace("a\r\nb"));
        // Markup stays escaped (the page formatter removes the escapes later).
        Assert.Equal(@"\<em\>Title\</em\>" + "\u0003", codes.Replace("[ITAL:]Title[:ITAL]"));
        Assert.Equal("<a href=\"mailto:a@b.c\">a@b.c</a>\u0003", codes.Replace("[EMAIL:]a@b.c[:EMAIL]"));
        Assert.Equal("<a href=\"mailto:a@b.c\">Me</a>\u0003", codes.Replace("[EMAIL:]a@b.c;Me[:EMAIL]"));
        Assert.Equal("<a href=\"http://x.org\">x.org</a>\u0003", codes.Replace("[URL:]x.org[:URL]"));
        Assert.Equal("see [PERSON:12] and [CIT:TMG:5]", codes.Replace("see [PERSON:12] and [CIT:]5[:CIT]"));
        Assert.Equal("shown", codes.Replace("[HID:]hidden[:HID]shown"));
        // An opening page-link code without its closing code is kept as it is.
        Assert.Equal("see [PAGELINK:]12 here", codes.Replace("see [PAGELINK:]12 here"));
        Assert.Equal("shown", codes.Replace("[HID:]x[GS:]shown[:GS]y[:HID]"));
    }

    [Fact]
    public void TmgStringValue_RemovesExclusionMarkersAndBracedText()
    {
        var single = new TmgStringValue("-{private}Smith", excludeSingleExcluded: true, excludeDoubleExcluded: false);
        // The braced text leaves RawValue while the leading '-' stays, and excluding
        // single-excluded values empties Value.
        Assert.Equal(("", "-Smith", true), (single.Value, single.RawValue, single.SingleExcluded));

        var kept = new TmgStringValue("--Smith", excludeSingleExcluded: true, excludeDoubleExcluded: false);
        // With "--" the value is double-excluded. Since those values are not excluded here, Value
        // keeps "Smith" without the markers, and RawValue is empty.
        Assert.Equal(("Smith", "", true), (kept.Value, kept.RawValue, kept.DoubleExcluded));

        // Nested braces are removed as one unit, while an escaped brace stays with its backslash.
        Assert.Equal("ae \\{x", TmgStringValue.RemoveBracedText("a{b{c}d}e \\{x"));
        Assert.Equal("x", TmgStringValue.RemoveExcludedText("--x", excludeSingleExcluded: true, excludeDoubleExcluded: false));
        Assert.Equal("", TmgStringValue.RemoveExcludedText("-x", excludeSingleExcluded: true, excludeDoubleExcluded: false));
    }
}
