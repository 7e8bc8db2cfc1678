/*
 * Rebuilds the title of a name part criteria dialog on every change to a field other than the
 * title. The title is the part and operator enum display names followed by the raw comparand text.
 * The dialog always allows saving and does nothing on open or close.
 */
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermNamePartDialogHandler : IGroupDialogHandler
    {
        const string kTitleKey = "item.title";
        /// <summary>
        /// These literals equal the PropertyKeys.CriteriaTagNamePart Part, Operator and Comparand
        /// keys and must stay in step with them.
        /// </summary>
        const string kPartKey = "criteria-tag-name-part.part";
        const string kOperatorKey = "criteria-tag-name-part.operator";
        const string kComparandKey = "criteria-tag-name-part.comparand";

        private readonly PropertiesContext _pc;

        public TermNamePartDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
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
            // Edits to the title itself are ignored, so a typed title stays until another field
            // changes.
            if (!e.PropertyValue.Key.EqualsIgnoreCase(kTitleKey))
            {
                if (_pc.PropertiesControl is PropertyControls.PropertiesControl c)
                {
                    // part 
                    string part = c.GetValueEnumName(kPartKey);

                    // comparison operator
                    string op = c.GetValueEnumName(kOperatorKey);

                    // comparand
                    string comparand = c.GetValueString(kComparandKey);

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
