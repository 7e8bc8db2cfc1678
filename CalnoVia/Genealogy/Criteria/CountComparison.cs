/*
 * Maps an operator name and an integer comparand to one of six small ICountCompare objects that
 * test a count against that comparand. The values come either from a properties XML element or
 * straight from the caller. The comparer is picked once in the constructor and exposed together
 * with its TrueIfAny flag. TrueIfAny is set only when the comparison is exactly "count is at least
 * one", which happens for greater-than 0 and greater-than-or-equal-to 1.
 */
using CalnoVia.Properties;

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml;

namespace CalnoVia.Genealogy.Criteria
{
    internal sealed class CountComparison
    {
        public CountComparison(PropertiesContext propertiesContext, XmlElement valueElement)
        {
            Operator = propertiesContext.File.GetValueString(valueElement, "criteria.operator-numeric");
            Comparand = propertiesContext.File.GetValueInt(valueElement, "criteria.count-numeric", false);
            // Comparer must be built after Operator and Comparand are assigned, because
            // GetComparer reads both.
            Comparer = GetComparer();
            // TrueIfAny is copied from the comparer once, so it is fixed for the object's
            // lifetime.
            TrueIfAny = Comparer.TrueIfAny;
        }

        public CountComparison(string op, int comparand)
        {
            Operator = op; Comparand = comparand;
            Comparer = GetComparer();
            TrueIfAny = Comparer.TrueIfAny;
        }

        /// <summary>
        /// An unrecognised operator string throws ArgumentException out of either constructor, so
        /// no object exists with an invalid operator.
        /// </summary>
        private ICountCompare GetComparer()
        {
            return Operator switch
            {
                "less-than" => new CountLessThan(Comparand),
                "less-than-or-equal-to" => new CountLessThanOrEqualTo(Comparand),
                "equal-to" => new CountEqualTo(Comparand),
                "not-equal-to" => new CountNotEqualTo(Comparand),
                "greater-than-or-equal-to" => new CountGreaterThanOrEqualTo(Comparand),
                "greater-than" => new CountGreaterThan(Comparand),
                _ => throw new ArgumentException("Invalid comparison operator '" + Operator + "'"),
            };
        }

        public ICountCompare Comparer { [DebuggerStepThrough] get; }
        public bool TrueIfAny { [DebuggerStepThrough] get; }
        public string Operator { [DebuggerStepThrough] get; }
        public int Comparand { [DebuggerStepThrough] get; }
    }

    internal sealed class CountEqualTo : ICountCompare
    {
        public CountEqualTo(int comparand) => _comparand = comparand;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Compare(int count) => count == _comparand;
        /// <summary>
        /// Equal-to never reports TrueIfAny, even with comparand 1, because a count of 2 fails it
        /// while "any" would pass.
        /// </summary>
        public bool TrueIfAny => false;
        private readonly int _comparand;
    }

    internal sealed class CountGreaterThan : ICountCompare
    {
        /// <summary>
        /// Greater-than 0 is the same test as "at least one": with comparand 0, a count of 1 passes
        /// and a count of 0 fails, so TrueIfAny is set.
        /// </summary>
        public CountGreaterThan(int comparand) { _comparand = comparand; _trueIfAny = comparand == 0; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Compare(int count) => count > _comparand;
        public bool TrueIfAny => _trueIfAny;
        private readonly int _comparand;
        private readonly bool _trueIfAny;
    }

    internal sealed class CountGreaterThanOrEqualTo : ICountCompare
    {
        /// <summary>
        /// Greater-than-or-equal-to 1 likewise passes for a count of 1 and fails for 0, the "any"
        /// test.
        /// </summary>
        public CountGreaterThanOrEqualTo(int comparand) { _comparand = comparand; _trueIfAny = comparand == 1; }
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Compare(int count) => count >= _comparand;
        public bool TrueIfAny => _trueIfAny;
        private readonly int _comparand;
        private readonly bool _trueIfAny;
    }

    internal sealed class CountLessThan : ICountCompare
    {
        /// <summary>
        /// Less-than can pass with a count of zero, so it is never treated as an "any" test.
        /// </summary>
        public CountLessThan(int comparand) => _comparand = comparand;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Compare(int count) => count < _comparand;
        public bool TrueIfAny => false;
        private readonly int _comparand;
    }

    internal sealed class CountLessThanOrEqualTo : ICountCompare
    {
        /// <summary>
        /// Less-than-or-equal-to also passes for zero (e.g. comparand 2 accepts 0, 1 and 2), hence
        /// TrueIfAny is false.
        /// </summary>
        public CountLessThanOrEqualTo(int comparand) => _comparand = comparand;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Compare(int count) => count <= _comparand;
        public bool TrueIfAny => false;
        private readonly int _comparand;
    }

    internal sealed class CountNotEqualTo : ICountCompare
    {
        public CountNotEqualTo(int comparand) => _comparand = comparand;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Compare(int count) => count != _comparand;
        public bool TrueIfAny => false;
        private readonly int _comparand;
    }
}
