/*
 * Saves a most-recently-used list of file paths as an XML document with a files root and one file
 * element per path. Save writes the entries in list order, and Load reads them back in document
 * order, appending each one so the saved order is kept.
 */
using System.IO;
using System.Xml;
using CalnoVia.Xml;

namespace CalnoVia.Utility
{
    public class MostRecentlyUsedFileEntries : MostRecentlyUsed<string>
    {
        private const string kSelectFileElements = "/files/file";
        private const string kRootElement = "files";
        private const string kFileElement = "file";

        public MostRecentlyUsedFileEntries(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// The list is cleared without an event, and then only paths that still exist on disk are
        /// appended. AddItem raises ListChanged for each entry, and one more event follows even
        /// when nothing was loaded. Past capacity the tail keeps being replaced: capacity 2 with
        /// a,b,c loads as a,c.
        /// </summary>
        public void Load(string filePath)
        {
            items.Clear();

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);
            var fileNodes = xmlDoc.GetNodeList(kSelectFileElements);

            foreach (XmlElement element in fileNodes)
            {
                string filename = element.GetChildNodeText();
                if (File.Exists(filename))
                    AddItem(filename, false);
            }

            RaiseListChanged();
        }

        /// <summary>
        /// The declaration is inserted before the root because the root was appended first. Saving
        /// replaces any existing file at the path.
        /// </summary>
        public void Save(string filePath)
        {            
            XmlDocument xmlDoc = new XmlDocument();

            // Create Root Element and XML Declaration
            var root = (XmlElement)xmlDoc.AppendChild(xmlDoc.CreateElement(kRootElement));

            var newChild = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmlDoc.InsertBefore(newChild, root);

            // Append Text Nodes
            foreach (string entry in items)
            {
                var fileNode = xmlDoc.CreateElement(kFileElement);
                root.AppendChild(fileNode);
                var textNode = xmlDoc.CreateTextNode(entry);
                fileNode.AppendChild(textNode);
            }

            xmlDoc.Save(filePath);
        }
    }
}
