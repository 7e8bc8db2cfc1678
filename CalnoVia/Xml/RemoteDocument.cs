/*
 * Fetches text over HTTP using the configured user agent and timeout, then parses it into an
 * XmlDocument. Load passes the fetched text straight to the parser, and each stage logs its own
 * failure and rethrows, so callers still get the original WebException or parse exception.
 */
using System;
using System.Net;
using System.Reflection;
using System.Xml;
using CalnoVia.Utility;

namespace CalnoVia.Xml
{
  public class RemoteDocument
  {
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());

    public static readonly string kUserAgentGoogle =
      @"Mozilla/5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/76.0.3809.132 Safari/537.36";
    public static readonly string kUserAgentFirefox =
      @"Mozilla/5.0 (Windows NT 10.0; rv:68.0) Gecko/20100101 Firefox/68.0";

    public RemoteDocument()
    {
      UserAgent = string.Empty;
      Timeout = 5000;
    }

    public string UserAgent { get; set; }

    public int Timeout { get; set; }

    public XmlDocument Load(string url)
    {
      return GetDocumentFromString(GetRemoteText(url));
    }

    private string GetRemoteText(string url)
    {
      try
      {
        return HttpRequest.Get(url, UserAgent, Timeout);
      }
      catch (WebException ex)
      {
        // A status is logged only when the server actually answered; a failure with no
        // HttpWebResponse is rethrown without logging.
        if (ex.Response is HttpWebResponse response)
        {
          log.Error("Error {0} ({1}) fetching {2}", ((int)response.StatusCode).ToString(), response.StatusCode.ToString(), url);
        }
        // A bare throw keeps the original stack trace for the caller.
        throw;
      }
    }

    private static XmlDocument GetDocumentFromString(string text)
    {
      try
      {
        var xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(text);
        return xmlDoc;
      }
      catch (Exception ex)
      {
        log.Error("Error {0} interpreting remote text as XML", ex.Message);
        throw;
      }
    }
  }
}
