/*
 * Rebuilds the title of a place part criteria dialog whenever a field other than the title
 * changes. The title is made from the part and operator enum display names and the raw comparand,
 * and it is written into the title field. Saving is never blocked, and opening or closing the
 * dialog does nothing.
 */
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermPlacePartDialogHandler : IGroupDialogHandler
    {
        const string kTitleKey = "item.title";

        private readonly PropertiesContext _pc;

        public TermPlacePartDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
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
            if (!e.PropertyValue.Key.EqualsIgnoreCase(kTitleKey))
            {
                // Edits to the title itself skip this block, so a hand-typed title stays until
                // another field changes.
                if (_pc.PropertiesControl is PropertyControls.PropertiesControl c)
                {
                    // value 1
                    string part = c.GetValueEnumName(PropertyKeys.CriteriaTagPlacePart.Part);

                    // operator
                    string op = c.GetValueEnumName(PropertyKeys.CriteriaTagPlacePart.Operator);

                    // value 2
                    string comparand = c.GetValueString(PropertyKeys.CriteriaTagPlacePart.Comparand);

                    // piece together
                    string newTitle = $"{part} {op} {comparand}";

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
