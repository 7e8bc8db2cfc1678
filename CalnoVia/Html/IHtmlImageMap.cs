/*
 * Declares a named image map whose HTML is rendered through a link resolver.
 */
namespace CalnoVia.Html;

public interface IHtmlImageMap
{
    string GetMapHtml(ImageMapLinkResolver linkResolver);
    string Name { get; }
}
