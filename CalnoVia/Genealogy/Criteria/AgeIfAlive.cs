/*
 * Checks whether a living person's age satisfies a count comparison of years, measured from the
 * birth date either to a reference day or to a tag's date. The reference day is set to today's
 * date at construction. Assigning Today replaces it and rebuilds the date range that the
 * one-argument Evaluate uses.
 */
using System;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.Criteria
{
    sealed class AgeIfAlive : IPersonAge
    {
        public const string kValueKey = "if-alive";

        private DateTime _today;
        private GenDateRange _genDateToday = null!;
        private readonly ICountCompare _comparer;
        private readonly bool _allowApproximate;

        public AgeIfAlive(bool allowApproximate, string op, int years)
        { 
            Today = DateTime.Today;
            _allowApproximate = allowApproximate;
            CountComparison cc = new CountComparison(op, years);
            _comparer = cc.Comparer;
        }

        /// <summary>
        /// The setter keeps the cached date range in step with the day. Assigning the field
        /// directly would leave evaluations using the old day.
        /// </summary>
        public DateTime Today
        {
            get => _today;
            [System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(_genDateToday))]
            set 
            {
                _today = value;
                _genDateToday = new GenDateRange(value);
            }
        }

        public bool Evaluate(Person person)
        {
            if (!person.Living)
            { 
                return false;
            }

            GenDateRange? birthDate = person.Birth?.Date;
            if (birthDate is null)
            { 
                return false;
            }

            // Years elapsed from birth to the reference day. An inexact result passes only when
            // approximate ages are allowed.
            GenDateRange.YearsDifference ydif = _genDateToday.YearsSince(birthDate);
            if (!ydif.IsComputable)
            { 
                return false;
            }

            return (_allowApproximate || ydif.IsExact)
                && _comparer.Compare(ydif.Years);
        }

        /// <summary>
        /// Measures age at the tag's date instead of today, but still only for living people. A
        /// null tag or an undated tag gives false.
        /// </summary>
        public bool Evaluate(Person person, Tag tag)
        {
            if (!person.Living)
            {
                return false;
            }

            GenDateRange? birthDate = person.Birth?.Date;
            if (birthDate is null)
            {
                return false;
            }

            GenDateRange? endDate = tag?.Date;
            if (endDate is null)
            {
                return false;
            }

            GenDateRange.YearsDifference ydif = endDate.YearsSince(birthDate);
            if (!ydif.IsComputable)
            {
                return false;
            }

            return (_allowApproximate || ydif.IsExact)
                && _comparer.Compare(ydif.Years);
        }
    }
}
