/*
 * A text editor dialog edits one string value in a multiline box, with Find and Find Again, two
 * File menu commands and OK/Cancel buttons. Call Initialize after construction and before showing:
 * it stores the properties context and creates the AskSave that the load, closing and find
 * handlers need, and they throw through ThrowIfNull without them. On Shown the current text
 * becomes the baseline, and on closing a comparison with it sets AskSave.Changed, whose prompt
 * result becomes the DialogResult. Window placement is restored from the properties context on
 * load and written back on close.
 */
using FlatCake.Controls;
using CalnoVia.Menus;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.WinForms;
using CalnoVia.Windows;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using static Polyfills.Polyfill;

namespace CalnoVia.PropertyControls
{
    public class FormPropertyEditorText : FormBase, IFormPropertyEditorText
    {
        private AskSave _askSave;
        /// <summary>
        /// Wraps textBox1 through a text-source adapter and is built once in the constructor, so
        /// every search runs against this box.
        /// </summary>
        private readonly FindText finder;
        /// <summary>
        /// Last non-empty search string, offered as the default answer in the next Find prompt.
        /// </summary>
        private string lastFindTarget = string.Empty;
        /// <summary>
        /// Holds the text captured in Form_Shown and stays empty until then; Form_FormClosing
        /// compares the current text with it to detect unsaved changes.
        /// </summary>
        private string initialValue = string.Empty;
        private ToolStripMenuItem _editMenuFind;
        private ToolStripMenuItem _editMenuFindAgain;
        private IContainer components;
        private FlatTextBox textBox1;
        private Panel panelOkCloseButtons;
        private FlatButton buttonCancel;
        private FlatButton buttonOk;

        public FormPropertyEditorText()
        {
            InitializeComponent();

            panelOkCloseButtons.Layout += WinFormsExtensions.BottomButtonPanel_Layout;

            // Moves the text box to the front of the z-order so the bottom panel is docked first
            // and the Fill box gets only the space that remains above it.
            Controls.SetChildIndex(textBox1, 0);
            textBox1.Dock = DockStyle.Fill;

            if (Utility.ApplicationInformation.FormIcon is Icon icon)
            {
                Icon = icon;
            }

            finder = new(new TextSourceFlatTextBox(textBox1));
        }


        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string TextValue
        {
            get => textBox1.Text;
            // Collapses the selection to the start, so a newly assigned value is not shown
            // selected.
            set
            {
                textBox1.Text = value;
                textBox1.SelectionLength = 0;
                textBox1.SelectionStart = 0;
            }
        }

        /// <summary>
        /// Initialize reads this once to choose the button layout and lock the text box, so it must
        /// be set before Initialize; later changes have no effect.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ReadOnly { get; set; } = false;

        /// <summary>
        /// Localized title text from the properties context, so it is only usable after Initialize
        /// has stored the context.
        /// </summary>
        public string TitleFormat
        {
            get
            {
                HavePropertiesContext();
                return _pc.GetName("ui.text-editor-title");
            }
        }

        /// <summary>
        /// Must run before the form is shown, because the closing, load and find handlers depend on
        /// the context and the AskSave created here; the menus are built before the buttons are
        /// localized and the state is refreshed.
        /// </summary>
        public void Initialize(PropertiesContext propertiesContext, PropertyDefinition propertyDefinition)
        {
            _pc = propertiesContext;
            _askSave = new AskSave(this, propertiesContext);

            // Editor Menus
            InitializeMenus();

            InitializeEditMenuManager();

            // In read-only mode only Cancel stays visible, relabelled OK, so closing through it
            // goes through DoCancel and reports Cancel; the locked box means no change can be
            // detected.
            if (ReadOnly)
            {
                buttonCancel.Text = propertiesContext.GetName("ui.button-ok");
                buttonOk.Visible = false;
                textBox1.ReadOnly = true;
            }
            else
            {
                buttonOk.Text = propertiesContext.GetName("ui.button-ok");
                buttonCancel.Text = propertiesContext.GetName("ui.button-cancel");
            }

            EditMenuManager.UpdateState();

            EnableMenuItems();
        }

        private void InitializeFileMenu()
        {
            MenuManager.AddClickHandler("ui.menu-file-save-and-close", FileSaveAndClose_Click);
            MenuManager.AddClickHandler("ui.menu-file-cancel-changes", FileCancel_Click);
        }

        private void InitializeMenus()
        {
            InitializeMenuManager();
            InitializeFileMenu();

            {
                _editMenuFind = AddEditMenuItem("Find...", true);
                _editMenuFind.ShortcutKeys = Keys.Control | Keys.F;
                _editMenuFind.Click += EditFind_Click;

                _editMenuFindAgain = AddEditMenuItem("Find Again", false);
                _editMenuFindAgain.ShortcutKeys = Keys.F3;
                _editMenuFindAgain.Click += EditFindAgain_Click;
            }
        }

        /// <summary>
        /// The base items are enabled first, then the File menu with its two commands and the Edit
        /// menu, and the standard edit commands are made visible.
        /// </summary>
        protected override void EnableMenuItems()
        {
            base.EnableMenuItems();

            MenuManager.EnableMenubar(true);
            MenuManager.EnableItems(["ui.menu-file", "ui.menu-file-save-and-close", "ui.menu-file-cancel-changes"]);
            MenuManager.EnableItem("ui.menu-edit");
            MenuManager.ShowItems(["ui.menu-edit-undo", "ui.menu-edit-cut", "ui.menu-edit-copy", "ui.menu-edit-paste", "ui.menu-edit-select-all"]);
        }

        private void EnableControls()
        {
            // Find Again is enabled only when the finder has a previous search it can repeat.
            _editMenuFindAgain.Enabled = finder.CanFindAgain;
        }

        private void DoCancel()
        {
            ThrowIfNull(_askSave, "_askSave");

            // The save prompt reads this result on closing to tell an explicit OK or Cancel from a
            // plain window close.
            // Mono closes a modal form as soon as DialogResult is set: the prompt learns the answer first.
            _askSave.DialogResult = DialogResult.Cancel;
            DialogResult = DialogResult.Cancel;
            // Close raises Form_FormClosing, where AskSave decides the final DialogResult.
            Close();
        }

        private void DoOK()
        {
            ThrowIfNull(_askSave, "_askSave");

            // Mono closes a modal form as soon as DialogResult is set: the prompt learns the answer first.
            _askSave.DialogResult = DialogResult.OK;
            DialogResult = DialogResult.OK;
            // As in DoCancel, closing then goes through Form_FormClosing, where the prompt result
            // overwrites DialogResult.
            Close();
        }

        private void FileSaveAndClose_Click(object sender, EventArgs e)
        {
            DoOK();
        }

        private void FileCancel_Click(object sender, EventArgs e)
        {
            DoCancel();
        }

        /// <summary>
        /// Saves this form's placement so the next editor opens in the same place; a sender of
        /// another type is ignored.
        /// </summary>
        private void Form_FormClosed(object sender, FormClosedEventArgs e)
        {
            ThrowIfNull(_pc, "_pc");

            if (sender is not FormPropertyEditorText form)
            {
                return;
            }

            _pc.TextEditorWindowPlacement = WindowPlacement.GetPlacement(form);
        }

        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            ThrowIfNull(_askSave, "_askSave");

            // Changed is a plain string comparison with the Shown baseline: "abc" edited to "abd"
            // gives true, while editing and then restoring "abc" gives false; the prompt result
            // then replaces DialogResult.
            _askSave.Changed = !initialValue.Equals(TextValue);
            DialogResult = _askSave.ConditionalPrompt(sender, e);
        }

        private void Form_FormLoad(object sender, EventArgs e)
        {
            if (sender is not Form form)
            {
                return;
            }

            ThrowIfNull(_pc, "_pc");

            // Placement is restored only when a previous close stored one, then
            // WindowVisible.EnsureVisible is applied to the form.
            if (!string.IsNullOrEmpty(_pc.TextEditorWindowPlacement))
            {
                WindowPlacement.SetPlacement(form, _pc.TextEditorWindowPlacement);
                WindowVisible.EnsureVisible(form, 50, 50);
            }
        }

        private void Form_Shown(object sender, EventArgs e)
        {
            // The baseline is taken here rather than in the TextValue setter, so whatever the
            // caller assigned before showing counts as unchanged.
            initialValue = TextValue;
            EditMenuManager.UpdateState();
        }

        private void EditSelectAll_Click(object sender, EventArgs e)
        {
            textBox1.SelectionStart = 0;
            textBox1.SelectionLength = textBox1.Text.Length;
            EditMenuManager.UpdateState();
        }

        private void EditFind_Click(object sender, EventArgs e)
        {
            ThrowIfNull(_pc, "_pc");

            string caption = _pc.GetName("ui.prompt-form-title");
            string Title = _pc.GetName("ui.prompt-find-target");
            string answer = Prompt.Show(this, _pc, caption, Title, lastFindTarget);
            // An empty answer leaves the previous target in place and skips the search; a search
            // that finds nothing beeps.
            if (answer.Length > 0)
            {
                lastFindTarget = answer;
                if (!finder.Find(lastFindTarget))
                {
                    SystemSounds.Beep.Play();
                }
            }

            EnableControls();
        }

        private void EditFindAgain_Click(object sender, EventArgs e)
        {
            // Repeats the finder's stored search and beeps when nothing further is found.
            if (!finder.FindAgain())
            {
                SystemSounds.Beep.Play();
            }

            EnableControls();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Connects OK to FileSaveAndClose_Click and Cancel to FileCancel_Click, so the buttons and
        /// the File menu share DoOK and DoCancel, and hooks the Load, Shown, FormClosing and
        /// FormClosed handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBox1 = new FlatCake.Controls.FlatTextBox();
            this.panelOkCloseButtons = new System.Windows.Forms.Panel();
            this.buttonCancel = new FlatCake.Controls.FlatButton();
            this.buttonOk = new FlatCake.Controls.FlatButton();
            this.panelOkCloseButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.AcceptsReturn = true;
            this.textBox1.AcceptsTab = true;
            this.textBox1.AutoSize = false;
            this.textBox1.Location = new System.Drawing.Point(0, 24);
            this.textBox1.Margin = new System.Windows.Forms.Padding(0);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(598, 242);
            this.textBox1.TabIndex = 3;
            // 
            // panelOkCloseButtons
            // 
            this.panelOkCloseButtons.Controls.Add(this.buttonCancel);
            this.panelOkCloseButtons.Controls.Add(this.buttonOk);
            this.panelOkCloseButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelOkCloseButtons.Location = new System.Drawing.Point(0, 266);
            this.panelOkCloseButtons.Margin = new System.Windows.Forms.Padding(0);
            this.panelOkCloseButtons.Name = "panelOkCloseButtons";
            this.panelOkCloseButtons.Size = new System.Drawing.Size(598, 32);
            this.panelOkCloseButtons.TabIndex = 1002;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Highlight = false;
            this.buttonCancel.Location = new System.Drawing.Point(488, 6);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(107, 23);
            this.buttonCancel.TabIndex = 1002;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.FileCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.Highlight = false;
            this.buttonOk.Location = new System.Drawing.Point(375, 6);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(107, 23);
            this.buttonOk.TabIndex = 1001;
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.FileSaveAndClose_Click);
            // 
            // FormPropertyEditorText
            // 
            this.ClientSize = new System.Drawing.Size(598, 298);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.panelOkCloseButtons);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "FormPropertyEditorText";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormPropertyEditorText";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form_FormClosed);
            this.Load += new System.EventHandler(this.Form_FormLoad);
            this.Shown += new System.EventHandler(this.Form_Shown);
            this.Controls.SetChildIndex(this.panelOkCloseButtons, 0);
            this.Controls.SetChildIndex(this.textBox1, 0);
            this.panelOkCloseButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
