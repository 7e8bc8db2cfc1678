/*
 * Checks the HTML helpers by their exact output. It covers the tag builder and its stack of open
 * tags, turning delimited text into tables, linking bare URLs and e-mail addresses, and image maps
 * rebuilt from their area elements.
 */
using System.Text;
using CalnoVia.Html;
using Xunit;

namespace CalnoVia.Tests.SmallLibs;

public class HtmlTests
{
    [Fact]
    public void HtmlBuilder_NestsTagsClosesInnermostAndLeavesContentAsGiven()
    {
        var html = new HtmlBuilder();
        html.TagOpen("ol", HtmlUtility.GetClassAttribute("compact"));
        html.TagOpen("li");
        html.TagOpen("a", HtmlUtility.GetHRefAttribute("#c1"));
        html.Append("A &amp; B");
        // Each TagClose closes the most recently opened tag, so these two close a and then li. The
        // last TagClose after the h3 closes ol.
        html.TagClose().TagClose();
        // Tag writes its own closing tag around content, which goes out unescaped, while the
        // quotes in the title value become &quot;.
        html.Tag("h3", "<i>x</i>", HtmlUtility.GetIdAttribute("c1"), HtmlUtility.GetTitleAttribute("R - \"N\""));
        html.TagClose();

        Assert.Equal("<ol class=\"compact\"><li><a href=\"#c1\">A &amp; B</a></li>"
            + "<h3 id=\"c1\" title=\"R - &quot;N&quot;\"><i>x</i></h3></ol>", html.ToString());
    }

    [Fact]
    public void HtmlBuilder_WritesIntoCallersBufferAndSkipsEmptyAttributes()
    {
        var sb = new StringBuilder("<x>");
        var html = new HtmlBuilder(sb);
        // The empty and null attribute strings add nothing, and the < in a value is escaped.
        html.TagOpen("item", HtmlUtility.GetAttribute("k", "a<b"), "", null!).Append("v").TagClose();
        // Tag with no content writes only the start tag and no closing tag.
        html.Tag("br");

        Assert.Equal("<x><item k=\"a&lt;b\">v</item><br>", sb.ToString());
    }
}

public class HtmlTextTests
{
    [Fact]
    public void TextToGrid_DelimitedRunsBecomeTablesOtherLinesJoinedByBreaks()
    {
        var grid = new TextToGrid { Delimiter = '|', HasHeaderRow = true, DataPrefix = '#' };

        // The blank line between the Ann and Bob rows does not end the table. Ann's short row gets
        // an empty third cell, and the '#' prefix is stripped from 5. Text around the table is
        // joined by <br>, with a newline on each side of the table.
        string html = grid.GetHtml("intro\nmore\nName|Age|Town\nAnn|#5\n\nBob|7|Rye\nend");

        Assert.Equal("intro<br>more<br>" + Environment.NewLine
            + "<table><thead><tr><th>Name</th><th>Age</th><th>Town</th></tr></thead>"
            + "<tbody><tr><td>Ann</td><td>5</td><td></td></tr><tr><td>Bob</td><td>7</td><td>Rye</td></tr></tbody></table>"
            + Environment.NewLine + "end", html);
        Assert.Equal("a<br>b", grid.GetHtml("a\nb"));
    }

    [Fact]
    public void ReplaceUrls_LinksBareUrlsOnlyAndKeepsTrailingPunctuation()
    {
        string text = "See http://a.example/x?y=1. Or <a href=\"http://b.example\">http://b.example</a>"
            + " <img src=\"https://c.example/i.png\"> (https://d.example/p(1)) end";

        // URLs inside href and src attributes and as anchor text stay as they are. A trailing
        // period stays outside the link, the balanced parentheses of p(1) stay inside it, and the
        // enclosing ')' stays out.
        string result = text.ReplaceUrls(url => "<a href=\"" + url + "\">" + url + "</a>");

        Assert.Equal("See <a href=\"http://a.example/x?y=1\">http://a.example/x?y=1</a>. Or <a href=\"http://b.example\">http://b.example</a>"
            + " <img src=\"https://c.example/i.png\"> (<a href=\"https://d.example/p(1)\">https://d.example/p(1)</a>) end", result);
        // Text with no URL comes back as the same string instance.
        Assert.Same("no links here", "no links here".ReplaceUrls(url => "x"));
    }

    [Fact]
    public void GetUrlIndexAndLength_FindsFirstUrl()
    {
        Assert.Equal((4, 21), ReplaceUrl.GetUrlIndexAndLength("see ftp://files.example/a, then".AsSpan()));
        Assert.Equal((-1, 0), ReplaceUrl.GetUrlIndexAndLength("http:// alone".AsSpan()));
    }

    [Fact]
    public void ScalableImageMap_KeepsAreasAndResolvesHrefs()
    {
        var map = new HtmlImageMap("<map name=\"m\"><area shape=\"rect\" coords=\"0,0,5,5\" href=\"p1.htm\" alt=\"One\"/>[HID]"
            + "<area shape=\"rect\" coords=\"5,5,9,9\" href=\"p2.htm\"/><p>dropped</p></map>");

        Assert.StartsWith("scmap", map.Name);
        // Only area elements are kept, and each href goes through the callback. Other content,
        // such as [HID] and the p element, is dropped.
        Assert.Equal("<area shape=\"rect\" coords=\"0,0,5,5\" href=\"../p1.htm\" alt=\"One\" />"
            + "<area shape=\"rect\" coords=\"5,5,9,9\" href=\"../p2.htm\" />", map.GetMapHtml(href => "../" + href));
        Assert.Throws<ArgumentException>(() => new ScalableImageMap("<map><area href=x></map>", "n"));
    }

    [Fact]
    public void ReplaceEmails_LinksAddressesOutsideTagsAndAnchors()
    {
        string text = "Mail ann.b@mail.example or <a href=\"mailto:c@d.example\">c@d.example</a>.";

        Assert.Equal("Mail <a href=\"mailto:ann.b@mail.example\">ann.b@mail.example</a> or <a href=\"mailto:c@d.example\">c@d.example</a>.",
            EmailReplace.ReplaceEmails(text));
        Assert.True(Extensions.HasLineManagementHtml("a<BR/>b"));
        Assert.False(Extensions.HasLineManagementHtml("a <b>bold</b>\nb"));
    }
}
