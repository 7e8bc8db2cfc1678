/*
 * Shows a read-only text view of one person's record, looked up by the number typed into the ID
 * box, and lets the user search that text. Typing an ID, choosing from the picklist, or toggling
 * the View options all lead to UpdateView, which renders the person into textBoxDisplay through
 * ShowPerson. Initialize must be called after construction to supply the properties context, the
 * people index and the picklist; until then lookups, Find and the picklist button do nothing. The
 * form follows the shared theme options through a subscription that Dispose removes.
 */
using FlatCake;
using FlatCake.Colors;
using CalnoVia.Menus;
using CalnoVia.Properties;
using CalnoVia.PropertyControls;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Windows;
using CalnoVia.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace CalnoVia.Genealogy.Forms
{
    public class FormRecordBrowser : Form
    {
        public FormRecordBrowser()
        {
            // Runs first because ShowAttributes and ShowCitations store their values in menu items
            // that only exist after the designer code has run.
            InitializeComponent();

            if (ApplicationInformation.FormIcon is Icon icon)
            {
                base.Icon = icon;
            }

            ShowAttributes = true;
            ShowCitations = true;

            // The finder searches the displayed record text, so Find and Find Again operate on
            // whatever ShowPerson last wrote into the display box.
            _finder = new FindText(new TextSourceFlatTextBox(textBoxDisplay));
            _lastFindTarget = string.Empty;

            // The shared options object keeps a reference to this form through the handler until
            // Dispose removes it.
            FlatCake.FlatOptions.Options.Changed += FlatCake_Changed;
            UpdateFontsAndColors();
        }

        private void FlatCake_Changed(object? sender, EventArgs e)
        {
            UpdateFontsAndColors();
        }

        private void UpdateFontsAndColors()
        {
            FlatOptions.Options.SetWindowMode(this);
            FlatOptions.Options.SetMenuRenderer();

            BackColor = FlatPaint.FormColor.BackColor(FlatOptions.Options.Mode);
        }

        /// <summary>
        /// Lookups and the picklist stay inactive until this runs, because UpdateView,
        /// EditFind_Click and ButtonPicklist_Click all return early while these fields are null.
        /// </summary>
        public void Initialize(PropertiesContext propertiesContext, IndexById<Person> people, List<PicklistEntry> picklist)
        {
            _pc = propertiesContext;
            _people = people;
            _picklist = picklist;

            labelID.Text = propertiesContext.GetName("ui.id-input-label");
            buttonPicklist.Text = propertiesContext.GetName("item.picklist") + "...";
            InitializeMenus(propertiesContext);
            EnableControls();
        }

        /// <summary>
        /// The value lives in the menu item's Checked state rather than a field, so the View menu
        /// and this property cannot disagree; it is hidden from designer serialization.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowAttributes
        {
            [System.Diagnostics.DebuggerStepThrough]
            get => menuViewShowAttributes.Checked;
            set => menuViewShowAttributes.Checked = value;
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowCitations
        {
            [System.Diagnostics.DebuggerStepThrough]
            get => menuViewShowCitations.Checked;
            set => menuViewShowCitations.Checked = value;
        }

        private void InitializeMenus(PropertiesContext propertiesContext)
        {
            PropertyMenus.RefreshMenuLabels(propertiesContext, menuStrip1.Items);

            _editMenuManager = new EditMenuManager(new WFEditMenu(menuEdit));
            _editMenuManager.AddMenuItem(new WFEditMenuItem(menuEditCopy, EditMenuCommand.Copy));
            _editMenuManager.AddControlHandler(typeof(TextBoxBase), new TextBoxBaseHandler());
            _editMenuManager.AddControlHandler(typeof(ComboBox), new ComboBoxHandler());
        }

        /// <summary>
        /// Find Again is enabled only when the finder reports a previous search; it is called after
        /// Initialize and after every find.
        /// </summary>
        private void EnableControls()
        {
            menuEditFindAgain.Enabled = _finder.CanFindAgain;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F1 is caught at form level so help opens whichever child control has focus;
            // returning true stops further key handling.
            if (keyData == Keys.F1)
            {
                PropertyHelpHandler.DoPropertyHelpRequested(this, "record-browser");
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void TextBoxId_TextChanged(object sender, EventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Text that is not an integer clears the display, for example "", "abc" or a value beyond
        /// int range; "12" shows person 12 with the current View settings.
        /// </summary>
        private void UpdateView()
        {
            if (_people == null)
            {
                return;
            }

            if (int.TryParse(textBoxId.Text, out int id))
            {
                ShowPerson(id, ShowAttributes, ShowCitations);
            }
            else
            {
                textBoxDisplay.Text = "";
            }
        }

        private void ShowPerson(int id, bool showAttributes, bool showSources)
        {
            if (_people == null)
            {
                return;
            }
            if (_people.TryGetItem(id, out Person person))
            {
                // The display is cleared before rendering, so if Show throws, the box stays empty
                // instead of showing the previous person.
                textBoxDisplay.Text = string.Empty;

                // Preallocates room for 32K characters so a typical record can be built without
                // repeated buffer growth.
                var sb = new StringBuilder(32 * 1024);

                try
                {
                    person.Show(sb, showAttributes, showSources);

                    sb.RemoveSignalCharacters(true, false);

                    textBoxDisplay.Text = sb.ToString();
                }
                finally
                {
                    sb.Clear();
                }
            }
            else
            {
                // An ID with no matching person clears the display, just as non-numeric input
                // does.
                textBoxDisplay.Text = "";
            }
        }

        private void FileClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void EditFind_Click(object sender, EventArgs e)
        {
            if (_pc == null)
            {
                return;
            }

            string title = _pc.GetName("ui.prompt-form-title");
            string search = _pc.GetName("ui.prompt-find-target");
            string target = PropertyControls.Prompt.Show(this, _pc, title, search, _lastFindTarget);

            // An empty result leaves the remembered target and the search position unchanged; a
            // search with no match beeps.
            if (target.Length > 0)
            {
                _lastFindTarget = target;

                if (!_finder.Find(_lastFindTarget))
                {
                    System.Media.SystemSounds.Beep.Play();
                }
            }
            EnableControls();
        }

        private void EditFindAgain_Click(object sender, EventArgs e)
        {
            if (!_finder.FindAgain())
            {
                System.Media.SystemSounds.Beep.Play();
            }
            EnableControls();
        }

        private void ButtonPicklist_Click(object sender, EventArgs e)
        {
            if (_picklist != null && _pc != null)
            {
                var fp = new FormPicklist();

                fp.Initialize(_pc, _picklist);
                fp.ShowDialog(this);

                if (fp.DialogResult == DialogResult.OK)
                {
                    // Setting the text raises TextChanged, which runs UpdateView, so the chosen
                    // person appears without an explicit refresh.
                    textBoxId.Text = fp.SelectedId.ToString();
                }
            }
        }

        /// <summary>
        /// CheckOnClick has already toggled the menu item when Click fires, so UpdateView reads the
        /// new setting.
        /// </summary>
        private void ShowAttributes_Click(object sender, EventArgs e)
        {
            UpdateView();
        }

        private void ShowCitations_Click(object sender, EventArgs e)
        {
            UpdateView();
        }

        /// <summary>
        /// Raises the picklist button's minimum height to match the ID box and keeps its minimum
        /// width; the minimum is never lowered here.
        /// </summary>
        private void FormRecordBrowser_Layout(object sender, LayoutEventArgs e)
        {
            var width = buttonPicklist.MinimumSize.Width;

            if (textBoxId.Height > buttonPicklist.Height)
            {
                buttonPicklist.MinimumSize = new Size(width, textBoxId.Height);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                // Removes the subscription made in the constructor so the shared options object no
                // longer refers to this form.
                FlatCake.FlatOptions.Options.Changed -= FlatCake_Changed;
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            textBoxDisplay = new FlatCake.Controls.FlatTextBox();
            textBoxId = new FlatCake.Controls.FlatTextBox();
            labelID = new FlatCake.Controls.FlatLabel();
            buttonPicklist = new FlatCake.Controls.FlatButton();
            menuStrip1 = new MenuStrip();
            menuFile = new ToolStripMenuItem();
            menuFileClose = new ToolStripMenuItem();
            menuEdit = new ToolStripMenuItem();
            menuEditCopy = new ToolStripMenuItem();
            itemSeparatorBeforeFind = new ToolStripSeparator();
            menuEditFind = new ToolStripMenuItem();
            menuEditFindAgain = new ToolStripMenuItem();
            menuView = new ToolStripMenuItem();
            menuViewShowAttributes = new ToolStripMenuItem();
            menuViewShowCitations = new ToolStripMenuItem();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // textBoxDisplay
            // 
            textBoxDisplay.AcceptsReturn = true;
            textBoxDisplay.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxDisplay.AutoSize = false;
            textBoxDisplay.Location = new Point(0, 67);
            textBoxDisplay.Margin = new Padding(4, 3, 4, 3);
            textBoxDisplay.MaxLength = 0;
            textBoxDisplay.Multiline = true;
            textBoxDisplay.Name = "textBoxDisplay";
            textBoxDisplay.ReadOnly = true;
            textBoxDisplay.ScrollBars = ScrollBars.Vertical;
            textBoxDisplay.Size = new Size(738, 335);
            textBoxDisplay.TabIndex = 4;
            textBoxDisplay.TabStop = false;
            // 
            // textBoxId
            // 
            textBoxId.AutoSize = false;
            textBoxId.Location = new Point(118, 30);
            textBoxId.Margin = new Padding(4, 3, 4, 3);
            textBoxId.Name = "textBoxId";
            textBoxId.Size = new Size(111, 45 - 14);
            textBoxId.TabIndex = 2;
            textBoxId.TextChanged += TextBoxId_TextChanged;
            // 
            // labelID
            // 
            labelID.Location = new Point(1, 30);
            labelID.Margin = new Padding(4, 0, 4, 0);
            labelID.Name = "labelID";
            labelID.Size = new Size(110, 21);
            labelID.TabIndex = 1;
            labelID.Text = "ID:";
            labelID.TextAlign = ContentAlignment.MiddleRight;
            // 
            // buttonPicklist
            // 
            buttonPicklist.Highlight = false;
            buttonPicklist.Location = new Point(236, 30);
            buttonPicklist.Margin = new Padding(4, 3, 4, 3);
            buttonPicklist.MaximumSize = new Size(233, 0);
            buttonPicklist.MinimumSize = new Size(0, 24);
            buttonPicklist.Name = "buttonPicklist";
            buttonPicklist.Padding = new Padding(4, 1, 4, 1);
            buttonPicklist.Size = new Size(69, 31);
            buttonPicklist.TabIndex = 3;
            buttonPicklist.Text = "Picklist";
            buttonPicklist.Click += ButtonPicklist_Click;
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new ToolStripItem[] { menuFile, menuEdit, menuView });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size(740, 24);
            menuStrip1.TabIndex = 4;
            menuStrip1.Text = "menuStrip1";
            // 
            // menuFile
            // 
            menuFile.DropDownItems.AddRange(new ToolStripItem[] { menuFileClose });
            menuFile.Name = "menuFile";
            menuFile.Size = new Size(37, 20);
            menuFile.Tag = "ui.menu-file";
            menuFile.Text = "&File";
            // 
            // menuFileClose
            // 
            menuFileClose.Name = "menuFileClose";
            menuFileClose.Size = new Size(103, 22);
            menuFileClose.Tag = "ui.menu-file-close";
            menuFileClose.Text = "&Close";
            menuFileClose.Click += FileClose_Click;
            // 
            // menuEdit
            // 
            menuEdit.DropDownItems.AddRange(new ToolStripItem[] { menuEditCopy, itemSeparatorBeforeFind, menuEditFind, menuEditFindAgain });
            menuEdit.Name = "menuEdit";
            menuEdit.Size = new Size(39, 20);
            menuEdit.Tag = "ui.menu-edit";
            menuEdit.Text = "&Edit";
            // 
            // menuEditCopy
            // 
            menuEditCopy.Name = "menuEditCopy";
            menuEditCopy.ShortcutKeys = Keys.Control | Keys.C;
            menuEditCopy.Size = new Size(173, 22);
            menuEditCopy.Tag = "ui.menu-edit-copy";
            menuEditCopy.Text = "&Copy";
            // 
            // itemSeparatorBeforeFind
            // 
            itemSeparatorBeforeFind.Name = "itemSeparatorBeforeFind";
            itemSeparatorBeforeFind.Size = new Size(170, 6);
            // 
            // menuEditFind
            // 
            menuEditFind.Name = "menuEditFind";
            menuEditFind.ShortcutKeys = Keys.Control | Keys.F;
            menuEditFind.Size = new Size(173, 22);
            menuEditFind.Tag = "ui.menu-edit-find";
            menuEditFind.Text = "&Find";
            menuEditFind.Click += EditFind_Click;
            // 
            // menuEditFindAgain
            // 
            menuEditFindAgain.Name = "menuEditFindAgain";
            menuEditFindAgain.ShortcutKeys = Keys.F3;
            menuEditFindAgain.Size = new Size(173, 22);
            menuEditFindAgain.Tag = "ui.menu-edit-find-again";
            menuEditFindAgain.Text = "Find &Again";
            menuEditFindAgain.Click += EditFindAgain_Click;
            // 
            // menuView
            // 
            menuView.DropDownItems.AddRange(new ToolStripItem[] { menuViewShowAttributes, menuViewShowCitations });
            menuView.Name = "menuView";
            menuView.Size = new Size(44, 20);
            menuView.Text = "&View";
            // 
            // menuViewShowAttributes
            // 
            menuViewShowAttributes.CheckOnClick = true;
            menuViewShowAttributes.Name = "menuViewShowAttributes";
            menuViewShowAttributes.Size = new Size(180, 22);
            menuViewShowAttributes.Tag = "ui.menu-view-show-attributes";
            menuViewShowAttributes.Text = "Show Attributes";
            menuViewShowAttributes.Click += ShowAttributes_Click;
            // 
            // menuViewShowCitations
            // 
            menuViewShowCitations.CheckOnClick = true;
            menuViewShowCitations.Name = "menuViewShowCitations";
            menuViewShowCitations.Size = new Size(180, 22);
            menuViewShowCitations.Tag = "ui.menu-view-show-citations";
            menuViewShowCitations.Text = "Show &Citations";
            menuViewShowCitations.Click += ShowCitations_Click;
            // 
            // FormRecordBrowser
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            ClientSize = new Size(740, 404);
            Controls.Add(buttonPicklist);
            Controls.Add(textBoxId);
            Controls.Add(labelID);
            Controls.Add(textBoxDisplay);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Margin = new Padding(4, 3, 4, 3);
            Name = "FormRecordBrowser";
            Text = "GedSite Record Browser";
            Layout += FormRecordBrowser_Layout;
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private EditMenuManager? _editMenuManager;
        private PropertiesContext? _pc;
        private IndexById<Person>? _people;
        private List<PicklistEntry>? _picklist;
        private readonly FindText _finder;
        /// <summary>
        /// Holds the last non-empty search text, reused as the prompt's default; it starts empty.
        /// </summary>
        private string _lastFindTarget;

        private IContainer? components = null;
        private FlatCake.Controls.FlatTextBox textBoxDisplay;
        private FlatCake.Controls.FlatTextBox textBoxId;
        private FlatCake.Controls.FlatLabel labelID;
        private FlatCake.Controls.FlatButton buttonPicklist;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem menuFile;
        private ToolStripMenuItem menuFileClose;
        private ToolStripMenuItem menuEdit;
        private ToolStripMenuItem menuEditCopy;
        private ToolStripSeparator itemSeparatorBeforeFind;
        private ToolStripMenuItem menuEditFind;
        private ToolStripMenuItem menuEditFindAgain;
        private ToolStripMenuItem menuView;
        private ToolStripMenuItem menuViewShowAttributes;
        private ToolStripMenuItem menuViewShowCitations;
    }
}
