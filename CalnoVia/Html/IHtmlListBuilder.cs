namespace CalnoVia.Html;

/// <summary>
/// A strategy for converting a sequence of items (strings) to an HTML list.
/// </summary>
/// <remarks>
/// <para>The format of the generated HTML may be shaped with element and attribute names.</para>
/// <para>Maintains a count of the items added to the list.</para>
/// </remarks>
public interface IHtmlListBuilder
{
    /// <summary>
    /// Element names are fixed per implementation, while attribute strings may be changed between
    /// uses.
    /// </summary>
    string ListElement { get; }
    string ItemElement { get; }
    string DescriptionElement { get; }
    string? ListAttributes { get; set; }
    string? ItemAttributes { get; set; }
    string? DescriptionAttributes { get; set; }
    void Add(string item);
    void Add(string item, string description);
    void Add(string item, string description, params string[] attributes);
    /// <summary>
    /// Open is expected before Add and Close after the last item; Count reflects only items added.
    /// </summary>
    void Close();
    void Open();
    void Open(params string[] attributes);
    int Count { get; }
}
