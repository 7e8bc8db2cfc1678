/*
 * Wraps one of two age checks, chosen by the age-type setting: at-death selects AgeAtDeath and
 * if-alive selects AgeIfAlive. The constructor reads the approximate flag, the numeric operator
 * and the year count and hands them to the chosen check. Evaluate then forwards each person to
 * that check.
 */
using System.Diagnostics;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{
//
// Tests a person's age at the time of death or current age
// if still alive.
//
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermPersonAge : CriteriaTerm
    {
        private IPersonAge? _ageType;

        public TermPersonAge(PropertiesContext context, XmlElement valueElement)
        {
            PropertyFile pf = context.File;

            SetItemTitle("Age", pf.GetValueString(valueElement, "item.title-viewonly"));

            string ageType = pf.GetValueString(valueElement, "criteria-person-age.age-type");
            bool allowApproximate = pf.GetValueBoolean(valueElement, "criteria.allow-approximate", required: false);
            string op = pf.GetValueString(valueElement, "criteria.operator-numeric");
            int years = pf.GetValueInt(valueElement, "criteria.count-years", required: false);

            Initialize(ageType, allowApproximate, op, years);
        }

        public TermPersonAge(string ageType, bool allowApproximate, string op, int years)
        {
            Initialize(ageType, allowApproximate, op, years);
        }

        /// <summary>
        /// Non-null once construction succeeds, because Initialize either assigns it or throws.
        /// </summary>
        public IPersonAge AgeType
        {
            get => _ageType!;
            private set => _ageType = value;
        }

        /// <summary>
        /// Only the person-only overload is delegated, so the chosen check is never given a tag
        /// here.
        /// </summary>
        public override bool Evaluate(Person person)
        {
            return AgeType.Evaluate(person);
        }

        [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(AgeType))]
        private void Initialize(string ageType, bool allowApproximate, string op, int years)
        {
            IPersonAge newAgeType;
            // Keys must match the constant strings exactly. Any other value throws
            // InitializationException, so no term is built.
            switch (ageType)
            {
                case AgeAtDeath.kValueKey:
                    newAgeType = new AgeAtDeath(allowApproximate, op, years);
                    break;
                case AgeIfAlive.kValueKey:
                    newAgeType = new AgeIfAlive(allowApproximate, op, years);
                    break;
                default:
                    throw new InitializationException(nameof(AgeType));
            }

            AgeType = newAgeType;
        }
    }
}
