/*
 * Splits a GEDCOM name value of the form given /surname/ suffix into the Given, Surname and Suffix
 * parts. It fills only parts that are still empty, so a part already set is never overwritten.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
	/*
	 * Names as they appear in GEDCOM records are in this general format:
	 *
	 * [given] /[surname]/ [suffix]
	 *
	 * Surnames are offset by forward slash characters ( / ).
	 */

	public class NameParser
	{
		public const char kSurnameDelimeter = '/';

		public void Parse(INamedParts nameParts, string value)
		{
			TextParser tp = new TextParser(value);
			int p, start, final;

			tp.MovePastWhitespace();
			if (tp.EndOfText)
			{
				return;
			}

			start = tp.Position;
			tp.MoveTo(kSurnameDelimeter);
			// Without a slash, the rest of the value becomes Given, trailing spaces included.
			if (tp.EndOfText)
			{
				if (nameParts["Given"].Length == 0)
				{
					nameParts["Given"] = tp.Substring(start, tp.Length - start).GetInternedOrAdd();
				}
				return;
			}

			final = tp.Position;

			if (final > start && nameParts["Given"].Length == 0)
			{
				p = final;
				// Walks back over the spaces before the slash; because the value starts at a
				// character that is not a space, the walk stops at or after start.
				while (tp.CharAt (--p) == ' ')
				{}

				nameParts["Given"] = tp.Substring(start, p + 1 - start).GetInternedOrAdd();
			}

			if (tp.Peek() == kSurnameDelimeter)
			{
				tp.MoveAhead();
				start = tp.Position;
				tp.MoveTo(kSurnameDelimeter);
				if (nameParts["Surname"].Length == 0 && start < tp.Position)
				{
					nameParts["Surname"] = tp.Substring(start, tp.Position - start).GetInternedOrAdd();
				}
				tp.MoveAhead();
			}

			if (tp.EndOfText == false && nameParts["Suffix"].Length == 0)
			{
				// Leading whitespace and commas are skipped, so John /Smith/, Jr. yields the
				// Suffix Jr.
				while (char.IsWhiteSpace(tp.Peek()) || tp.Peek() == ',')
				{
					tp.MoveAhead();
				}

				if (tp.EndOfText)
				{
					return;
				}

				nameParts["Suffix"] = tp.Substring(tp.Position).GetInternedOrAdd();
			}
		}
	}
}
