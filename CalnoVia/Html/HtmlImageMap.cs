namespace CalnoVia.Html;

/// <summary>
/// The image map of an image exhibit, read from its map text: the same job as
/// <see cref="ScalableImageMap"/>, under the name the genealogy code uses.
/// </summary>
public sealed class HtmlImageMap : ScalableImageMap
{
    public HtmlImageMap(string xhtml)
        : base(xhtml)
    {
    }
}
