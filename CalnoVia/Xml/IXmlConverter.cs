/*
 * Declares a transform applied to a loaded XML document.
 */
using System.Xml;
using System;

namespace CalnoVia.Xml
{
    public interface IXmlConverter
    {
        void Convert(XmlDocument document);
    }
}
