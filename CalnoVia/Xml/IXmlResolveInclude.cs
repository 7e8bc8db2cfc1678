/*
 * Declares loading the XML document that an include reference names.
 */
using System.Xml;

namespace CalnoVia.Xml
{
    public interface IXmlResolveInclude
    {
        XmlDocument Resolve(string reference);
    }
}
