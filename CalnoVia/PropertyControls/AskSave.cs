/*
 * Decides, as a form closes, whether unsaved edits are saved, discarded or the close is stopped.
 * The owner sets Changed as edits happen and calls ConditionalPrompt from its FormClosing handler.
 * A Yes or No answer is kept in DialogResult, so later calls return it without asking again. A
 * Cancel answer leaves DialogResult at None, so the next close asks again.
 */
using System.ComponentModel;
using System.Windows.Forms;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.PropertyControls
{
    internal sealed class AskSave
    {
        private readonly Form _parent;
        private readonly PropertiesContext _propertiesContext;

        public AskSave(Form parent, PropertiesContext propertiesContext)
        {
            _parent = parent;
            _propertiesContext = propertiesContext;
            // None means no decision has been made yet; ConditionalPrompt only shows the prompt
            // while it is None.
            DialogResult = DialogResult.None;
        }

        public DialogResult ConditionalPrompt(object sender, FormClosingEventArgs e)
        {
            if (Changed && DialogResult == DialogResult.None)
            {
                string format = _propertiesContext.GetName("ui.property-editor-save-changes");
                switch (Messenger.ShowMsg(_parent, MessageBoxIcon.Question, format, MessageBoxButtons.YesNoCancel, string.Empty))
                {
                    // Stopping the close and leaving the result at None lets a later close prompt
                    // again.
                    case DialogResult.Cancel:
                        DialogResult = DialogResult.None;
                        ((CancelEventArgs)e).Cancel = true;
                        break;
                    // OK tells the caller to save; the No branch maps to Cancel, meaning discard.
                    case DialogResult.Yes:
                        DialogResult = DialogResult.OK;
                        break;
                    case DialogResult.No:
                        DialogResult = DialogResult.Cancel;
                        break;
                }
            }
            else if (!Changed)
            {
                DialogResult = DialogResult.Cancel;
            }
            return DialogResult;
        }

        public bool Changed { get; set; }
        public DialogResult DialogResult { get; set; }
    }
}
