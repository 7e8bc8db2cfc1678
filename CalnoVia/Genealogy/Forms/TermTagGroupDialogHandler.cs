/*
 * Keeps the title of an event group criteria dialog in step with its fields, rebuilding it after
 * any change to a field other than the title.
 */
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermTagGroupDialogHandler : IGroupDialogHandler
    {
        const string kTitleKey = "item.title";

        private readonly PropertiesContext _pc;

        public TermTagGroupDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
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
        /// Static because it reads only the control. For the equals operator and the Birth group,
        /// it yields Tag Group, then the operator display name, then the Birth group's display
        /// name.
        /// </summary>
        private static string GetTitle(PropertyControls.PropertiesControl psc)
        {
            string op = psc.GetValueEnumName(PropertyKeys.CriteriaEventGroup.Operator);
            string grp = psc.GetValueEnumName(PropertyKeys.CriteriaEventGroup.Group);
            return ("Tag Group " + op + " " + grp);
        }

        public void DialogClose(bool saving)
        {
        }
    }
}
