/*
 * Edits a standalone XML document in the property editor dialog. The constructor loads the
 * document's root element through IExternalDocument and imports it into the XmlDocument behind the
 * context's file. Show opens a FormPropertyEditor on a shallow copy of the context rooted at that
 * element. The element is written back only when the dialog returns OK, and the file's Changed
 * flag is then put back to its earlier value. Window placement and splitter position live on the
 * shared context; they are restored on Load and stored on FormClosing.
 */
using System.Windows.Forms;
using System.Reflection;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Properties;
using System.Xml;
using CalnoVia.Xml;

namespace CalnoVia.PropertyControls
{
    public sealed class ExternalPropertyFileEditor
    {
        #region constructors

        public ExternalPropertyFileEditor(PropertiesContext propertiesContext, IExternalDocument externalDocument)
        {
            _pc = propertiesContext;
            _externalDocument = externalDocument;
            // Loading happens here, so the external document is read once per editor instance, not
            // on each Show.
            _dataElement = GetDataElement();
            WindowTitleSuffix = string.Empty;
        }

        #endregion

        #region methods

        public DialogResult Show()
        {
            // The element's k attribute selects the definitions group and supplies the title's
            // display name.
            var key = _dataElement.GetAttribute("k");

            return ShowPropertiesForm(_dataElement, key, "edit", 0);
        }

        #endregion

        #region accessors

        System.Xml.XmlElement GetDataElement()
        {
            var element = _externalDocument.Load();
            // A deep import gives a copy owned by the file's document but not inserted into its
            // tree, so edits touch only this copy until SaveDocument.
            return (System.Xml.XmlElement)_pc.File.DocumentElement.OwnerDocument.ImportNode(element, true);
        }

        void SaveDocument()
        {
            _externalDocument.Save(_dataElement);
        }

        #endregion

        #region callbacks

        void FormPropertyEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            var form = sender as FormPropertyEditor;
            if (form == null)
                return;
            // Saved on every close, whatever the dialog result, so the next editor opens at the
            // same place.
            _pc.ItemEditorWindowPlacement = CalnoVia.Windows.WindowPlacement.GetPlacement(form);
            _pc.EditorWindowSplitterDistance = form.SplitterDistance;
        }

        void FormPropertyEditor_Load(object sender, System.EventArgs e)
        {
            var form = sender as FormPropertyEditor;
            if (form == null)
                return;
            if (!string.IsNullOrEmpty(_pc.ItemEditorWindowPlacement))
            {
                Windows.WindowPlacement.SetPlacement(form, _pc.ItemEditorWindowPlacement);
                Windows.WindowVisible.EnsureVisible(form, 50, 50);
            }
            // Applied even when no placement was stored.
            form.SplitterDistance = _pc.EditorWindowSplitterDistance;
        }

        #endregion

        #region implementation

        DialogResult ShowPropertiesForm(XmlElement userItemElement, string key, string operation, int depth)
        {
            var form2Result = DialogResult.Cancel;

            // The group key, parent element and depth are set on the copy, leaving _pc's own
            // values as they were.
            var pc = _pc.ShallowCopy();
            pc.DefinitionsGroupKey = key;
            pc.ParentElement = userItemElement;
            pc.DepthInTreeItem = depth;

            using (var form2 = new FormPropertyEditor())
            {
                form2.Load += FormPropertyEditor_Load;
                form2.FormClosing += FormPropertyEditor_FormClosing;

                var titleText = _pc.GetName("ui.external-document-window-title");
                form2.Text = string.Format(titleText, _pc.GetName(key) + WindowTitleSuffix.Prefix(" - "));
                form2.Initialize(pc);

                // Captured so that edits to the external element, which belongs to the file's
                // document, do not leave the main file flagged as modified.
                var oldChanged = _pc.File.Changed;
                form2Result = form2.ShowDialog();
                if (log.IsDebugEnabled) log.Debug("ShowPropertiesForm ({1}) result={0} for {2}", form2Result.ToString(), operation, key);
                // Only OK saves; Cancel or any other close discards the in-memory edits.
                if (form2Result == DialogResult.OK)
                {
                    SaveDocument();
                }
                _pc.File.Changed = oldChanged;
            }

            return form2Result;
        }

        #endregion

        #region members

        static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());

        readonly PropertiesContext _pc;
        readonly IExternalDocument _externalDocument;
        readonly XmlElement _dataElement;
        
        #endregion

        #region properties

        public string WindowTitleSuffix { get; set; }

        #endregion
    }
}
