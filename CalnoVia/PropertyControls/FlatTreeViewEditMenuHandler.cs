/*
 * Connects the shared Edit menu to tree views of property items. GetCommandState enables Copy when
 * a node is selected and Paste when the control belongs to a PropertyControlTree and the clipboard
 * holds item XML. Delete and Open Editor need both a selected node and a PropertyControlTree. Copy
 * wraps a node's XmlElement in an item element carrying its k attribute and the file version, then
 * puts it on the clipboard as plain text and under a private PropertyItemXml format. Nodes without
 * an XmlElement tag copy their dotted path instead. Paste reads only the private format, and
 * Delete and Open Editor pass the selected node to the tree.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CalnoVia.Menus;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Xml;

namespace CalnoVia.PropertyControls
{
    public class FlatTreeViewEditMenuHandler : IEditMenuControlHandler
    {
        #region construction

        public FlatTreeViewEditMenuHandler(PropertiesContext propertiesContext)
        {
            _pc = propertiesContext;
        }

        #endregion

        #region implementation

        /// <summary>
        /// Root element name that marks clipboard XML as a pasteable item.
        /// </summary>
        const string kItemElement = "item";
        const string kVersionAttribute = "version";

        static bool ClipboardHasItemXml()
        {
            return ClipboardHasItemXml(GetXmlFromClipboard());
        }

        /// <summary>
        /// False for a null document or a null root, and for any root name other than item.
        /// </summary>
        static bool ClipboardHasItemXml(XmlDocument xmlDocument)
        {
            return (null != xmlDocument) ? xmlDocument.DocumentElement?.Name == kItemElement : false;
        }

        static void PutItemXmlOnClipboard(string xml)
        {
            // The text copy lets other programs paste the XML; the private format is the one
            // GetXmlFromClipboard reads back.
            var dataObject = new System.Windows.Forms.DataObject();
            dataObject.SetData(System.Windows.Forms.DataFormats.Text, xml);
            dataObject.SetData("PropertyItemXml", xml);
            System.Windows.Forms.Clipboard.SetDataObject(dataObject);
        }

        static XmlDocument GetXmlFromClipboard()
        {
            XmlDocument xmlDocument = null;
            // A missing or empty entry gives null, and malformed XML is caught and also gives
            // null, so callers treat both as no item.
            if (System.Windows.Forms.Clipboard.TryGetData("PropertyItemXml", out string xml) && !string.IsNullOrEmpty(xml))
            {
                try
                {
                    xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(xml);
                }
                catch (XmlException)
                {
                    xmlDocument = null;
                }
            }
            return xmlDocument;
        }

        /// <summary>
        /// For an element with k="font" and file version V, the result is the element's outer XML
        /// inside an item element with k="font" and version="V". A missing k becomes an empty
        /// value.
        /// </summary>
        void GetItemXmlForClipboard(StringBuilder sb, XmlElement element)
        {
            // This builds the <item ...> wrapper, using the object key of this node and the file's version.
            var hb = new Html.HtmlBuilder(sb);
            hb.TagOpen(kItemElement,
                Html.HtmlUtility.GetAttribute("k", element.GetAttributeValue("k", string.Empty)),
                Html.HtmlUtility.GetAttribute(kVersionAttribute, _pc.File.GetVersionString()));
            hb.Append(element.OuterXml.ToString());
            hb.TagClose();
        }

        /// <summary>
        /// Recurses to the root first, so a node Size under Fonts under Root yields
        /// Root.Fonts.Size.
        /// </summary>
        static void GetPath(StringBuilder sb, System.Windows.Forms.TreeNode node)
        {
            if (node.Parent != null) GetPath(sb, node.Parent);
            if (sb.Length > 0) sb.Append('.');
            sb.Append(node.Text);
        }

        readonly PropertiesContext _pc;

        #endregion
        #region IEditMenuControlHandler Members

        public EditMenuCommandState GetCommandState(EditMenuManager editMenuManager, object obj)
        {
            var emcs = EditMenuCommandState.None;
            // Any object other than a TreeView gets None.
            if (obj is System.Windows.Forms.TreeView ctl)
            {
                var hasSelection = ctl.SelectedNode != null;
                if (hasSelection) emcs |= EditMenuCommandState.Copy;
                // If there is a tree control AND clipboard has our item XML, we can paste.
                var tree = PropertyControlTree.GetTreeFromControl(ctl);
                // Reads and parses the clipboard each time the state is queried.
                if (tree != null && ClipboardHasItemXml()) emcs |= EditMenuCommandState.Paste;
                if (hasSelection && tree != null) emcs |= EditMenuCommandState.Delete;
                if (hasSelection && tree != null) emcs |= EditMenuCommandState.OpenEditor;
            }
            return emcs;
        }

        public void Undo(EditMenuManager editMenuManager, object obj) { throw new NotImplementedException(); }
        public void Redo(EditMenuManager editMenuManager, object obj) { throw new NotImplementedException(); }
        public void Cut(EditMenuManager editMenuManager, object obj) { throw new NotImplementedException(); }

        public void Copy(EditMenuManager editMenuManager, object obj)
        {
            if (obj is System.Windows.Forms.TreeView ctl)
            {
                // The pooled builder is returned in the finally block even if a clipboard call
                // throws.
                var sb = CalnoVia.Text.StringBuilderPool.Get();
                try
                {
                    // Nodes backed by an XmlElement copy pasteable item XML; other nodes copy only
                    // their path as text.
                    if (ctl.SelectedNode?.Tag is XmlElement node)
                    {
                        GetItemXmlForClipboard(sb, node);
                        PutItemXmlOnClipboard(sb.ToString());
                    }
                    else if (ctl.SelectedNode != null)
                    {
                        GetPath(sb, ctl.SelectedNode);
                        System.Windows.Forms.Clipboard.SetText(sb.ToString());
                    }
                }
                finally
                {
                    CalnoVia.Text.StringBuilderPool.Return(sb);
                }
            }
        }

        public void Paste(EditMenuManager editMenuManager, object obj)
        {
            if (obj is System.Windows.Forms.TreeView ctl)
            {
                var tree = PropertyControlTree.GetTreeFromControl(ctl);
                var xdoc = GetXmlFromClipboard();
                // Checked again here because the clipboard may have changed since the menu state
                // was computed, and other XML under the same format is ignored.
                if (tree != null && xdoc != null && ClipboardHasItemXml(xdoc))
                {
                    tree.PasteItem(xdoc);
                }
            }
        }

        public void Delete(EditMenuManager editMenuManager, object obj)
        {
            if (obj is System.Windows.Forms.TreeView ctl)
            {
                var tree = PropertyControlTree.GetTreeFromControl(ctl);
                var node = ctl.SelectedNode;
                if (tree != null && node != null)
                {
                    tree.DeleteNode(node);
                }
            }
        }

        public void SelectAll(EditMenuManager editMenuManager, object obj) { throw new NotImplementedException(); }

        public void OpenEditor(EditMenuManager editMenuManager, object obj)
        {
            if (obj is System.Windows.Forms.TreeView ctl)
            {
                var tree = PropertyControlTree.GetTreeFromControl(ctl);
                var node = ctl.SelectedNode;
                if (tree != null && node != null)
                {
                    tree.EditNode(node);
                }
            }
        }

        /// <summary>
        /// The alternate editor command does the same as OpenEditor.
        /// </summary>
        public void OpenEditorAlt(EditMenuManager editMenuManager, object obj) { OpenEditor(editMenuManager, obj); }

        public void Custom1(EditMenuManager editMenuManager, object obj) { throw new NotImplementedException(); }
        public void Custom2(EditMenuManager editMenuManager, object obj) { throw new NotImplementedException(); }
        public void Custom3(EditMenuManager editMenuManager, object obj) { throw new NotImplementedException(); }
        public void Custom4(EditMenuManager editMenuManager, object obj) { throw new NotImplementedException(); }

        #endregion
    }
}
