namespace CalnoVia.Utility;

using System;
using System.Collections.Generic;

/// <summary>
/// Pairs an operator, looked up by name, with a comparand fixed at construction.
/// </summary>
public sealed class StringValueComparison
{
    public StringValueComparison(string comparisonOperator, string comparand)
    {
        try
        {
            // Only a missing key is rewrapped with the operator text. A null operator makes the
            // dictionary throw ArgumentNullException, which passes through unchanged.
            comparer = _methodByOperator[comparisonOperator];
        }
        catch (KeyNotFoundException e)
        {
            throw new KeyNotFoundException("Invalid operator '" + comparisonOperator + "'", e);
        }
        this.comparand = comparand;
    }   // StringValueComparison(string, string)

    /// <summary>
    ///     Compares the given value to the current comparison criteria.
    /// </summary>
    /// <param name="value">The value to compare</param>
    /// <returns>True if the specified value matches the criteria, otherwise false.</returns>
    public bool Compare(string value)
    {
        return comparer(value, comparand);
    }

    /// <summary>
    ///     Compares the first value against the second value, 
    /// </summary>
    /// <param name="value1">The first value to compare.</param>
    /// <param name="value2">The second value to compare.</param>
    /// <returns>True if value1 (Operand1) satisfies the comparison with value2 (Operand2).</returns>
    public bool Compare(string value1, string value2)
    {
        // Ignores the comparand stored by the constructor and uses only the operator.
        return comparer(value1, value2);
    }
    
#region Static Methods
    private static Dictionary<string,Comparer> InitializeOperatorDictionary()
    {
        // Keys match ordinally and ignoring case, so "EQ", "Eq" and "eq" all select Equal. The
        // capacity of 16 covers the 15 entries without a resize.
        return new Dictionary<string, Comparer>(16, StringComparer.OrdinalIgnoreCase)    // Case-insensitive
        {
            { "=",  Equal },
            { "==", Equal },
            { "eq", Equal },

            { "!=", NotEqual},
            { "ne", NotEqual },

            { ">",  GreaterThan },
            { "gt", GreaterThan },

            { ">=", GreaterThanOrEqualTo },
            { "gte", GreaterThanOrEqualTo },

            { "<",  LessThan },
            { "lt", LessThan },

            { "<=", LessThanOrEqualTo },
            { "le", LessThanOrEqualTo },
            { "lte", LessThanOrEqualTo },
        };
    }   // InitializeOperatorDictionary

    /// <summary>
    /// Equal and NotEqual use the ordinal == operator. The relational operators below use
    /// culture-sensitive string.Compare, so = and &gt;= can disagree on strings the culture treats
    /// as equal.
    /// </summary>
    private static bool Equal(
        string value,
        string comparand
        ) => value == comparand;

    private static bool NotEqual(
        string value,
        string comparand
        ) => value != comparand;

    /// <summary>
    /// string.Compare orders null before any string. For example, Compare(null, "a") is below zero,
    /// so "&gt;" is false and "&lt;" is true.
    /// </summary>
    private static bool GreaterThan(
        string value,
        string comparand
        ) => 1 == string.Compare(value, comparand);

    /// <summary>
    /// Defined as the negation of LessThan, so it is true whenever LessThan is false.
    /// </summary>
    private static bool GreaterThanOrEqualTo(
        string value,
        string comparand
        ) => !(-1 == string.Compare(value, comparand));

    private static bool LessThan(
        string value,
        string comparand
        ) => -1 == string.Compare(value, comparand);

    private static bool LessThanOrEqualTo(
        string value,
        string comparand
        ) => !(1 == string.Compare(value, comparand));
#endregion Static Methods

#region Private Data
    /// <summary>
    ///     A callback to compare the specified value against
    ///     the criteria specified when the class was instantiated
    ///     or when the comparison was made.  
    /// </summary>
    /// <param name="value">The value to compare to the current comparison criteria.</param>
    /// <returns>True if the specified value matches the criteria, otherwise false.</returns>
    private delegate bool Comparer(string value, string comparand);

    private readonly Comparer comparer;
    private readonly string comparand;

    /// <summary>
    /// Built once when the type initializes and shared by every instance; instances only read it.
    /// </summary>
    private static readonly Dictionary<string, Comparer> _methodByOperator = InitializeOperatorDictionary();
#endregion Private Data
}   // class StringValueComparison
