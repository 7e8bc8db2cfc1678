namespace CalnoVia.Html;

/// <summary>
/// A delegation to replace a URL in a string.
/// </summary>
/// <param name="url">The URL to be replaced.</param>
/// <returns>The new url.</returns>
public delegate string UrlReplacer(string url);
