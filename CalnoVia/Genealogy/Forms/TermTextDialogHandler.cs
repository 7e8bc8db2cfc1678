/*
 * Rebuilds the title of a text criteria dialog after each change to a field other than the title.
 * The title is made from the display name for the constructor's key, an optional part number, the
 * operator display name and the comparand. The operator and comparand keys are built from the
 * group key, while the part number comes from the fixed criteria-tag-note part key.
 */
using CalnoVia.Text;
using CalnoVia.PropertyControls;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermTextDialogHandler : IGroupDialogHandler
    {
        const string kTitleKey = "item.title";
        const string kPartKey = "criteria-tag-note.part-number";
        const string kOperator = "operator";
        const string kComparand = "comparand";
        private readonly PropertiesContext _pc;
        private readonly string _groupKey;
        private readonly string _name;

        public TermTextDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
        {
            _pc = propertiesContext;
            _groupKey = key;
            _name = propertiesContext.GetName(key);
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
                // A part number of 3 gives the name, 3, the operator and the comparand. A part of
                // 0 or 1 leaves that slot empty, so the title has two spaces between the name and
                // the operator.
                if (_pc.PropertiesControl is PropertiesControl c)
                {
                    // part number
                    int part = c.GetValueIntOrDefault(kPartKey, 0);
                    
                    // comparison operator
                    string op1key = $"{_groupKey}.{kOperator}";
                    string op2 = c.GetValueString(op1key);
                    // A non-enum definition keeps the stored operator key as the title text.
                    var defOp = _pc.Definitions[op1key];
                    if (defOp is PropertyDefinitionEnum pdef)
                    {
                        op2 = pdef.GetEnumNameByKey(op2);
                    }

                    // comparand
                    string comparand = c.GetValueString($"{_groupKey}.{kComparand}");

                    // piece together
                    string newTitle = $"{_name} {(part > 1 ? part.ToString() : "")} {op2} {comparand}";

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
