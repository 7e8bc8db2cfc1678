namespace CalnoVia.Html;

/// <summary>
/// Options of <see cref="IHtmlImage.AddImageTag(IHtmlBuilder, ImageOptions)"/>.
/// </summary>
[Flags]
public enum ImageOptions
{
    None = 0,
    /// <summary>
    /// The image may be shown scaled to its container, as the bool overload's allowScaled.
    /// </summary>
    AllowScaled = 1
}
