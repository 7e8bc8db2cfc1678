/*
 * Checks and titles a date criteria dialog. CanSave reads the stored date operator and requires
 * the values that operator uses. Every change to a field other than the title rebuilds the title
 * through GetTitle, which picks the layout from the stored operator value and uses the operator's
 * enum display name in the text. The title starts with the name of the dialog's definitions group.
 */
using System;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermDateDialogHandler : IGroupDialogHandler
    {
        const string kTitleKey = "item.title";

        private readonly PropertiesContext _pc;

        public TermDateDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
        {
            _pc = propertiesContext;
        }

        public bool CanSave()
        {
            // get the dialog
            var psc = _pc.PropertiesControl as PropertyControls.PropertiesControl;
            // With no properties control there is nothing to check, so saving is allowed.
            if (psc != null)
            {
                // operator
                string op = psc.GetValueString(PropertyKeys.Criteria.DateOperator);

                // values
                string value1 = psc.GetValueString(PropertyKeys.Criteria.DateValue1);
                string value2 = psc.GetValueString(PropertyKeys.Criteria.DateValue2);

                // check if appropriate
                switch (op)
                {
                    case PropertyKeys.Criteria.DateOperator_Before:
                    case PropertyKeys.Criteria.DateOperator_Equals:
                    case PropertyKeys.Criteria.DateOperator_NotEqual:
                    case PropertyKeys.Criteria.DateOperator_SameYear:
                    case PropertyKeys.Criteria.DateOperator_SameMonth:
                    case PropertyKeys.Criteria.DateOperator_After:

                        // Single-value comparisons need only DateValue1; DateValue2 is not looked
                        // at.
                        return !value1.IsNullOrEmpty();

                    case PropertyKeys.Criteria.DateOperator_Between:

                        return !value1.IsNullOrEmpty() && !value2.IsNullOrEmpty();

                    case PropertyKeys.Criteria.DateOperator_Recent:

                        // values
                        string count = psc.GetValueString(PropertyKeys.Criteria.DateCount);
                        string units = psc.GetValueString(PropertyKeys.Criteria.DateUnit);
                        // Recent needs both a count and a unit, for example 3 and months; neither
                        // is checked here for being a number or a listed unit.
                        return !count.IsNullOrEmpty() && !units.IsNullOrEmpty();

                    case PropertyKeys.Criteria.DateOperator_IsEmpty:
                    case PropertyKeys.Criteria.DateOperator_IsNotEmpty:

                        return true;

                    default:
                        // Any other operator value, including an empty one, passes.
                        return true;
                }
            }

            return true;
        }

        public void DialogOpen()
        {
        }

        public void PropertyValueChanged(object? sender, PropertyValueChangedEventArgs e)
        {
            if (!e.PropertyValue.Key.EqualsIgnoreCase(kTitleKey))
            {
                if (_pc.PropertiesControl is PropertyControls.PropertiesControl psc)
                {
                    // set the title
                    psc.SetPropertyValue(kTitleKey, GetTitle(psc));
                }
            }
        }

        /// <summary>
        /// Builds the title from the definitions group name and the operator. For between with 1900
        /// and 1950 the result is the name, the operator display name, then 1900-1950; for is-empty
        /// only the name and the operator appear.
        /// </summary>
        private string GetTitle(PropertyControls.PropertiesControl psc)
        {
            // The name comes from the group the definitions belong to, not from the key passed to
            // the constructor.
            string name = _pc.GetName(_pc.DefinitionsGroupKey);
            string op1 = psc.GetValueString(PropertyKeys.Criteria.DateOperator);
            string op2 = psc.GetValueEnumName(PropertyKeys.Criteria.DateOperator);
            switch (op1)
            {
                case PropertyKeys.Criteria.DateOperator_Before:
                case PropertyKeys.Criteria.DateOperator_Equals:
                case PropertyKeys.Criteria.DateOperator_NotEqual:
                case PropertyKeys.Criteria.DateOperator_SameYear:
                case PropertyKeys.Criteria.DateOperator_SameMonth:
                case PropertyKeys.Criteria.DateOperator_After:

                    string value1 = psc.GetValueString(PropertyKeys.Criteria.DateValue1);
                    return $"{name} {op2} {value1}";

                case PropertyKeys.Criteria.DateOperator_Between:

                    string value1a = psc.GetValueString(PropertyKeys.Criteria.DateValue1);
                    string value2 = psc.GetValueString(PropertyKeys.Criteria.DateValue2);
                    return $"{name} {op2} {value1a}-{value2}";

                case PropertyKeys.Criteria.DateOperator_Recent:

                    string count = psc.GetValueString(PropertyKeys.Criteria.DateCount);
                    string units = psc.GetValueString(PropertyKeys.Criteria.DateUnit);
                    return $"{name} {op2} {count} {units}";

                case PropertyKeys.Criteria.DateOperator_IsEmpty:
                case PropertyKeys.Criteria.DateOperator_IsNotEmpty:

                    return name + " " + op2;

                default:
                    // An empty or unlisted operator lands here, and the exception leaves
                    // PropertyValueChanged before the title is written.
                    throw new ArgumentException($"Unrecognized date comparison operator '{op1}'");
            }
        }

        public void DialogClose(bool saving)
        {
        }
    }
}
