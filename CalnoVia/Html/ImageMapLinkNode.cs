namespace CalnoVia.Html;

/// <summary>
/// Resolves the HREF attribute of a link element.
/// </summary>
/// <param name="href">The value of the link HREF attribute.</param>
/// <returns>The link node updated href value.</returns>
public delegate string ImageMapLinkResolver(string href);
