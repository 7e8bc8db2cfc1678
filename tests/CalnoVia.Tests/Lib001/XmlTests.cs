/*
 * Tests the XML helpers: include resolution from files, XSLT transforms, element readers, XPath
 * quoting and loading a document over HTTP. A temporary root is created for each test instance and
 * deleted in Dispose. The remote fact runs a minimal HTTP server on a loopback TcpListener, which
 * answers two requests in order.
 */
using System.Net;
using System.Net.Sockets;
using CalnoVia.Xml;
using Xunit;

namespace CalnoVia.Tests.Lib001;

public sealed class XmlTests : IDisposable
{
    private readonly string _root = Path.Combine(Path.GetTempPath(), "cv001x-" + Guid.NewGuid().ToString("N"));

    public XmlTests() => Directory.CreateDirectory(_root);

    public void Dispose() => Directory.Delete(_root, true);

    [Fact]
    public void ResolveIncludesCopiesParagraphsInPlace()
    {
        Directory.CreateDirectory(Path.Combine(_root, "parts"));
        File.WriteAllText(Path.Combine(_root, "parts", "a.xml"), "<doc><p>1</p><x/><p>2</p></doc>");
        var document = new XmlDocument();
        document.LoadXml("<doc><p>0</p><include href='parts/a.xml'/><p>3</p></doc>");
        // The href is resolved against the root given to XmlResolveInclude. The p elements of the
        // included document take the place of the include element, and its x element is not
        // copied.
        document.ResolveIncludes(new XmlResolveInclude(_root));
        Assert.Equal("<doc><p>0</p><p>1</p><p>2</p><p>3</p></doc>", document.OuterXml);
    }

    [Fact]
    public void XmlTransformAppliesXslt()
    {
        var input = Path.Combine(_root, "in.xml");
        var xsl = Path.Combine(_root, "t.xsl");
        File.WriteAllText(input, "<names><n>Ann</n><n>Bob</n></names>");
        File.WriteAllText(xsl, """
            <xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
              <xsl:output method="text"/>
              <xsl:template match="/"><xsl:for-each select="names/n"><xsl:value-of select="."/>;</xsl:for-each></xsl:template>
            </xsl:stylesheet>
            """);
        // The two-argument Transform returns the output text. The three-argument form, which
        // writes to a path, throws an XsltException or a subclass for a value-of with no select
        // attribute.
        Assert.Equal("Ann;Bob;", new XmlTransform().Transform(input, xsl));
        File.WriteAllText(xsl, "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/'><xsl:value-of/></xsl:template></xsl:stylesheet>");
        Assert.ThrowsAny<System.Xml.Xsl.XsltException>(() => new XmlTransform().Transform(input, Path.Combine(_root, "out.xml"), xsl));
    }

    [Fact]
    public void XmlExtensionsReadAttributesAndChildren()
    {
        // CDATA content is returned as plain text.
        Assert.Equal("a & b", System.Xml.Linq.XElement.Parse("<c><![CDATA[a & b]]></c>").GetChildNodeText());
        var document = new XmlDocument();
        document.LoadXml("<r a='7' b='yes'><c>text</c></r>");
        var r = document.DocumentElement!;
        // A missing attribute gives the default passed in, 3, and the value "yes" reads as true.
        Assert.Equal(7, r.GetAttributeInteger("a"));
        Assert.Equal(3, r.GetAttributeInteger("zz", 3));
        Assert.True(r.GetAttributeBoolean("b"));
        Assert.Equal("text", r.GetChildValue("c"));
        Assert.Equal("none", r.GetChildValue("d", "none"));
        // A term holding double quotes is wrapped in single quotes. A term holding both kinds
        // still gives a working expression, as the SelectSingleNode query below shows.
        Assert.Equal("'say \"hi\"'", "say \"hi\"".XPathQuotedTerm());
        document.LoadXml("<r><c>it's \"x\"</c></r>");
        Assert.NotNull(document.SelectSingleNode("r/c[. = " + "it's \"x\"".XPathQuotedTerm() + "]"));
    }

    [Fact]
    public void RemoteDocumentLoadsFromLocalServer()
    {
        // Port 0 lets the system choose a free port, which is read back from LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var server = Task.Run(() =>
        {
            // Each answer reads the request lines up to the blank line that ends the headers, then
            // writes a response with Connection: close. The first answer is 200 with a small XML
            // body and the second is 404 with an empty body.
            foreach (var (status, body) in new[] { ("200 OK", "<ok>1</ok>"), ("404 Not Found", "") })
            {
                using var client = listener.AcceptTcpClient();
                using var stream = client.GetStream();
                var reader = new StreamReader(stream);
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                var bytes = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Type: text/xml\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n{body}");
                stream.Write(bytes, 0, bytes.Length);
            }
        });
        try
        {
            var remote = new RemoteDocument();
            Assert.Equal("1", remote.Load($"http://127.0.0.1:{port}/a.xml").DocumentElement!.InnerText);
            // The 404 surfaces as a WebException whose Response carries the status code.
            var ex = Assert.Throws<WebException>(() => remote.Load($"http://127.0.0.1:{port}/missing.xml"));
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)ex.Response).StatusCode);
            // Waits up to five seconds for the server to finish both answers. Stop in the finally
            // block closes the listener even when an assertion fails.
            server.Wait(5000);
        }
        finally
        {
            listener.Stop();
        }
    }
}
