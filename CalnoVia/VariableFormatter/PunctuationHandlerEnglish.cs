/*
 * Decides which character to keep where text ending in left meets text starting with right, using
 * English punctuation rules.
 */
namespace CalnoVia.VariableFormatter;

public class PunctuationHandlerEnglish : IPunctuationHandler
{
	/// <summary>
	/// IsPunctuation also counts a space, though GetAction keeps both sides for it.
	/// </summary>
	readonly string _punctuation = ",.:;!?) ";

	public bool IsPunctuation(char right)
	{
		return _punctuation.Contains(right);
	}

	public SeamAction GetAction(char left, char right)
	{
		return right switch
		{
			'.' => AppendingPeriodAfter(left),
			'!' or '?' => AppendingSentencePunctuationAfter(left),
			',' or ':' or ';' => AppendingClausePunctuationAfter(left),
			')' => AppendingEndParenAfter(left),
			_ => SeamAction.KeepBoth,
		};
	}

	/// <summary>
	/// A comma before a period keeps only the period, and a question mark before a period keeps
	/// only the question mark. A period before ! gives KeepBoth, since the sentence table does not
	/// list it.
	/// </summary>
	static SeamAction AppendingPeriodAfter(char left)
	{
		return left switch
		{
			',' or ':' or ';' => SeamAction.KeepRight,
			'!' or '.' or '?' => SeamAction.KeepLeft,
			_ => SeamAction.KeepBoth,
		};
	}

	static SeamAction AppendingSentencePunctuationAfter(char left)
	{
		return left switch
		{
			',' => SeamAction.KeepRight,
			':' or ';' => SeamAction.KeepRight,
			'!' or '?' => SeamAction.KeepLeft,
			_ => SeamAction.KeepBoth,
		};
	}

	static SeamAction AppendingClausePunctuationAfter(char left)
	{
		return left switch
		{
			',' => SeamAction.KeepRight,
			':' or ';' => SeamAction.KeepRight,
			'!' or '?' => SeamAction.KeepLeft,
			_ => SeamAction.KeepBoth,
		};
	}

	static SeamAction AppendingEndParenAfter(char left)
	{
		return left switch
		{
			',' or ':' or ';' => SeamAction.KeepRight,
			_ => SeamAction.KeepBoth,
		};
	}
}
