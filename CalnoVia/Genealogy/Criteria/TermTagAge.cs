/*
 * Checks a person's age at a given tag's date, measured from the person's birth date, against a
 * count comparison of years. It works only on person and tag pairs.
 */
using CalnoVia.Utility;
using System.Diagnostics;
using System.Xml;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Criteria
{
    [DebuggerDisplay("{" + nameof (_itemTitle) + "}")]
    sealed class TermTagAge : CriteriaTerm
    {
        private readonly ICountCompare _comparer;
        private readonly bool _allowApproximate;

        public TermTagAge(PropertiesContext context, XmlElement valueElement)
        {
            PropertyFile pageFile = context.File;

            SetItemTitle("Subject Age", pageFile.GetValueString(valueElement, "item.title-viewonly"));

            // Approximate ages are rejected unless this setting allows them.
            _allowApproximate = pageFile.GetValueBoolean(valueElement, "criteria.allow-approximate", false);

            string op = pageFile.GetValueString(valueElement, "criteria.operator-numeric");
            int years = pageFile.GetValueInt(valueElement, "criteria.count-years", required: false);
            _comparer = new CountComparison(op, years).Comparer;
        }

        /// <summary>
        /// Code-built form, which sets no item title.
        /// </summary>
        public TermTagAge(bool allowApproximate, string op, int years)
        {
            this._allowApproximate = allowApproximate;
            this._comparer = new CountComparison(op, years).Comparer;
        }

        public override bool Evaluate(Person person, Tag tag)
        {
            // A missing birth event or birth date, or a null or undated tag, gives false.
            GenDateRange? birthDate = person.Birth?.Date;
            if (birthDate is null)
            {
                return false;
            }

            GenDateRange? tagDate = tag?.Date;
            if (tagDate is null)
            {
                return false;
            }

            GenDateRange.YearsDifference ydif = tagDate.YearsSince(birthDate);
            // The difference must be computable, and exact unless approximate ages are allowed,
            // before the years reach the comparer. Otherwise the result is false.
            if (ydif.IsComputable
                && (_allowApproximate || ydif.IsExact))
            {
                return _comparer.Compare(ydif.Years);
            }

            return false;
        }
    }
}
