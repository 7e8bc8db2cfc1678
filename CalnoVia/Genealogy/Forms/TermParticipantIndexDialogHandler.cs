/*
 * Keeps the title of a participant index criteria dialog equal to the participant type's enum
 * display name followed by the index as entered, rebuilding it whenever a field other than the
 * title changes.
 */
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermParticipantIndexDialogHandler : IGroupDialogHandler
    {
        const string kTitleKey = "item.title";

        private readonly PropertiesContext _pc;

        public TermParticipantIndexDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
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
                if (_pc.PropertiesControl is PropertyControls.PropertiesControl c)
                {
                    // set the title
                    c.SetPropertyValue(kTitleKey, GetTitle(c));
                }
            }
        }

        /// <summary>
        /// The index is read as raw text, so index 2 yields the type display name, a space and 2;
        /// an empty index leaves a trailing space.
        /// </summary>
        private string GetTitle(PropertyControls.PropertiesControl psc)
        {
            string type = psc.GetValueEnumName(PropertyKeys.CriteriaTagParticipantIndex.Type);
            string index = psc.GetValueString(PropertyKeys.CriteriaTagParticipantIndex.Index);
            return (type + " " + index);
        }

        public void DialogClose(bool saving)
        {
        }
    }
}
