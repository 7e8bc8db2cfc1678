/*
 * Writes an image block through an IHtmlBuilder: a container div, optionally an anchor to the
 * full-size image around the img tag, the image map, and a caption div for Caption and Note. The
 * block is built with TagOpen and TagClose pairs, so each TagClose must follow the matching open
 * in the same call. GetReferenceLinks reparses the map's own HTML with two regexes to turn each
 * area into a plain anchor.
 */
using System.Text.RegularExpressions;

namespace CalnoVia.Html;

/// <summary>
/// An image written as HTML: a container holding the img tag (linked to the full-size image when
/// there is one), its map and its caption.
/// </summary>
public class HtmlImage : IHtmlImage
{
    private static readonly Regex _areaRe = new("<area\\b[^>]*>", RegexOptions.IgnoreCase);
    /// <summary>
    /// Only double-quoted values of href, alt and title are captured.
    /// </summary>
    private static readonly Regex _areaAttributeRe = new("\\b(href|alt|title)=\"([^\"]*)\"", RegexOptions.IgnoreCase);

    public string AltAttribute { get; set; } = string.Empty;
    public string Caption { get; set; } = string.Empty;
    public string CaptionClass { get; set; } = string.Empty;
    public string ContainerClass { get; set; } = string.Empty;
    public string ScaleClass { get; set; } = string.Empty;
    public int Height { get; set; }
    public string HRef { get; set; } = string.Empty;
    public string FullSizeHRef { get; set; } = string.Empty;
    public IHtmlImageMap? Map { get; set; }
    public string Note { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
    public string TitleAttribute { get; set; } = string.Empty;
    public int Width { get; set; }

    public IHtmlBuilder AddImageTag(IHtmlBuilder html, bool allowScaled)
    {
        return AddImageTag(html, allowScaled ? ImageOptions.AllowScaled : ImageOptions.None);
    }

    /// <summary>
    /// A scaled image gets ScaleClass; the map is named from Map.Name and its hrefs are written as
    /// they are.
    /// </summary>
    public IHtmlBuilder AddImageTag(IHtmlBuilder html, ImageOptions options)
    {
        // The container div is always written; only its class attribute is left out when
        // ContainerClass is empty.
        html.TagOpen(HtmlConstants.kElementDiv, GetNotEmptyAttribute(HtmlConstants.kAttributeClass, ContainerClass));
        if (!string.IsNullOrEmpty(FullSizeHRef))
            html.TagOpen(HtmlConstants.kElementAnchor, HtmlUtility.GetHRefAttribute(FullSizeHRef));
        // src and alt are always written, even when empty; title, width, height, the scale class
        // and usemap are left out when empty, zero or not applicable.
        html.Tag(HtmlConstants.kElementImage, string.Empty,
            HtmlUtility.GetAttribute(HtmlConstants.kAttributeSrc, HRef),
            HtmlUtility.GetAttribute(HtmlConstants.kAttributeAlt, AltAttribute),
            GetNotEmptyAttribute(HtmlConstants.kAttributeTitle, TitleAttribute),
            Width > 0 ? HtmlUtility.GetAttribute("width", Width.ToString()) : string.Empty,
            Height > 0 ? HtmlUtility.GetAttribute("height", Height.ToString()) : string.Empty,
            options.HasFlag(ImageOptions.AllowScaled) ? GetNotEmptyAttribute(HtmlConstants.kAttributeClass, ScaleClass) : string.Empty,
            Map != null ? HtmlUtility.GetAttribute("usemap", "#" + Map.Name) : string.Empty);
        // Closes the anchor before the map and caption are written, so the last TagClose still
        // pairs with the container div.
        if (!string.IsNullOrEmpty(FullSizeHRef))
            html.TagClose();
        if (Map != null)
            html.Tag("map", Map.GetMapHtml(null!), HtmlUtility.GetAttribute("name", Map.Name));
        if (!string.IsNullOrEmpty(Caption) || !string.IsNullOrEmpty(Note))
        {
            html.TagOpen(HtmlConstants.kElementDiv, GetNotEmptyAttribute(HtmlConstants.kAttributeClass, CaptionClass));
            html.Append(Caption);
            // The break goes between the two only when both are present; either one alone is
            // written without it.
            if (!string.IsNullOrEmpty(Caption) && !string.IsNullOrEmpty(Note))
                html.Append(HtmlConstants.kTagBreak);
            html.Append(Note);
            html.TagClose();
        }
        // Closes the container div opened first.
        return html.TagClose();
    }

    /// <summary>
    /// Links to the map's targets as plain anchors, for readers that do not use the map; the link
    /// text is the area's alt or title, else its href.
    /// </summary>
    public string GetReferenceLinks()
    {
        if (Map == null)
            return string.Empty;
        var html = new HtmlBuilder();
        foreach (Match area in _areaRe.Matches(Map.GetMapHtml(null!)))
        {
            var attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match attribute in _areaAttributeRe.Matches(area.Value))
                attributes[attribute.Groups[1].Value] = attribute.Groups[2].Value;
            // Areas without an href give no link.
            if (!attributes.TryGetValue(HtmlConstants.kAttributeHRef, out string? href))
                continue;
            // The link text falls back from alt to title to the href itself; an empty alt counts
            // as missing.
            if (!attributes.TryGetValue(HtmlConstants.kAttributeAlt, out string? text) || text.Length == 0)
            {
                if (!attributes.TryGetValue(HtmlConstants.kAttributeTitle, out text) || text.Length == 0)
                    text = href;
            }
            // Separates links by one space; the first gets none because the builder is still
            // empty.
            html.ConditionalAppend(' ');
            // href and text are inserted as captured from the map HTML, without encoding again.
            html.Append("<a href=\"" + href + "\">" + text + "</a>");
        }
        return html.ToString();
    }

    private static string GetNotEmptyAttribute(string name, string value)
    {
        return string.IsNullOrEmpty(value) ? string.Empty : HtmlUtility.GetAttribute(name, value);
    }
}
