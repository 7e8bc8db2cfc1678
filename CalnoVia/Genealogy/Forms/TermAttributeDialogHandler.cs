/*
 * Keeps the title of an attribute criteria dialog in step with its fields. Each change to a field
 * other than the title rebuilds the title from the attribute name, the operator and the comparand,
 * and writes it back. The operator and comparand keys are built from the group key passed to the
 * constructor, while the attribute name comes from the fixed criteria.attribute-name key.
 */
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermAttributeDialogHandler : IGroupDialogHandler
    {
        const string kTitleKey = "item.title";
        const string kAttributeNameKey = PropertyKeys.Criteria.AttributeName;
        const string kOperator = "operator";
        const string kComparand = "comparand";

        private readonly PropertiesContext _pc;
        private readonly string _groupKey;

        public TermAttributeDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
        {
            _pc = propertiesContext;
            _groupKey = key;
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
                    // attribute name
                    string name = c.GetValueString(kAttributeNameKey);

                    // comparison operator
                    string op1key = $"{_groupKey}.{kOperator}";
                    string op2 = c.GetValueString(op1key);
                    // For group key criteria-person-attribute, the operator key is
                    // criteria-person-attribute.operator. If its definition is an enum, the stored
                    // key is replaced by its display name; otherwise the raw stored value goes
                    // into the title.
                    var defOp = _pc.Definitions[op1key];
                    if (defOp is PropertyDefinitionEnum pdef)
                    {
                        op2 = pdef.GetEnumNameByKey(op2);
                    }

                    // comparand
                    string comparand = c.GetValueString($"{_groupKey}.{kComparand}");

                    // piece together
                    string newTitle = $"{name} {op2} {comparand}";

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
