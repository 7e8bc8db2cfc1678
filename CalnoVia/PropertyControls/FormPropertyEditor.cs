/*
 * Edits one group of properties from a PropertiesContext in a modal form and writes each changed
 * value into the context's file under its parent element. Initialize must run after construction:
 * it sets the context, creates the AskSave prompt, turns on wizard mode from the form group's
 * "wizard" attribute, builds the properties control and its groups, and wires the menus. Value
 * changes, group changes and Previous/Next clicks all end in EnableControls, which recomputes the
 * OK, Next and Previous buttons and the menu items. OK and Cancel, from buttons or the File menu,
 * record the result in AskSave before setting DialogResult, tell the optional DialogHandler,
 * detach the properties control from the context and close. FormClosing then takes the final
 * DialogResult from AskSave, and FormClosed disposes the properties control.
 */
using FlatCake;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.WinForms;
using CalnoVia.Xml;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace CalnoVia.PropertyControls
{
    public partial class FormPropertyEditor : FormBase
    {
        /// <summary>
        /// Set in Initialize; when true, Previous/Next step through the groups and OK carries the
        /// "done" label.
        /// </summary>
        private bool wizardMode = false;
        /// <summary>
        /// Created in Initialize; tracks whether anything changed and the chosen result, and
        /// supplies the DialogResult in FormClosing.
        /// </summary>
        private AskSave _askSave;

        public FormPropertyEditor()
        {
            InitializeComponent();
            // Register a layout event handler.
            panelOkCloseButtons.Layout += WinFormsExtensions.BottomButtonPanel_Layout;

            // The default form icon stays unless the application provides one.
            if (ApplicationInformation.FormIcon is System.Drawing.Icon icon)
            {
                Icon = icon;
            }
        }

        public void Initialize(PropertiesContext propertiesContext)
        {
            SetPropertiesContext(propertiesContext);
            // AskSave is built only after the context is set, because it receives _pc.
            _askSave = new AskSave(this, _pc);

            // Are we setting up a wizard?
            PropertyDefinitionGroup formGroup = _pc.Definitions.GetGroup(_formGroupKey);
            // Only the exact value "1" turns on wizard mode.
            wizardMode = formGroup.Attributes["wizard"] == "1";
            buttonNextGroup.Visible = wizardMode;
            buttonPreviousGroup.Visible = wizardMode;
            if (wizardMode)
            {
                // Button labels are looked up by key in the context rather than taken from the
                // designer text.
                buttonOk.Text = _pc.GetName("ui.button-done");
            }
            else
            {
                buttonOk.Text = _pc.GetName("ui.button-ok");
            }

            buttonCancel.Text = _pc.GetName("ui.button-cancel");

            // Set up a properties control.
            _psc = PropertiesControl.AddPropertiesControl(this, _pc);
            // The menus are set up before EnableControls, which updates menu items and the edit
            // menu manager.
            InitializeMenus();
            // Both handlers are attached before AddGroups, so any change raised while the groups
            // are built already reaches them.
            _psc.PropertyValueChanged += PropertyValueChanged;
            _psc.GroupChanged += PropertiesControl_GroupChanged;
            // Create all the groups.
            _psc.AddGroups();

            // The handler hears about the open before the first EnableControls, which asks it
            // whether saving is allowed.
            DialogHandler?.DialogOpen();

            EnableControls();
            FlatOptions.Options.SetMenuRenderer();
        }

        /// <summary>
        /// The menu manager has to exist before handlers are added and items are enabled, hence
        /// this order.
        /// </summary>
        private void InitializeMenus()
        {
            InitializeMenuManager();
            InitializeFileMenu();
            InitializeEditMenu();
            EnableMenuItems();
        }

        private void InitializeFileMenu()
        {
            MenuManager.AddClickHandler("ui.menu-file-save-and-close", MenuFileSaveAndClose_Click);
            MenuManager.AddClickHandler("ui.menu-file-cancel-changes", MenuFileCancel_Click);
        }

        private void InitializeEditMenu()
        {
            // The edit menu manager is needed later by EditMenuManager.UpdateState in
            // EnableControls.
            InitializeEditMenuManager();
            MenuManager.ShowItem("ui.menu-edit-restore-default");
            MenuManager.AddClickHandler("ui.menu-edit-restore-default", MenuEditRestoreDefault_Click);
        }

        /// <summary>
        /// Restore default is shown in InitializeEditMenu, and its enabled state is handled by
        /// EnableRestoreCommand.
        /// </summary>
        protected override void EnableMenuItems()
        {
            base.EnableMenuItems();
            // MenuManager was created by InitializeMenuManager earlier in InitializeMenus.
            MenuManager!.EnableMenubar(true);
            MenuManager.EnableItems(
                [
                    "ui.menu-file",
                    "ui.menu-file-save-and-close",
                    "ui.menu-file-cancel-changes",
                ]);
            MenuManager.EnableItem("ui.menu-edit");
            MenuManager.ShowItems(
                [
                    "ui.menu-edit-undo",
                    "ui.menu-edit-cut",
                    "ui.menu-edit-copy",
                    "ui.menu-edit-paste",
                    "ui.menu-edit-select-all",
                    "ui.menu-edit-open-editor",
                    "ui.menu-edit-open-editor-alternate",
                ]);
        }


        /// <summary>
        /// Optional hook: when set, it is told of the open, of every value change and of the close
        /// result, and it can block OK through CanSave.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGroupDialogHandler? DialogHandler { get; set; }

        /// <summary>
        /// _psc is assigned in Initialize, so both accessors depend on Initialize having run.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int SplitterDistance
        {
            get
            {
                HavePropertiesControl();
                return _psc.SplitterDistance;
            }
            set
            {
                HavePropertiesControl();
                _psc.SplitterDistance = value;
            }
        }

        /// <summary>
        /// A close from the title bar or Escape also passes through here, so AskSave decides the
        /// result even when DoOk or DoCancel did not run.
        /// </summary>
        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            DialogResult = _askSave.ConditionalPrompt(sender, e);
        }

        private void PropertiesControl_GroupChanged(object? sender, int e)
        {
            EnableControls();
        }

        /// <summary>
        /// Every edit marks the form changed, is passed to the handler when there is a sender, is
        /// written at once to the XML by property key, and then the buttons are recomputed because
        /// OK and Next depend on the values.
        /// </summary>
        protected void PropertyValueChanged(object? sender, PropertyValueChangedEventArgs e)
        {
            _askSave.Changed = true;
            if (DialogHandler is not null && sender is not null)
            {
                DialogHandler.PropertyValueChanged(sender, e);
            }
            _pc.File.SetPropertyValue(_pc.ParentElement, e.PropertyValue.Key, e.PropertyValue.Value);
            EnableControls();
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            DoCancel();
        }

        /// <summary>
        /// Shared by the Cancel button and File &gt; Cancel changes; the handler is told false.
        /// </summary>
        private void DoCancel()
        {
            Initialized();
            // Mono closes a modal form as soon as DialogResult is set: the prompt learns the answer first.
            _askSave.DialogResult = DialogResult.Cancel;
            DialogResult = DialogResult.Cancel;
            DialogHandler?.DialogClose(false);
            // Once the dialog ends, the context no longer refers to this form's properties
            // control.
            _pc.PropertiesControl = null;
            Close();
        }

        private void ButtonOk_Click(object sender, EventArgs e)
        {
            DoOk();
        }

        /// <summary>
        /// Shared by the OK button and File &gt; Save and close.
        /// </summary>
        private void DoOk()
        {
            Initialized();
            // Changed is forced to true, even when no value was edited.
            _askSave.Changed = true;
            // Mono closes a modal form as soon as DialogResult is set: the prompt learns the answer first.
            _askSave.DialogResult = DialogResult.OK;
            DialogResult = DialogResult.OK;
            // Tree entries are reordered before the handler is told the result.
            MoveTreesToEnd();
            DialogHandler?.DialogClose(true);
            _pc.PropertiesControl = null;
            Close();
        }

        /// <summary>
        /// Moves each "p" child whose "k" key maps to a PropertyDefinitionTree to the end and keeps
        /// their relative order: a, tree1, b, tree2 becomes a, b, tree1, tree2.
        /// </summary>
        private void MoveTreesToEnd()
        {
            XmlNodeList items = _pc.ParentElement.GetNodeList("p");
            if (items.Count == 0)
            {
                return;
            }
            // The matches are collected first and moved in a second loop, so the list being walked
            // is not changed during the walk.
            List<XmlElement> treeItems = new List<XmlElement>();
            foreach (XmlElement item in items)
            {
                string? groupKey = item.GetAttribute("k");
                if (_pc.Definitions[groupKey] is PropertyDefinitionTree)
                {
                    treeItems.Add(item);
                }
            }
            foreach (XmlElement item in treeItems)
            {
                _pc.ParentElement.RemoveChild(item);
                _pc.ParentElement.AppendChild(item);
            }
        }


        /// <summary>
        /// Called after Initialize, after each value or group change and after navigation, so every
        /// button and menu state derives from here.
        /// </summary>
        private void EnableControls()
        {
            buttonOk.Enabled = GetOkEnabled();
            SetNextButtonState();
            SetPreviousButtonState();

            // Save and close follows the OK button's state.
            MenuManager.EnableItem("ui.menu-file-save-and-close", buttonOk.Enabled);

            EnableRestoreCommand();

            EditMenuManager.UpdateState();
        }

        private bool GetOkEnabled()
        {
            // Have to check all validation dependencies.
            bool requiresPassed = _pc.Definitions.GetGroup(_formGroupKey).EvaluateEnabledDependency(_pc);
            // With no handler, saving is always allowed.
            bool dialogHandlerCanSave = DialogHandler is null ? true : DialogHandler.CanSave();
            return requiresPassed && dialogHandlerCanSave;
        }

        /// <summary>
        /// Next is checked against the DefinitionsGroupKey dependency, while OK uses the form group
        /// key.
        /// </summary>
        private void SetNextButtonState()
        {
            Initialized();
            if (!wizardMode)
            {
                return;
            }
            bool requiresPassed = _pc.Definitions.GetGroup(_pc.DefinitionsGroupKey).EvaluateEnabledDependency(_pc);
            // With 3 groups, group 1 gives 1 < 2, so a next group exists; on group 2, 2 < 2 fails.
            bool nextGroupExists = _psc.CurrentGroup < (_psc.GroupCount - 1);
            buttonNextGroup.Enabled = nextGroupExists && requiresPassed;
            if (nextGroupExists)
            {
                // Enter advances while groups remain and finishes on the last one.
                AcceptButton = this.buttonNextGroup;
            }
            else
            {
                AcceptButton = this.buttonOk;
            }
        }
        private void SetPreviousButtonState()
        {
            if (!wizardMode)
            {
                return;
            }
            // Previous needs no dependency check and is enabled on any group after the first.
            bool previousGroupExists = _psc.CurrentGroup > 0;
            buttonPreviousGroup.Enabled = previousGroupExists;
        }





        /// <summary>
        /// For F1, walks from this context up through its parents and joins each definitions group
        /// key, plus the form group key when it differs; for example, a child with "x"/"y" and a
        /// parent with "p"/null gives x, y, p.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F1)
            {
                string helpKey = string.Empty;
                for (PropertiesContext? pc = _pc; pc is not null; pc = pc.ParentContext)
                {
                    helpKey = helpKey.AppendWithDelimiter(PropertyHelpHandler.kHelpKeySeparator, pc.DefinitionsGroupKey);
                    if (pc.FormGroupKey is not null && !pc.FormGroupKey.Equals(pc.DefinitionsGroupKey))
                    {
                        helpKey = helpKey.AppendWithDelimiter(PropertyHelpHandler.kHelpKeySeparator, pc.FormGroupKey);
                    }
                }

                PropertyHelpHandler.DoPropertyHelpRequested(this, helpKey);
                // Returning true stops F1 from being processed any further.
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }


        private void MenuFileSaveAndClose_Click(object? sender, EventArgs e)
        {
            DoOk();
        }

        private void MenuFileCancel_Click(object? sender, EventArgs e)
        {
            DoCancel();
        }

        private void MenuEditRestoreDefault_Click(object? sender, EventArgs e)
        {
            // Restore acts only on the control that GetPropertyControl returns, and only when it
            // reports that a default can be restored.
            PropertyControl? control = PropertyControl.GetPropertyControl();
            if (control is not null)
            {
                if (control.CanRestoreDefault)
                {
                    control.RestoreDefaultValue();
                }
            }
        }

        private void ButtonPreviousGroup_Click(object sender, EventArgs e)
        {
            Initialized();
            // After moving, EnableControls must run because Next, Previous and AcceptButton depend
            // on CurrentGroup.
            _psc.PreviousGroup();
            EnableControls();
        }

        private void ButtonNextGroup_Click(object sender, EventArgs e)
        {
            Initialized();
            _psc.NextGroup();
            EnableControls();
        }

        private void Form_FormClosed(object? sender, FormClosedEventArgs e)
        {
            // The null check covers a form closed before Initialize created the properties
            // control.
            _psc?.Dispose();
        }


    }
}
