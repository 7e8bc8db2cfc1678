/*
 * Builds the title of a place part by number criteria dialog from the place, part number and
 * operator display names plus the raw comparand. SetTitle runs when the dialog opens with an empty
 * title and after each change to a field other than the title, so a saved title survives reopening
 * until a field is edited.
 */
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermPlacePartByNumberDialogHandler : IGroupDialogHandler
    {
        const string kTitleKey = "item.title";

        private readonly PropertiesContext _pc;

        public TermPlacePartByNumberDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
        {
            _pc = propertiesContext;
        }

        public bool CanSave()
        {
            return true;
        }

        public void DialogOpen()
        {
            if (_pc.PropertiesControl is PropertyControls.PropertiesControl c)
            {
                // Only an exactly empty string counts as a missing title here.
                if (c.GetValueString(kTitleKey) == string.Empty)
                {
                    // set the title
                    SetTitle();
                }
            }
        }

        public void PropertyValueChanged(object? sender, PropertyValueChangedEventArgs e)
        {
            if (!e.PropertyValue.Key.EqualsIgnoreCase(kTitleKey))
            {
                // set the title
                SetTitle();
            }
        }

        /// <summary>
        /// With place display name P, part number 2 and comparand X, the title reads P Part Number
        /// 2, then the operator display name, then X.
        /// </summary>
        private void SetTitle()
        {
            if (_pc.PropertiesControl is PropertyControls.PropertiesControl c)
            {
                // value 1
                string place = c.GetValueEnumName(PropertyKeys.CriteriaTagPlacePartByNumber.Place);

                // part
                string number = c.GetValueEnumName(PropertyKeys.CriteriaTagPlacePartByNumber.PartNumber);

                // operator
                string op = c.GetValueEnumName(PropertyKeys.CriteriaTagPlacePartByNumber.Operator);

                // value 2
                string comparand = c.GetValueString(PropertyKeys.CriteriaTagPlacePartByNumber.Comparand);

                // piece together
                string newTitle = $"{place} Part Number {number} {op} {comparand}";

                // set the title
                c.SetPropertyValue(kTitleKey, newTitle);
            }
        }

        public void DialogClose(bool saving)
        {
        }
    }
}
