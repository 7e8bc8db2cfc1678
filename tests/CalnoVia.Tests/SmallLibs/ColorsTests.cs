/*
 * Checks the colour helpers against fixed values. It covers CSS names and hex strings to
 * System.Drawing colours, HSB and CMYK conversions both ways, web-safe rounding and the choice of
 * black or white for contrast.
 */
using System.Drawing;
using CalnoVia.Colors;
using Xunit;

namespace CalnoVia.Tests.SmallLibs;

public class ColorsTests
{
    [Fact]
    public void CssColor_NamesAndHexToColorAndBack()
    {
        // A name matches despite the hyphen, so "Alice-Blue" gives the aliceblue value. Bare
        // three-digit hex gets a leading '#', and text that is neither comes back as given.
        Assert.Equal("#f0f8ff", CssColor.ColorValue("Alice-Blue"));
        Assert.Equal("#abc", CssColor.ColorValue("abc"));
        Assert.Equal("not a colour", CssColor.ColorValue("not a colour"));
        Assert.Equal(Color.FromArgb(0xaa, 0xbb, 0xcc), CssColor.GetColor("#abc"));
        Assert.Equal("6495ED", CssColor.GetColor("cornflower blue").ToHex());
        // A five-digit hex string gives black rather than an exception, while the empty string in
        // the next line throws.
        Assert.Equal(Color.Black.ToArgb(), CssColor.HexToColor("#12345").ToArgb());
        Assert.Throws<ArgumentNullException>(() => CssColor.GetColor(""));
    }

    [Fact]
    public void HsbAndCmyk_ConvertBothWays()
    {
        var orange = Color.FromArgb(255, 128, 0);
        var hsb = (ColorHsb)orange;
        Assert.Equal(30.0 / 360, hsb.H, 2);
        Assert.Equal(1.0, hsb.S, 3);
        Assert.Equal(orange.ToArgb(), ((Color)hsb).ToArgb());
        Assert.Equal(Color.FromArgb(128, 64, 0).ToArgb(), ColorExtensions.SetBrightness(orange, 0.5).ToArgb());

        var cmyk = (ColorCmyk)Color.FromArgb(51, 102, 204);
        // C is 1 − 51/255 = 0.8 and is not rescaled by K, which is 1 − 204/255 = 0.2. The round
        // trip in the next assert still restores the colour.
        Assert.Equal(0.8, cmyk.C, 3);
        Assert.Equal(0.2, cmyk.K, 3);
        Assert.Equal(Color.FromArgb(51, 102, 204).ToArgb(), ((Color)cmyk).ToArgb());
        // Each channel moves to the nearest multiple of 51: 130 becomes 153, 20 becomes 0 and 240
        // becomes 255.
        Assert.Equal(Color.FromArgb(153, 0, 255).ToArgb(), ColorExtensions.GetNearestWebSafeColor(Color.FromArgb(130, 20, 240)).ToArgb());
    }

    [Fact]
    public void GetContrastingColor_PicksBlackOrWhiteByWcagContrast()
    {
        Assert.Equal(Color.Black, Luminence.GetContrastingColor(Color.Yellow));
        Assert.Equal(Color.White, Luminence.GetContrastingColor(Color.Navy));
    }
}
