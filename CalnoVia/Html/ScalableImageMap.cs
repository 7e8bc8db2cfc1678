/*
 * Holds the area elements of an XHTML image map under a name and renders them with each href
 * passed through a link resolver. Construction removes HID marker text, parses the markup as XML
 * and keeps only the concatenated OuterXml of the root's direct area children; GetMapHtml later
 * rewrites href attributes in that stored string with a regex.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace CalnoVia.Html;

public partial class ScalableImageMap : IHtmlImageMap
{
    private static int _nextMapId = 0;
    private static Regex? _hidRe = null;
    private static Regex? _hrefRe = null;

    private readonly string _html;

    public ScalableImageMap(string xhtml, string name)
    {
        this.Name = name;
        _html = ParseImageMap(xhtml);
    }

    public ScalableImageMap(string xhtml)
    {
        // Interlocked.Increment gives each unnamed map a distinct number; the first becomes
        // "scmap1".
        int mapId = Interlocked.Increment (ref _nextMapId);
        this.Name = $"scmap{mapId}";
        _html = ParseImageMap(xhtml);
    }

    private static string ParseImageMap(string xhtml)
    {
        // look for our hack and replace it with a valid tag, could be all one element or perhaps mulitple
        if (_hidRe == null)
            _hidRe = _generatedHidRe();
        // Drops the bracketed HID marker but keeps any adjacent map tags: "</map>[:HID:]<map"
        // becomes "</map><map".
        xhtml = _hidRe.Replace(xhtml, "$1$2");

        StringBuilder sb = new StringBuilder();
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xhtml);
            XmlNodeList? areaList = doc.DocumentElement!.SelectNodes("area")!;
            if (areaList == null)
                return string.Empty;

            for (int i = 0; i < areaList!.Count; i++)
            {
                sb.Append(areaList[i]!.OuterXml);
            }
        }
        catch (Exception ex)
        {
            // Any parse failure surfaces as ArgumentException with the original as inner
            // exception.
            throw new ArgumentException("Error parsing XHTML image map", ex);
        }

        return sb.ToString();
    }

    public string Name { get; }

    private string LinkResolver(string href)
    {
        return href;
    }

    public string GetMapHtml(ImageMapLinkResolver linkResolver)
    {
        if (_hrefRe == null)
            _hrefRe = _generatedHrefRe();
        
        // A null resolver falls back to returning each href unchanged.
        linkResolver ??= LinkResolver;

        return _hrefRe.Replace(_html, m =>
        {
            string url = linkResolver(m.Groups[1].Value);
            return " href=\"" + url + "\"";
        });        
    }

    [GeneratedRegex("(</map>)?\\[:?HID:?\\](<map)?")]
    private static partial Regex _generatedHidRe();

    [GeneratedRegex(" href=\"([^\"]+)\"")]
    private static partial Regex _generatedHrefRe();
}
