/*
 * Rebuilds the title of a citation part criteria dialog whenever a field other than the title
 * changes. The title is the word Citation followed by the part and operator display names and the
 * raw comparand text, and it is written into the title field. The dialog never blocks saving and
 * does nothing on open or close.
 */
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermCitationPartDialogHandler : IGroupDialogHandler
    {
        const string kTitleKey = "item.title";

        private readonly PropertiesContext _pc;

        public TermCitationPartDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
        {
            _pc = propertiesContext;
        }

        public bool CanSave()
        {
            return true;
        }

        public void DialogOpen()
        {
        }

        public void PropertyValueChanged(object? sender, PropertyValueChangedEventArgs e)
        {
            // Edits to the title itself are ignored, so a hand-typed title stays until another
            // field changes.
            if (!e.PropertyValue.Key.EqualsIgnoreCase(kTitleKey))
            {
                if (_pc.PropertiesControl is PropertyControls.PropertiesControl c)
                {
                    // part
                    string part = c.GetValueEnumName(PropertyKeys.CriteriaCitationPart.Part);

                    // comparison operator
                    string op = c.GetValueEnumName(PropertyKeys.CriteriaCitationPart.Operator);

                    // comparand
                    string comparand = c.GetValueString(PropertyKeys.CriteriaCitationPart.Comparand);

                    // piece together
                    string newTitle = $"Citation {part} {op} {comparand}";

                    // set the title
                    c.SetPropertyValue(kTitleKey, newTitle);
                }
            }
        }

        public void DialogClose(bool saving)
        {
        }
    }
}
