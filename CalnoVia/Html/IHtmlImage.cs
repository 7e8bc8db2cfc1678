/*
 * Declares an image with its size, links, caption, CSS classes and optional map, which can write
 * its own tag into an IHtmlBuilder.
 */
namespace CalnoVia.Html;

/// <summary>
/// Represents an HTML image.
/// </summary>
public interface IHtmlImage
{
    string AltAttribute { get; }
    string Caption { get; }
    string CaptionClass { get; }
    string ContainerClass { get; }
    string ScaleClass { get; }
    int Height { get; }
    string HRef { get; }
    string FullSizeHRef { get; }
    IHtmlImageMap? Map { get; }
    string Note { get; }
    string Text { get; }
    string TitleAttribute { get; }
    int Width { get; }
    /// <summary>
    /// Both overloads return an IHtmlBuilder, so image output can chain.
    /// </summary>
    IHtmlBuilder AddImageTag(IHtmlBuilder html, bool allowScaled);
    IHtmlBuilder AddImageTag(IHtmlBuilder html, ImageOptions options);
    string GetReferenceLinks();
}
