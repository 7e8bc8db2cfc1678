/*
 * Provides a base Windows Forms window that takes its light or dark mode and theme colour from
 * FlatCake and builds a menubar whose top-level menus and command items are all created disabled,
 * most of them also hidden, for derived forms to enable. The constructor picks the mode, builds
 * the controls, subscribes to FlatCake's shared Changed event and repaints; Dispose removes that
 * subscription. Derived forms must call SetPropertiesContext first, because InitializeMessenger,
 * InitializeEditMenuManager and OpenFormAbout throw without a context. InitializeMenuManager must
 * also run before InitializeEditMenuManager, which reads the MenuManager property and throws while
 * it is unset.
 */
using FlatCake;
using FlatCake.Colors;
using CalnoVia.Menus;
using FlatCake.FlatOptions;
using CalnoVia.Properties;
using CalnoVia.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CalnoVia.PropertyControls
{
    public class FormBase : Form
    {
        /// <summary>
        /// Optional properties control; if it is set before InitializeEditMenuManager runs, its
        /// EditStateChanged event refreshes the Edit menu.
        /// </summary>
        protected PropertiesControl? _psc;
        /// <summary>
        /// Stays empty until SetPropertiesContext copies the context's DefinitionsGroupKey into it.
        /// </summary>
        protected string _formGroupKey = String.Empty;
        protected PropertiesContext? _pc;

        /// <summary>
        /// Both managers stay null until their Initialize methods run, and their public properties
        /// throw until then.
        /// </summary>
        private MenuManager? _menuManager;
        private EditMenuManager? _editMenuManager;

        private System.ComponentModel.IContainer? components;
        private MenuStrip menubar;
        private ToolStripMenuItem menuFile;
        private ToolStripMenuItem menuItemFileNew;
        private ToolStripMenuItem menuItemFileNewLanguage;
        private ToolStripMenuItem menuItemFileOpen;
        private ToolStripSeparator menuItemFileSeparator1;
        private ToolStripMenuItem menuItemFileSave;
        private ToolStripMenuItem menuItemFileSaveAs;
        private ToolStripSeparator menuItemFileSeparator2;
        private ToolStripMenuItem menuItemFilePrint;
        private ToolStripMenuItem menuItemFilePrintPreview;
        private ToolStripSeparator menuItemFileSeparator5;
        private ToolStripMenuItem menuItemFileExit;
        private ToolStripMenuItem menuEdit;
        private ToolStripMenuItem menuItemEditUndo;
        private ToolStripMenuItem menuItemEditRedo;
        private ToolStripSeparator menuItemEditSeparator1;
        private ToolStripMenuItem menuItemEditCut;
        private ToolStripMenuItem menuItemEditCopy;
        private ToolStripMenuItem menuItemEditPaste;
        private ToolStripSeparator menuItemEditSeparator2;
        private ToolStripMenuItem menuItemEditSelectAll;
        private ToolStripMenuItem menuCustomize;
        private ToolStripMenuItem menuHelp;
        private ToolStripMenuItem menuItemHelpCurrent;
        private ToolStripSeparator menuItemHelpSeparatorCustomStart;
        private ToolStripMenuItem menuItemHelpAbout;
        private ToolStripMenuItem menuItemEditDelete;
        private ToolStripMenuItem menuItemFileRecent;
        private ToolStripMenuItem menuItemFileClose;
        private ToolStripSeparator menuItemFileSeparatorCustomEnd;
        private ToolStripSeparator menuItemFileSeparatorCustomStart;
        private ToolStripMenuItem menuItemFileSaveAndClose;
        private ToolStripMenuItem menuItemFileCancel;
        private ToolStripMenuItem menuItemEditRestoreDefault;
        private ToolStripSeparator menuItemEditSeparator3;
        private ToolStripMenuItem menuItemEditEditor;
        private ToolStripMenuItem menuItemEditEditorAlternate;
        private ToolStripSeparator menuItemHelpSeparatorCustomEnd;

        protected static readonly ILogger log =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

        #region Constructor, Destructor and Initialize methods

        // Shared initialization state across all FormBase instances.
        private static bool haveFirstForm = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormBase"/> class.
        /// </summary>
        public FormBase()
        {
            // Binary mode (dark/light): use the preference when set; fall back
            // to querying the OS when the preference is Auto.
            if ((ColorModeType)ApplicationInformation.UserInterfaceColorMode != ColorModeType.Auto)
            {
                FlatOptions.Options.SetInitialMode(
                    (ColorModeType)ApplicationInformation.UserInterfaceColorMode == ColorModeType.Light
                        ? FlatMode.Light : FlatMode.Dark);
            }
            else
            {
                // An OS result of 0 selects Dark and any other value selects Light, so 1 gives
                // Light.
                int osMode = FlatCake.Native.Windows.GetColorMode(false);
                FlatOptions.Options.SetInitialMode(
                    osMode == 0 ? FlatMode.Dark : FlatMode.Light);
            }

            // The theme color is an app-wide preference: apply it on the first form only.
            if (!haveFirstForm)
            {
                // The static flag is never reset, so forms built later do not reapply
                // UserInterfaceThemeColor even if that preference has changed since.
                FlatOptions.Options.Color = (FlatCakeColor)ApplicationInformation.UserInterfaceThemeColor;
                haveFirstForm = true;
            }

            InitializeComponent();

            // Repaint whenever the FlatCake options change.
            FlatOptions.Options.Changed += FlatCake_Changed;

            // This must follow InitializeComponent, because it reads menubar.Font and menubar is
            // only created there.
            UpdateFontsAndColors();
        }

        /// <summary>
        /// Reacts to FlatCake options changes by repainting this form.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event arguments.</param>
        private void FlatCake_Changed(object? sender, EventArgs e)
        {
            UpdateFontsAndColors();
        }

        /// <summary>
        /// Reapplies FlatCake's title-bar mode, menu renderer, background color and menubar font.
        /// </summary>
        private void UpdateFontsAndColors()
        {
            // Tint the native title bar to the current FlatCake mode.
            Options.SetWindowMode(this);

            // Switch to FlatCake's dark/light menu renderer matching the current mode.
            Options.SetMenuRenderer();

            // The background is looked up from the current mode each time, so a Changed event that
            // switches the mode also recolours an open form.
            BackColor = FlatPaint.FormColor.BackColor(Options.Mode);

            // Keep the menubar aligned with FlatCake's label font size.
            menubar.Font = new Font(menubar.Font.FontFamily, Options.LabelFont.Size);
        }

        /// <summary>
        /// Builds the File, Edit, Customize and Help menus, giving each item a Tag key and default
        /// Text; only the About item gets a Click handler here, so derived code must wire any other
        /// command it enables.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormBase));
            menubar = new MenuStrip();
            menuFile = new ToolStripMenuItem();
            menuItemFileNew = new ToolStripMenuItem();
            menuItemFileNewLanguage = new ToolStripMenuItem();
            menuItemFileOpen = new ToolStripMenuItem();
            menuItemFileRecent = new ToolStripMenuItem();
            menuItemFileSeparator1 = new ToolStripSeparator();
            menuItemFileSave = new ToolStripMenuItem();
            menuItemFileSaveAndClose = new ToolStripMenuItem();
            menuItemFileSaveAs = new ToolStripMenuItem();
            menuItemFileSeparator2 = new ToolStripSeparator();
            menuItemFileClose = new ToolStripMenuItem();
            menuItemFileCancel = new ToolStripMenuItem();
            menuItemFileSeparatorCustomStart = new ToolStripSeparator();
            menuItemFileSeparatorCustomEnd = new ToolStripSeparator();
            menuItemFilePrint = new ToolStripMenuItem();
            menuItemFilePrintPreview = new ToolStripMenuItem();
            menuItemFileSeparator5 = new ToolStripSeparator();
            menuItemFileExit = new ToolStripMenuItem();
            menuEdit = new ToolStripMenuItem();
            menuItemEditUndo = new ToolStripMenuItem();
            menuItemEditRedo = new ToolStripMenuItem();
            menuItemEditRestoreDefault = new ToolStripMenuItem();
            menuItemEditSeparator1 = new ToolStripSeparator();
            menuItemEditCut = new ToolStripMenuItem();
            menuItemEditCopy = new ToolStripMenuItem();
            menuItemEditPaste = new ToolStripMenuItem();
            menuItemEditDelete = new ToolStripMenuItem();
            menuItemEditSeparator2 = new ToolStripSeparator();
            menuItemEditSelectAll = new ToolStripMenuItem();
            menuItemEditSeparator3 = new ToolStripSeparator();
            menuItemEditEditor = new ToolStripMenuItem();
            menuItemEditEditorAlternate = new ToolStripMenuItem();
            menuCustomize = new ToolStripMenuItem();
            menuHelp = new ToolStripMenuItem();
            menuItemHelpCurrent = new ToolStripMenuItem();
            menuItemHelpSeparatorCustomStart = new ToolStripSeparator();
            menuItemHelpSeparatorCustomEnd = new ToolStripSeparator();
            menuItemHelpAbout = new ToolStripMenuItem();
            menubar.SuspendLayout();
            SuspendLayout();
            // 
            // menubar
            // 
            menubar.Items.AddRange(new ToolStripItem[] { menuFile, menuEdit, menuCustomize, menuHelp });
            menubar.LayoutStyle = ToolStripLayoutStyle.Flow;
            menubar.Location = new Point(0, 0);
            menubar.Name = "menubar";
            menubar.Size = new Size(800, 23);
            menubar.TabIndex = 0;
            menubar.Text = "menuStrip1";
            // 
            // menuFile
            // 
            menuFile.DropDownItems.AddRange(new ToolStripItem[] { menuItemFileNew, menuItemFileNewLanguage, menuItemFileOpen, menuItemFileRecent, menuItemFileSeparator1, menuItemFileSave, menuItemFileSaveAndClose, menuItemFileSaveAs, menuItemFileSeparator2, menuItemFileClose, menuItemFileCancel, menuItemFileSeparatorCustomStart, menuItemFileSeparatorCustomEnd, menuItemFilePrint, menuItemFilePrintPreview, menuItemFileSeparator5, menuItemFileExit });
            menuFile.Enabled = false;
            menuFile.Name = "menuFile";
            menuFile.Size = new Size(37, 19);
            menuFile.Tag = "ui.menu-file";
            menuFile.Text = "&File";
            // 
            // menuItemFileNew
            // 
            menuItemFileNew.Enabled = false;
            menuItemFileNew.Image = (Image)resources.GetObject("menuItemFileNew.Image");
            menuItemFileNew.ImageTransparentColor = Color.Magenta;
            menuItemFileNew.Name = "menuItemFileNew";
            menuItemFileNew.ShortcutKeys = Keys.Control | Keys.N;
            menuItemFileNew.Size = new Size(172, 22);
            menuItemFileNew.Tag = "ui.menu-file-new";
            menuItemFileNew.Text = "&New";
            menuItemFileNew.Visible = false;
            // 
            // menuItemFileNewLanguage
            // 
            menuItemFileNewLanguage.Enabled = false;
            menuItemFileNewLanguage.Name = "menuItemFileNewLanguage";
            menuItemFileNewLanguage.Size = new Size(172, 22);
            menuItemFileNewLanguage.Tag = "ui.menu-file-new-language";
            menuItemFileNewLanguage.Text = "New";
            menuItemFileNewLanguage.Visible = false;
            // 
            // menuItemFileOpen
            // 
            menuItemFileOpen.Enabled = false;
            menuItemFileOpen.Image = (Image)resources.GetObject("menuItemFileOpen.Image");
            menuItemFileOpen.ImageTransparentColor = Color.Magenta;
            menuItemFileOpen.Name = "menuItemFileOpen";
            menuItemFileOpen.ShortcutKeys = Keys.Control | Keys.O;
            menuItemFileOpen.Size = new Size(172, 22);
            menuItemFileOpen.Tag = "ui.menu-file-open";
            menuItemFileOpen.Text = "&Open";
            menuItemFileOpen.Visible = false;
            // 
            // menuItemFileRecent
            // 
            menuItemFileRecent.Enabled = false;
            menuItemFileRecent.Name = "menuItemFileRecent";
            menuItemFileRecent.Size = new Size(172, 22);
            menuItemFileRecent.Tag = "ui.menu-file-recent";
            menuItemFileRecent.Text = "&Recent Files";
            menuItemFileRecent.Visible = false;
            // 
            // menuItemFileSeparator1
            // 
            menuItemFileSeparator1.Name = "menuItemFileSeparator1";
            menuItemFileSeparator1.Size = new Size(169, 6);
            menuItemFileSeparator1.Visible = false;
            // 
            // menuItemFileSave
            // 
            menuItemFileSave.Enabled = false;
            menuItemFileSave.Image = (Image)resources.GetObject("menuItemFileSave.Image");
            menuItemFileSave.ImageTransparentColor = Color.Magenta;
            menuItemFileSave.Name = "menuItemFileSave";
            menuItemFileSave.ShortcutKeys = Keys.Control | Keys.S;
            menuItemFileSave.Size = new Size(172, 22);
            menuItemFileSave.Tag = "ui.menu-file-save";
            menuItemFileSave.Text = "&Save";
            menuItemFileSave.Visible = false;
            // 
            // menuItemFileSaveAndClose
            // 
            menuItemFileSaveAndClose.Enabled = false;
            menuItemFileSaveAndClose.Name = "menuItemFileSaveAndClose";
            menuItemFileSaveAndClose.ShortcutKeys = Keys.F9;
            menuItemFileSaveAndClose.Size = new Size(172, 22);
            menuItemFileSaveAndClose.Tag = "ui.menu-file-save-and-close";
            menuItemFileSaveAndClose.Text = "Save and Close";
            menuItemFileSaveAndClose.Visible = false;
            // 
            // menuItemFileSaveAs
            // 
            menuItemFileSaveAs.Enabled = false;
            menuItemFileSaveAs.Name = "menuItemFileSaveAs";
            menuItemFileSaveAs.Size = new Size(172, 22);
            menuItemFileSaveAs.Tag = "ui.menu-file-save-as";
            menuItemFileSaveAs.Text = "Save &As";
            menuItemFileSaveAs.Visible = false;
            // 
            // menuItemFileSeparator2
            // 
            menuItemFileSeparator2.Name = "menuItemFileSeparator2";
            menuItemFileSeparator2.Size = new Size(169, 6);
            menuItemFileSeparator2.Visible = false;
            // 
            // menuItemFileClose
            // 
            menuItemFileClose.Enabled = false;
            menuItemFileClose.Name = "menuItemFileClose";
            menuItemFileClose.Size = new Size(172, 22);
            menuItemFileClose.Tag = "ui.menu-file-close";
            menuItemFileClose.Text = "&Close";
            menuItemFileClose.Visible = false;
            // 
            // menuItemFileCancel
            // 
            menuItemFileCancel.Enabled = false;
            menuItemFileCancel.Name = "menuItemFileCancel";
            menuItemFileCancel.Size = new Size(172, 22);
            menuItemFileCancel.Tag = "ui.menu-file-cancel-changes";
            menuItemFileCancel.Text = "Cancel Changes";
            menuItemFileCancel.Visible = false;
            // 
            // menuItemFileSeparatorCustomStart
            // 
            menuItemFileSeparatorCustomStart.Name = "menuItemFileSeparatorCustomStart";
            menuItemFileSeparatorCustomStart.Size = new Size(169, 6);
            menuItemFileSeparatorCustomStart.Visible = false;
            // 
            // menuItemFileSeparatorCustomEnd
            // 
            menuItemFileSeparatorCustomEnd.Name = "menuItemFileSeparatorCustomEnd";
            menuItemFileSeparatorCustomEnd.Size = new Size(169, 6);
            menuItemFileSeparatorCustomEnd.Visible = false;
            // 
            // menuItemFilePrint
            // 
            menuItemFilePrint.Enabled = false;
            menuItemFilePrint.Image = (Image)resources.GetObject("menuItemFilePrint.Image");
            menuItemFilePrint.ImageTransparentColor = Color.Magenta;
            menuItemFilePrint.Name = "menuItemFilePrint";
            menuItemFilePrint.ShortcutKeys = Keys.Control | Keys.P;
            menuItemFilePrint.Size = new Size(172, 22);
            menuItemFilePrint.Tag = "ui.menu-file-print";
            menuItemFilePrint.Text = "&Print";
            menuItemFilePrint.Visible = false;
            // 
            // menuItemFilePrintPreview
            // 
            menuItemFilePrintPreview.Enabled = false;
            menuItemFilePrintPreview.Image = (Image)resources.GetObject("menuItemFilePrintPreview.Image");
            menuItemFilePrintPreview.ImageTransparentColor = Color.Magenta;
            menuItemFilePrintPreview.Name = "menuItemFilePrintPreview";
            menuItemFilePrintPreview.Size = new Size(172, 22);
            menuItemFilePrintPreview.Tag = "ui.menu-file-print-preview";
            menuItemFilePrintPreview.Text = "Print Pre&view";
            menuItemFilePrintPreview.Visible = false;
            // 
            // menuItemFileSeparator5
            // 
            menuItemFileSeparator5.Name = "menuItemFileSeparator5";
            menuItemFileSeparator5.Size = new Size(169, 6);
            menuItemFileSeparator5.Visible = false;
            // 
            // menuItemFileExit
            // 
            menuItemFileExit.Enabled = false;
            menuItemFileExit.Name = "menuItemFileExit";
            menuItemFileExit.Size = new Size(172, 22);
            menuItemFileExit.Tag = "ui.menu-file-exit";
            menuItemFileExit.Text = "E&xit";
            menuItemFileExit.Visible = false;
            // 
            // menuEdit
            // 
            menuEdit.DropDownItems.AddRange(new ToolStripItem[] { menuItemEditUndo, menuItemEditRedo, menuItemEditRestoreDefault, menuItemEditSeparator1, menuItemEditCut, menuItemEditCopy, menuItemEditPaste, menuItemEditDelete, menuItemEditSeparator2, menuItemEditSelectAll, menuItemEditSeparator3, menuItemEditEditor, menuItemEditEditorAlternate });
            menuEdit.Enabled = false;
            menuEdit.Name = "menuEdit";
            menuEdit.Size = new Size(39, 19);
            menuEdit.Tag = "ui.menu-edit";
            menuEdit.Text = "&Edit";
            // 
            // menuItemEditUndo
            // 
            menuItemEditUndo.Enabled = false;
            menuItemEditUndo.Name = "menuItemEditUndo";
            menuItemEditUndo.ShortcutKeys = Keys.Control | Keys.Z;
            menuItemEditUndo.Size = new Size(239, 22);
            menuItemEditUndo.Tag = "ui.menu-edit-undo";
            menuItemEditUndo.Text = "&Undo";
            menuItemEditUndo.Visible = false;
            // 
            // menuItemEditRedo
            // 
            menuItemEditRedo.Enabled = false;
            menuItemEditRedo.Name = "menuItemEditRedo";
            menuItemEditRedo.ShortcutKeys = Keys.Control | Keys.Y;
            menuItemEditRedo.Size = new Size(239, 22);
            menuItemEditRedo.Tag = "ui.menu-edit-redo";
            menuItemEditRedo.Text = "&Redo";
            menuItemEditRedo.Visible = false;
            // 
            // menuItemEditRestoreDefault
            // 
            menuItemEditRestoreDefault.Enabled = false;
            menuItemEditRestoreDefault.Name = "menuItemEditRestoreDefault";
            menuItemEditRestoreDefault.ShortcutKeys = Keys.Control | Keys.R;
            menuItemEditRestoreDefault.Size = new Size(239, 22);
            menuItemEditRestoreDefault.Tag = "ui.menu-edit-restore-default";
            menuItemEditRestoreDefault.Text = "Restore &Default Value";
            menuItemEditRestoreDefault.Visible = false;
            // 
            // menuItemEditSeparator1
            // 
            menuItemEditSeparator1.Name = "menuItemEditSeparator1";
            menuItemEditSeparator1.Size = new Size(236, 6);
            menuItemEditSeparator1.Visible = false;
            // 
            // menuItemEditCut
            // 
            menuItemEditCut.Enabled = false;
            menuItemEditCut.Image = (Image)resources.GetObject("menuItemEditCut.Image");
            menuItemEditCut.ImageTransparentColor = Color.Magenta;
            menuItemEditCut.Name = "menuItemEditCut";
            menuItemEditCut.ShortcutKeys = Keys.Control | Keys.X;
            menuItemEditCut.Size = new Size(239, 22);
            menuItemEditCut.Tag = "ui.menu-edit-cut";
            menuItemEditCut.Text = "Cu&t";
            menuItemEditCut.Visible = false;
            // 
            // menuItemEditCopy
            // 
            menuItemEditCopy.Enabled = false;
            menuItemEditCopy.Image = (Image)resources.GetObject("menuItemEditCopy.Image");
            menuItemEditCopy.ImageTransparentColor = Color.Magenta;
            menuItemEditCopy.Name = "menuItemEditCopy";
            menuItemEditCopy.ShortcutKeys = Keys.Control | Keys.C;
            menuItemEditCopy.Size = new Size(239, 22);
            menuItemEditCopy.Tag = "ui.menu-edit-copy";
            menuItemEditCopy.Text = "&Copy";
            menuItemEditCopy.Visible = false;
            // 
            // menuItemEditPaste
            // 
            menuItemEditPaste.Enabled = false;
            menuItemEditPaste.Image = (Image)resources.GetObject("menuItemEditPaste.Image");
            menuItemEditPaste.ImageTransparentColor = Color.Magenta;
            menuItemEditPaste.Name = "menuItemEditPaste";
            menuItemEditPaste.ShortcutKeys = Keys.Control | Keys.V;
            menuItemEditPaste.Size = new Size(239, 22);
            menuItemEditPaste.Tag = "ui.menu-edit-paste";
            menuItemEditPaste.Text = "&Paste";
            menuItemEditPaste.Visible = false;
            // 
            // menuItemEditDelete
            // 
            menuItemEditDelete.Enabled = false;
            menuItemEditDelete.Name = "menuItemEditDelete";
            menuItemEditDelete.Size = new Size(239, 22);
            menuItemEditDelete.Tag = "ui.menu-edit-delete";
            menuItemEditDelete.Text = "&Delete";
            menuItemEditDelete.Visible = false;
            // 
            // menuItemEditSeparator2
            // 
            menuItemEditSeparator2.Name = "menuItemEditSeparator2";
            menuItemEditSeparator2.Size = new Size(236, 6);
            menuItemEditSeparator2.Visible = false;
            // 
            // menuItemEditSelectAll
            // 
            menuItemEditSelectAll.Enabled = false;
            menuItemEditSelectAll.Name = "menuItemEditSelectAll";
            menuItemEditSelectAll.Size = new Size(239, 22);
            menuItemEditSelectAll.Tag = "ui.menu-edit-select-all";
            menuItemEditSelectAll.Text = "Select &All";
            menuItemEditSelectAll.Visible = false;
            // 
            // menuItemEditSeparator3
            // 
            menuItemEditSeparator3.Name = "menuItemEditSeparator3";
            menuItemEditSeparator3.Size = new Size(236, 6);
            menuItemEditSeparator3.Visible = false;
            // 
            // menuItemEditEditor
            // 
            menuItemEditEditor.Enabled = false;
            menuItemEditEditor.Name = "menuItemEditEditor";
            menuItemEditEditor.ShortcutKeys = Keys.F7;
            menuItemEditEditor.Size = new Size(239, 22);
            menuItemEditEditor.Tag = "ui.menu-edit-open-editor";
            menuItemEditEditor.Text = "&Open Editor";
            menuItemEditEditor.Visible = false;
            // 
            // menuItemEditEditorAlternate
            // 
            menuItemEditEditorAlternate.Enabled = false;
            menuItemEditEditorAlternate.Name = "menuItemEditEditorAlternate";
            menuItemEditEditorAlternate.ShortcutKeys = Keys.Shift | Keys.F7;
            menuItemEditEditorAlternate.Size = new Size(239, 22);
            menuItemEditEditorAlternate.Tag = "ui.menu-edit-open-editor-alternate";
            menuItemEditEditorAlternate.Text = "Open Alternate &Editor";
            menuItemEditEditorAlternate.Visible = false;
            // 
            // menuCustomize
            // 
            menuCustomize.Enabled = false;
            menuCustomize.Name = "menuCustomize";
            menuCustomize.Size = new Size(75, 19);
            menuCustomize.Tag = "ui.menu-customize";
            menuCustomize.Text = "&Customize";
            // 
            // menuHelp
            // 
            menuHelp.DropDownItems.AddRange(new ToolStripItem[] { menuItemHelpCurrent, menuItemHelpSeparatorCustomStart, menuItemHelpSeparatorCustomEnd, menuItemHelpAbout });
            menuHelp.Enabled = false;
            menuHelp.Name = "menuHelp";
            menuHelp.Size = new Size(44, 19);
            menuHelp.Tag = "ui.menu-help";
            menuHelp.Text = "&Help";
            // 
            // menuItemHelpCurrent
            // 
            menuItemHelpCurrent.Enabled = false;
            menuItemHelpCurrent.Name = "menuItemHelpCurrent";
            menuItemHelpCurrent.ShortcutKeys = Keys.F1;
            menuItemHelpCurrent.Size = new Size(184, 22);
            menuItemHelpCurrent.Tag = "ui.menu-help-current";
            menuItemHelpCurrent.Text = "&Current Section...";
            // 
            // menuItemHelpSeparatorCustomStart
            // 
            menuItemHelpSeparatorCustomStart.Name = "menuItemHelpSeparatorCustomStart";
            menuItemHelpSeparatorCustomStart.Size = new Size(181, 6);
            menuItemHelpSeparatorCustomStart.Visible = false;
            // 
            // menuItemHelpSeparatorCustomEnd
            // 
            menuItemHelpSeparatorCustomEnd.Name = "menuItemHelpSeparatorCustomEnd";
            menuItemHelpSeparatorCustomEnd.Size = new Size(181, 6);
            menuItemHelpSeparatorCustomEnd.Visible = false;
            // 
            // menuItemHelpAbout
            // 
            menuItemHelpAbout.Enabled = false;
            menuItemHelpAbout.Name = "menuItemHelpAbout";
            menuItemHelpAbout.Size = new Size(184, 22);
            menuItemHelpAbout.Tag = "ui.menu-help-about";
            menuItemHelpAbout.Text = "&About...";
            menuItemHelpAbout.Click += MenuHelpAbout_Click;
            // 
            // FormBase
            // 
            ClientSize = new Size(800, 397);
            Controls.Add(menubar);
            MainMenuStrip = menubar;
            Name = "FormBase";
            Text = "FormBase";
            menubar.ResumeLayout(false);
            menubar.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the <see cref="EditMenuManager"/> instance that manages the
        /// Edit menu. It acquires it from the <see cref="MenuManager"/>
        /// </summary>
        /// <value>
        /// The <see cref="EditMenuManager"/> instance that manages the
        /// Edit menu.
        /// </value>
        [Browsable(false)]
        public EditMenuManager EditMenuManager
        {
            // Throws until InitializeEditMenuManager has run.
            get
            {
                if (_editMenuManager == null)
                {
                    throw new NullReferenceException(nameof(_editMenuManager));
                }

                return _editMenuManager;
            }
        }

        /// <summary>
        /// The getter recomputes the colour from the current mode on every read, so a value
        /// assigned through the inherited setter is not what reading ForeColor returns.
        /// </summary>
        [Browsable(false)]
        public override Color ForeColor =>
            // Mode-aware form foreground from FlatCake's paint tables.
            FlatPaint.FormColor.ForeColor(Options.Mode);

        /// <summary>
        /// Gets <see cref="MenuManager"/> instance, that manages the menu bar
        /// for the application.
        /// </summary>
        /// <value>
        /// The <see cref="MenuManager"/> instance, that manages the menu bar
        /// for the application.
        /// </value>
        [Browsable(false)]
        public MenuManager MenuManager
        {
            // Throws until InitializeMenuManager has run.
            get
            {
                if (_menuManager == null)
                {
                    throw new NullReferenceException(nameof(_menuManager));
                }

                return _menuManager;
            }
        }
        #endregion

        #region Initialization methods

        /// <summary>
        /// A null argument throws before any field changes.
        /// </summary>
        [MemberNotNull(nameof(_formGroupKey))]
        [MemberNotNull(nameof(_pc))]
        public virtual void SetPropertiesContext(PropertiesContext propertiesContext)
        {
            ArgumentNullException.ThrowIfNull(propertiesContext);

            _pc = propertiesContext;
            // The group key is stored here and written back onto the context, so the form and the
            // context carry the same FormGroupKey.
            _formGroupKey = _pc.DefinitionsGroupKey;

            _pc.FormGroupKey = _formGroupKey;

            log.Info("{0}={1}",
                nameof(_formGroupKey),
                _formGroupKey);
        }

        /// <summary>
        /// Throws when no context is set; each call also overwrites the static
        /// Messenger.ProgramName with the current application name.
        /// </summary>
        protected Messenger InitializeMessenger()
        {
            if (_pc == null)
            {
                throw new ArgumentNullException(nameof(_pc));
            }

            Messenger messenger = Messenger.CreateInstance(this, _pc);

            var applicationName = ApplicationInformation.ApplicationName;
            Messenger.ProgramName = applicationName;

            return messenger;
        }

        protected void EnableRestoreCommand()
        {
            PropertyControl? wpc = PropertyControl.GetPropertyControl();

            // Enabled only when a current property control exists and reports that it can restore
            // its default; otherwise the item is disabled.
            menuItemEditRestoreDefault.Enabled = wpc != null && wpc.CanRestoreDefault;
        }

        /// <summary>
        /// Empty hook that derived forms may override.
        /// </summary>
        protected virtual void EnableMenuItems()
        {

        }

        /// <summary>
        /// Checks edit manager, menu manager and context in that order and throws on the first one
        /// still null; the attributes let callers use all three fields without further null checks
        /// afterwards.
        /// </summary>
        [MemberNotNull(nameof(_editMenuManager))]
        [MemberNotNull(nameof(_menuManager))]
        [MemberNotNull(nameof(_pc))]
        protected void Initialized()
        {
            if (_editMenuManager == null)
            {
                throw new ArgumentNullException(nameof(_editMenuManager));
            }

            if (_menuManager == null)
            {
                throw new ArgumentNullException(nameof(_menuManager));
            }

            if (_pc == null)
            {
                throw new ArgumentNullException(nameof(_pc));
            }
        }

        /// <summary>
        /// Guard that throws when SetPropertiesContext has not run.
        /// </summary>
        [MemberNotNull(nameof(_pc))]
        protected void HavePropertiesContext()
        {
            if (_pc == null)
            {
                throw new ArgumentNullException(nameof(_pc));
            }
        }

        /// <summary>
        /// Guard that throws when no properties control has been assigned.
        /// </summary>
        [MemberNotNull(nameof(_psc))]
        protected void HavePropertiesControl()
        {
            if (_psc == null)
            {
                throw new ArgumentNullException(nameof(_psc));
            }
        }


        /// <summary>
        /// Initializes <see cref="MenuManager"/> instance.
        /// </summary>
        [MemberNotNull(nameof(_menuManager))]
        protected virtual void InitializeMenuManager()
        {
            // Initialize Menus
            _menuManager = new MenuManager(menubar);
        }

        /// <summary>
        /// Requires a context and an already built MenuManager; the MenuManager getter throws if
        /// InitializeMenuManager has not run.
        /// </summary>
        [MemberNotNull(nameof(_editMenuManager))]
        protected void InitializeEditMenuManager()
        {
            ArgumentNullException.ThrowIfNull(_pc);

            _editMenuManager = new EditMenuManager(new WFEditMenu(menuEdit));

            MenuManager.AddEditCommands(_editMenuManager);

            TextEditor editor = new TextEditor(_pc);

            // Handlers are registered by control type, so TextBox and RichTextBox (both
            // TextBoxBase) share the text handler, and tree views use the FlatCake handler.
            _editMenuManager.AddControlHandler(
                typeof(TextBoxBase), new TextBoxBaseHandler(editor));
            _editMenuManager.AddControlHandler(
                typeof(ComboBox), new ComboBoxHandler());
            _editMenuManager.AddControlHandler(
                typeof(TreeView), new FlatTreeViewEditMenuHandler(_pc));


            // If _psc is assigned after this call, its edit-state changes never reach the Edit
            // menu.
            if (_psc != null)
            {
                _psc.EditStateChanged += _editMenuManager.UpdateState;
            }

            // Syncs the Edit menu once now, so the menu does not wait for the first state-change
            // event to show its initial state.
            _editMenuManager.UpdateState();
        }

        /// <summary>
        /// Does nothing without a context but still needs the menu manager, since MenuManager
        /// throws when it is unset.
        /// </summary>
        protected void RefreshMenuLabels()
        {
            if (_pc == null)
            {
                return;
            }

            PropertyMenus.RefreshMenuLabels(_pc, MenuManager.MenuBar.Items);
        }

        #endregion
        /// <summary>
        /// Appends to the end of the Edit drop-down, after the alternate editor item, optionally
        /// preceded by a new separator; the returned item has no Click handler, so the caller
        /// attaches one.
        /// </summary>
        public ToolStripMenuItem AddEditMenuItem(
            string name, bool addSeparator = false)
        {
            if (addSeparator)
            {
                menuEdit.DropDownItems.Add(new ToolStripSeparator());
            }

            var item = new ToolStripMenuItem()
            {
                Text = name
            };

            menuEdit.DropDownItems.Add(item);

            return item;
        }

        private void MenuHelpAbout_Click(object? sender, EventArgs e)
        {
            OpenFormAbout();
        }

        /// <summary>
        /// Throws when no context is set; the using block disposes the modal About dialog after
        /// ShowDialog returns.
        /// </summary>
        protected virtual void OpenFormAbout()
        {
            HavePropertiesContext();

            using (FormAbout form = new FormAbout())
            {
                form.Initialize(_pc);
                form.ShowDialog(this);
            }
        }

        #region Dispose
        /// <summary>
        /// Releases designer components, then unhooks the FlatCake event, and only on an explicit
        /// dispose, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Detach from the app-wide Changed event so this disposed form is not kept alive (or
            // repainted) by shared static options state after it closes.
            if (disposing)
            {
                Options.Changed -= FlatCake_Changed;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
