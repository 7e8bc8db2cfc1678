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
        html.TagClose().TagClose();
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
        html.TagOpen("item", HtmlUtility.GetAttribute("k", "a<b"), "", null!).Append("v").TagClose();
        html.Tag("br");

        Assert.Equal("<x><item k=\"a&lt;b\">v</item><br>", sb.ToString());
    }
}
