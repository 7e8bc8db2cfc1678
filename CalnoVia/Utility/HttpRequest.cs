using System.Net;

namespace CalnoVia.Utility;

public static class HttpRequest
{
    /// <summary>
    /// The text at the URL, fetched with a GET. Failures throw WebException (with the Response
    /// set for an HTTP error status).
    /// </summary>
    public static string Get(string url, string? userAgent, int timeoutMilliseconds)
    {
        using var client = new WebClientWithTimeout(timeoutMilliseconds) { Encoding = Encoding.UTF8 };
        if (!string.IsNullOrEmpty(userAgent))
            client.Headers[HttpRequestHeader.UserAgent] = userAgent;
        return client.DownloadString(url);
    }
}
