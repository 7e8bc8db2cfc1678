using Xunit;

namespace CalnoVia.Tests.Lib001;

public class HtmlToXmlTests
{
    [Fact]
    public void NestedElementHandlerClosesOnlyOutsideParents()
    {
        // The handler is internal to the library, so it is reached through reflection.
        var type = typeof(StackArray<>).Assembly.GetType("HtmlToXml.NestedElementHandler", true)!;
        // An open <li> is closed by a new <li> (its peer) or a <p>, unless a <ul> opened inside it.
        var li = Activator.CreateInstance(type, "li", new[] { "li" }, new[] { "ul", "ol" }, new[] { "li", "p" });
        var open = new StackArray<string>(4);
        string AddChild(string child) => type.GetMethod("AddChild")!.Invoke(li, [open, child])!.ToString();

        open.Push("ul");
        open.Push("li");
        Assert.Equal("Continue", AddChild("b"));
        Assert.Equal("CloseElementAndBreak", AddChild("li"));
        Assert.Equal("CloseElement", AddChild("p"));

        open.Push("ul");
        Assert.Equal("Continue", AddChild("li"));
        Assert.Equal("ul", open.Pop());
        Assert.Equal("li", open.Top);
    }
}
