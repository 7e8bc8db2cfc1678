/*
 * Matches people by gender using three flags set from a gender key. The key turns on the allowed
 * values among female, male and unknown, and Evaluate reads the flag that fits the person's gender
 * letter. The female-or-male and male-or-female keys give the same result.
 */
using System.Diagnostics;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{
//
// Tests a person's gender
//
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermPersonGender : CriteriaTerm
    { 
        public const string kGenderKeyFemale = "female";
        public const string kGenderKeyFemaleOrMale = "female-or-male";
        public const string kGenderKeyMaleOrFemale = "male-or-female";
        public const string kGenderKeyFemaleOrUnknown = "female-or-unknown";
        public const string kGenderKeyMale = "male";
        public const string kGenderKeyMaleOrUnknown = "male-or-unknown";
        public const string kGenderKeyUnknown = "unknown";

        private bool allowFemale;
        private bool allowMale;
        private bool allowUnknown;

        /// <summary>
        /// The title lists the resulting flags. For example, female-or-unknown gives F=True,
        /// M=False, U=True.
        /// </summary>
        public TermPersonGender(PropertiesContext context, XmlElement valueElement)
        {
            string criteria = context.File.GetValueString(valueElement, "criteria.gender");
            Initialize(criteria);
            SetItemTitle("Genders", $"F={allowFemale}, M={allowMale}, U={allowUnknown}");
        }

        /// <summary>
        /// Builds the same flags from a key given in code. No item title is set here.
        /// </summary>
        public TermPersonGender(string genderKey)
        {
            Initialize(genderKey);
        }

        /// <summary>
        /// All flags are cleared first, so a key that matches no case leaves every flag false and
        /// the term matches nobody.
        /// </summary>
        private void Initialize(string genderKey)
        {
            // Clear prior state
            this.allowFemale = false;
            this.allowMale = false;
            this.allowUnknown = false;

            // Set up allowed values
            switch (genderKey)
            {
                case kGenderKeyFemale:
                    this.allowFemale = true;
                    break;
                case kGenderKeyFemaleOrMale:
                case kGenderKeyMaleOrFemale:
                    this.allowFemale = true;
                    this.allowMale = true;
                    break;
                case kGenderKeyFemaleOrUnknown:
                    this.allowFemale = true;
                    this.allowUnknown = true;
                    break;
                case kGenderKeyMale:
                    this.allowMale = true;
                    break;
                case kGenderKeyMaleOrUnknown:
                    this.allowMale = true;
                    this.allowUnknown = true;
                    break;
                case kGenderKeyUnknown:
                    this.allowUnknown = true;
                    break;
            }
        }

        public override bool Evaluate(Person person)
        {
            // F and M read their own flags. Every other gender character is treated as unknown.
            return person.Gender switch
            {
                'F' => this.allowFemale,
                'M' => this.allowMale,
                _ => this.allowUnknown,
            };
        }
    }
}
