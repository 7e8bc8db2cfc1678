/*
 * Builds a read-only title for an age criterion and stores it both in the properties panel and on
 * the parent element in the file. The title is set when the dialog opens and again after every
 * property change except to the title itself. The group key "criteria-person-age" selects the
 * "Age" prefix and adds the age type; any other key uses "Subject Age" without it.
 */
using CalnoVia.Properties;
using CalnoVia.PropertyControls;
using CalnoVia.Text;

namespace CalnoVia.Genealogy.Forms
{
    public sealed class TermAgeDialogHandler : IGroupDialogHandler
    {
        private const string kTitleKey = "item.title-viewonly";

        private readonly PropertiesContext _pc;
        private readonly bool _isPersonAge;
        private readonly string _prefix;

        public TermAgeDialogHandler(PropertiesContext propertiesContext, string key, bool newItem)
        {
            _pc = propertiesContext;
            _isPersonAge = (key == "criteria-person-age");
            _prefix = _isPersonAge ? "Age" : "Subject Age";
        }

        public bool CanSave()
        {
            return true;
        }

        public void DialogOpen()
        {
            SetTitle();
        }

        public void PropertyValueChanged(object? sender, PropertyValueChangedEventArgs e)
        {
            // Changes to the title itself are skipped, so setting it in SetTitle does not start
            // another rebuild through this handler.
            if (!e.PropertyValue.Key.EqualsIgnoreCase(kTitleKey))
            {
                SetTitle();
            }
        }

        private void SetTitle()
        {
            if (_pc.PropertiesControl is PropertiesControl psc)
            {
                string title = GetTitle(psc);

                psc.SetPropertyValue(kTitleKey, title);

                // Also writes the title to the parent element in the file, so it is kept even
                // though the property is view-only.
                _pc.File.SetPropertyValue(_pc.ParentElement, kTitleKey, title);
            }
        }

        private string GetTitle(PropertiesControl psc)
        {
            //     "Age
            string approx = psc.GetValueBoolean("criteria.allow-approximate") ? " Approximate" : "";
            //          earliest 
            string ageType = _isPersonAge ? psc.GetValueEnumName("criteria-person-age.age-type") + " " : "";

            // With "Subject Age", approximation off, an operator name "<" and years "30", the
            // result is "Subject Age < 30".
            string sign = psc.GetValueEnumName("criteria.operator-numeric");
            string years = psc.GetValueString("criteria.count-years");

            //     Age Approximate [earliest] <= 115"
            return $"{_prefix}{approx} {ageType}{sign} {years}";
        }

        public void DialogClose(bool saving)
        {
        }
    }
}
