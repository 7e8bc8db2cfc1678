/*
 * Handles a source number criteria dialog. The display name for the key passed in is looked up
 * once, at construction, and starts the title. When the dialog opens with no title, the operator
 * is set to numeric equal-to. Each change to a field other than the title rebuilds the title from
 * that name, the operator's display name and the source number.
 */
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermSourceNumberDialogHandler : IGroupDialogHandler
    {
        const string kTitleKey = "item.title";

        private readonly PropertiesContext _pc;
        private readonly string _name;

        public TermSourceNumberDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
        {
            _pc = propertiesContext;
            _name = propertiesContext.GetName(key);
        }

        public bool CanSave()
        {
            return true;
        }

        /// <summary>
        /// The default is written only while the title is null or empty, so reopening a titled
        /// dialog keeps its chosen operator.
        /// </summary>
        public void DialogOpen()
        {
            // get the dialog
            if (_pc.PropertiesControl is PropertyControls.PropertiesControl c)
            {
                // set the default operator
                if (c.GetValueString(kTitleKey).IsNullOrEmpty())
                {
                    // This writes the CriteriaSourceNumber operator key, the same key SetTitle reads.
                    c.SetPropertyValue(PropertyKeys.CriteriaSourceNumber.Operator, PropertyKeys.Criteria.OperatorNumeric_EqualTo);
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

        private void SetTitle()
        {
            // get the dialog
            if (_pc.PropertiesControl is PropertyControls.PropertiesControl c)
            {
                // comparison operator
                string op = c.GetValueString(PropertyKeys.CriteriaSourceNumber.Operator);
                // The operator is stored as a key. An enum definition turns it into its display
                // name; any other definition leaves the key itself in the title.
                var defOp = _pc.Definitions[PropertyKeys.CriteriaSourceNumber.Operator];
                if (defOp is PropertyDefinitionEnum pdef)
                {
                    op = pdef.GetEnumNameByKey(op);
                }

                // value
                string value = c.GetValueString(PropertyKeys.CriteriaSourceNumber.SourceNumber);

                // text to replace
                string newTitle = $"{_name} {op} {value}";

                // set the title
                c.SetPropertyValue(kTitleKey, newTitle);
            }
        }

        public void DialogClose(bool saving)
        {
        }
    }
}
