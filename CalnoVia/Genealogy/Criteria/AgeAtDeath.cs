/*
 * Checks whether a dead person's age at death, measured from the birth date to the death date,
 * satisfies a count comparison built from an operator and a number of years. Approximate ages pass
 * only when they are allowed.
 */
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{
    sealed class AgeAtDeath : IPersonAge
    {
        /// <summary>
        /// TermPersonAge uses this age-type setting value to select this class.
        /// </summary>
        public const string kValueKey = "at-death";

        private readonly ICountCompare _comparer;
        private readonly bool _allowApproximate;

        public AgeAtDeath(bool allowApproximate, string op, int years)
        {
            _allowApproximate = allowApproximate;
            CountComparison comparison = new CountComparison(op, years);
            _comparer = comparison.Comparer;
        }

        public bool Evaluate(Person person)
        {
            if (person.Living)
            {
                return false;
            }

            GenDateRange? birthDate = person.Birth?.Date;
            if (birthDate is null)
            {
                return false;
            }

            GenDateRange? deathDate = person.Death?.Date;
            if (deathDate is null)
            {
                return false;
            }

            GenDateRange.YearsDifference ydif = deathDate.YearsSince(birthDate);
            if (!ydif.IsComputable)
            {
                return false;
            }

            // A difference that can be computed but is not exact is rejected unless approximate
            // ages are allowed.
            return (_allowApproximate || ydif.IsExact)
                && _comparer.Compare(ydif.Years);
        }

        /// <summary>
        /// The tag is ignored, so age is still measured to the death date.
        /// </summary>
        public bool Evaluate(Person person, Tag tag)
        {
            return Evaluate(person);
        }
    }
}
