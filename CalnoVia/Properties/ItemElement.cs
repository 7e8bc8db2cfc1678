/*
 * Builds an XML "item" element keyed by the "k" attribute, with an optional "v" value; the element
 * is created by the owner document but not inserted into it.
 */
using System;
using System.Xml;
using CalnoVia.Xml;

namespace CalnoVia.Properties
{
    public class ItemElement
    {
        public ItemElement(XmlDocument owner, string key, string value)
        {
            if (string.IsNullOrEmpty(key))
            {
                // An empty key throws this too, not only a null key.
                throw new ArgumentNullException("key");
            }

            Element = owner.CreateElement("item");
            Element.SetAttribute("k", key);

            // A null or empty value leaves out "v", so the two-argument constructor gives a
            // key-only element.
            if (!string.IsNullOrEmpty(value))
            {
                Element.SetAttributeOrInnerText("v", value);
            }
        }
        public ItemElement(XmlDocument owner, string key)
            : this(owner, key, String.Empty) { }

        public XmlElement Element { get; }
    }
}
