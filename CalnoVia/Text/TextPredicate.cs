/*
 * Filters strings by one of thirteen named operators given as strings, such as "contains" or
 * "not-matches". The constructor matches the operator once and stores the chosen private method in
 * filterMethod, so each Filter call is a single delegate invocation with no switch. Text
 * comparisons ignore case under the current culture, and the two pattern operators build their
 * Regex up front.
 */
using System.Text.RegularExpressions;
using CalnoVia.Utility;

namespace CalnoVia.Text;

public sealed class TextPredicate
{
    /// <summary>
    /// The constructor's switch matches these names exactly and case-sensitively; any other string
    /// throws ArgumentException.
    /// </summary>
    public const string kOperatorNone = "no-filter";
    public const string kOperatorEquals = "equals";
    public const string kOperatorNotEquals = "not-equals";
    public const string kOperatorEmpty = "empty";
    public const string kOperatorNotEmpty = "not-empty";
    public const string kOperatorStartsWith = "starts-with";
    public const string kOperatorNotStartsWith = "not-starts-with";
    public const string kOperatorContains = "contains";
    public const string kOperatorNotContains = "not-contains";
    public const string kOperatorMatches = "matches";
    public const string kOperatorNotMatches = "not-matches";
    public const string kOperatorEndsWith = "ends-with";
    public const string kOperatorNotEndsWith = "not-ends-with";

    private delegate bool TextPredicateMethod(string text);

    /// <summary>
    /// Kept for every operator but read only by the equals, starts-with, contains and ends-with
    /// families; no-filter and the empty operators ignore it.
    /// </summary>
    private readonly string comparand;
    /// <summary>
    /// Non-null only for matches and not-matches, which is why Matches and NotMatches use the
    /// null-forgiving operator.
    /// </summary>
    private readonly Regex? regex;
    private readonly TextPredicateMethod filterMethod;

    public bool Filter(string text)
    {
        return filterMethod(text);
    }

    public TextPredicate(string comparisonOperator, string comparand)
    {
        this.comparand = comparand;

        switch (comparisonOperator)
        {
            case kOperatorNone:
                filterMethod = AlwaysTrue;
                break;

            case kOperatorEquals:
                filterMethod = TextEquals;
                break;

            case kOperatorNotEquals:
                filterMethod = TextNotEquals;
                break;

            case kOperatorEmpty:
                filterMethod = TextEmpty;
                break;

            case kOperatorNotEmpty:
                filterMethod = TextNotEmpty;
                break;

            case kOperatorStartsWith:
                filterMethod = StartsWith;
                break;

            case kOperatorNotStartsWith:
                filterMethod = NotStartsWith;
                break;

            case kOperatorContains:
                filterMethod = Contains;
                break;

            case kOperatorNotContains:
                filterMethod = NotContains;
                break;

            case kOperatorMatches:
                // IgnoreCase lets letters match in either case, and Multiline makes ^ and $ match
                // at each line break. Compiled trades construction time for faster matching. An
                // invalid pattern throws here, at construction, not in Filter.
                regex = new Regex(comparand, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
                filterMethod = Matches;
                break;

            case kOperatorNotMatches:
                regex = new Regex(comparand, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
                filterMethod = NotMatches;
                break;

            case kOperatorEndsWith:
                filterMethod = EndsWith;
                break;

            case kOperatorNotEndsWith:
                filterMethod = NotEndsWith;
                break;

            default:
                throw new ArgumentException("Unrecognized comparison operator '" + comparisonOperator + "'");
        }
    }

    private bool AlwaysTrue(string text)
    {
        return true;
    }

    private bool TextEquals(string text)
    {
        // CurrentCultureIgnoreCase means results can differ with the thread's current culture.
        return text.Equals(comparand, StringComparison.CurrentCultureIgnoreCase);
    }

    private bool TextNotEquals(string text)
    {
        return !text.Equals(comparand, StringComparison.CurrentCultureIgnoreCase);
    }

    /// <summary>
    /// Only the empty and not-empty operators accept null text; the others call methods on text.
    /// </summary>
    private bool TextEmpty(string text)
    {
        return string.IsNullOrEmpty(text);
    }

    private bool TextNotEmpty(string text)
    {
        return !string.IsNullOrEmpty(text);
    }

    private bool StartsWith(string text)
    {
        // An empty comparand makes starts-with, contains and ends-with true for every text, since
        // each finds "" at once, and their "not" forms then match nothing. Example: contains with
        // "" gets IndexOf 0, so Filter returns true.
        return text.StartsWith(comparand, StringComparison.CurrentCultureIgnoreCase);
    }

    private bool NotStartsWith(string text)
    {
        return !text.StartsWith(comparand, StringComparison.CurrentCultureIgnoreCase);
    }

    private bool Contains(string text)
    {
        return text.IndexOf(comparand, StringComparison.CurrentCultureIgnoreCase) >= 0;
    }

    private bool NotContains(string text)
    {
        return text.IndexOf(comparand, StringComparison.CurrentCultureIgnoreCase) < 0;
    }

    private bool Matches(string text)
    {
        return regex!.IsMatch(text);
    }

    private bool NotMatches(string text)
    {
        return !regex!.IsMatch(text);
    }

    private bool EndsWith(string text)
    {
        return text.EndsWith(comparand, StringComparison.CurrentCultureIgnoreCase);
    }

    private bool NotEndsWith(string text)
    {
        return !text.EndsWith(comparand, StringComparison.CurrentCultureIgnoreCase);
    }
}
