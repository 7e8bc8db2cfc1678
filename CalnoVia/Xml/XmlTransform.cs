using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;
using CalnoVia.Utility;

namespace CalnoVia.Xml;

/// <summary>
/// Perform XML to XML transforms given an XML source file and an XSL file.
/// </summary>
public class XmlTransform
{
    /// <summary>
    /// A single logger shared by all instances.
    /// </summary>
    private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());

    /// <summary>
    /// Transforms the specified XML source.
    /// </summary>
    /// <param name="inputFilePath">Path to the input file.</param>
    /// <param name="outputFilePath">Path to the file receiving transformed output.</param>
    /// <param name="xslFilePath">Path to the stylesheet.</param>
    public void Transform(string inputFilePath, string outputFilePath, string xslFilePath)
    {
        // progress records the current stage so the log tells a stylesheet load failure apart from
        // a transform failure.
        string progress = "loading '" + xslFilePath + "'";
        try
        {
            var transformer = new XslCompiledTransform();
            transformer.Load(xslFilePath);
            // Updated only after Load succeeds.
            progress = $"transforming '{inputFilePath}' to '{outputFilePath}'";
            transformer.Transform(inputFilePath, outputFilePath);
        }
        catch (XsltException xe)
        {
            // In our case, the first message () tells us the XSL file's name at line
            // 2, position 36...this is really all we know, the inner exception gives us
            // the real problem (our xhtml is wrong.
            log.Error("Error {0}: {1}", progress, xe.Message);
            // XsltException is logged and rethrown, so the caller learns that the output file
            // may be absent or incomplete.
            if (xe.InnerException != null)
            {
                log.Info(xe.InnerException.Message);
            }
            throw;
        }
        catch (Exception xe)
        {
            // Something unexpected
            log.Error("Error {0}: {1}", progress, xe.Message);
            // Other exceptions are logged and rethrown with their stack intact.
            throw;
        }
    }

    /// <summary>
    /// Transform the specified XML source.
    /// </summary>
    /// <param name="inputFilePath">Path to the input file.</param>
    /// <param name="outputFilePath">Path to the file receiving transformed output.</param>
    /// <param name="xslStream">StreamReader to the XSL document (probably from an embedded resource).</param>
    /// <param name="xslName">Name of the XSL document (just used in logging and error reporting).</param>
    public void Transform(string inputFilePath, string outputFilePath, StreamReader xslStream, string xslName)
    {
        string progress = "loading '" + xslName + "'";
        try
        {
            var transformer = new XslCompiledTransform();
            // DtdProcessing.Parse lets stylesheets with a DOCTYPE load. The default setting
            // rejects them. CloseInput stays false, so the caller keeps ownership of xslStream.
            using (var r = XmlReader.Create(xslStream, new() { DtdProcessing = DtdProcessing.Parse }))
            {
                transformer.Load(r);
            }
            progress = $"transforming '{inputFilePath}' to '{outputFilePath}'";
            transformer.Transform(inputFilePath, outputFilePath);
        }
        catch (XsltException xe)
        {
            // The first message () tells us the XSL file's name at line 2, position 36...this is really all we know,
            // the inner exception gives us the real problem (our xhtml is wrong).
            log.Error("Error {0}: {1}", progress, xe.Message);
            // As in the path-based overload, XsltException is logged and rethrown.
            if (xe.InnerException != null)
            {
                log.Info(xe.InnerException.Message);
            }
            throw;
        }
        catch (Exception xe)
        {
            // Something unexpected
            log.Error("Error {0}: {1}", progress, xe.Message);
            throw;
        }
    }

    /// <summary>
    /// Transforms input XML file as specified by given style sheet, writing to the given <see cref="XmlWriter"/>.
    /// </summary>
    /// <param name="inputFilePath">XML source data.</param>
    /// <param name="xmlWriter">Final destination for the transformation.</param>
    /// <param name="xslFilePath">XSLT Style Sheet controlling the transformation.</param>
    public void Transform(string inputFilePath, XmlWriter xmlWriter, string xslFilePath)
    {
        string progress = "loading '" + xslFilePath + "'";
        try
        {
            // Keeping whitespace preserves whitespace text nodes in the stylesheet that could
            // affect output.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Parse,
                IgnoreWhitespace = false
            };

            using XmlReader reader = XmlReader.Create(xslFilePath, settings);
            XslCompiledTransform transformer = new XslCompiledTransform();
            transformer.Load(reader);

            settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Parse
            };

            using XmlReader input = XmlReader.Create(inputFilePath, settings);
            progress = "transforming '" + inputFilePath + "'";
            // xmlWriter belongs to the caller and is neither flushed nor closed here.
            transformer.Transform(input, xmlWriter);
        }
        catch (XsltException xe)
        {
            // Something went wrong, log information about the transform
            log.Error("Error {0}: {1} at {2}:{3}", progress, xe.Message, xe.LineNumber, xe.LinePosition);
            if (xe.InnerException != null)
            {
                log.Info(xe.InnerException.Message);
            }
            // Like the file-to-file overloads, this one rethrows after logging.
            throw;
        }
        catch (Exception xe)
        {
            // Something unexpected
            log.Error("Error {0}: {1}", progress, xe.Message);
            throw;
        }
    }

    /// <summary>
    /// Transform the specified XML source, returning the result as a string.
    /// </summary>
    /// <param name="inputFilePath">Input XML pathname.</param>
    /// <param name="xslFilePath">Path to XSL.</param>
    /// <returns>Transformation results, as a string.</returns>
    public string Transform(string inputFilePath, string xslFilePath)
    {
        string progress = "loading '" + xslFilePath + "'";
        try
        {
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Parse,
                IgnoreWhitespace = false
            };

            using XmlReader reader = XmlReader.Create(xslFilePath, settings);
            XslCompiledTransform transformer = new XslCompiledTransform();
            transformer.Load(reader);

            settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Parse
            };

            using XmlReader input = XmlReader.Create(inputFilePath, settings);
            using StringWriter sw = new StringWriter();
            using XmlWriter writer = XmlWriter.Create(sw, transformer.OutputSettings);
            progress = "transforming '" + inputFilePath + "'";
            transformer.Transform(input, writer);
            // Flush is required before reading sw. The writer is disposed only after return, so
            // unflushed output would be lost.
            writer.Flush();
            return sw.ToString();
        }
        catch (XsltException xe)
        {
            // Something went wrong, log information about the transform
            log.Error("Error {0}: {1} at {2}:{3}", progress, xe.Message, xe.LineNumber, xe.LinePosition);
            if (xe.InnerException != null)
            {
                log.Info(xe.InnerException.Message);
            }
            throw;
        }
        catch (Exception xe)
        {
            // Something unexpected
            log.Error("Error {0}: {1}", progress, xe.Message);
            throw;
        }
    }
}
