/*
 * Turns a date format pattern into an ordered list of handlers and then writes a date and its
 * range modifier to a StringBuilder by running each handler in turn. The constructor must parse
 * first, then fold bracketed prefix and brace suffix text into the value handlers beside them, and
 * only then look at which date parts remain. Format walks the finished list and drops separators
 * that would follow nothing or another separator. ToYearOnly builds a copy that keeps only the
 * modifier, year and first separator handlers. Unknown letter runs raise a GenFormatException at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

using CalnoVia.Text;

namespace CalnoVia.Genealogy
{
	#region Body

	[DebuggerDisplay("GenDateFormat {_format}")]
	public sealed class GenDateFormat
	{
		/// <summary>
		/// Ordered handlers. After the constructor this holds only value and separator handlers,
		/// because AdjustHandlers removes every Prefix and Suffix.
		/// </summary>
		List<CodeHandler> _handlers;
		/// <summary>
		/// Pooled buffer for literal text that has not yet become a Separator. It is only non-null
		/// while ParseFormat runs.
		/// </summary>
		StringBuilder _currentTextToken;
		/// <summary>
		/// Start of the token being parsed. AddValueHandler adds one to it to give a 1-based
		/// character position in its error message.
		/// </summary>
		int _parsePosition;

		/// <summary>
		/// The order matters: AdjustHandlers expects the raw parsed list, and
		/// DetectPartialDateFormats expects the adjusted one.
		/// </summary>
		public GenDateFormat(string format)
		{
			this._handlers = new List<CodeHandler>(8);
			this.ParseFormat(format);
			this.AdjustHandlers();
			this.DetectPartialDateFormats();
		}

		public bool IsYearOnly { get; private set; } = false;

		public bool IsYearMonthOnly { get; private set; } = false;

		/// <summary>
		/// The flags change only when a year handler is present and no day handler is. A month
		/// handler then selects IsYearMonthOnly instead of IsYearOnly. With no year handler both
		/// flags keep their current values.
		/// </summary>
		void DetectPartialDateFormats()
		{
			var foundDay = false;
			var foundMonth = false;
			var foundYear = false;

			foreach (var handler in this._handlers)
			{
				foundDay |= handler.IsDay;
				foundMonth |= handler.IsMonth;
				foundYear |= handler.IsYear;
			}

			if (foundYear && !foundDay)
			{
				this.IsYearOnly = !foundMonth;
				this.IsYearMonthOnly = foundMonth;
			}
		}

		/// <summary>
		/// The starting state of Separator means leading separators are skipped. A value handler
		/// that writes nothing leaves the state unchanged, so the separators on both sides of it
		/// collapse into one. Example with "d Mmmm yyyy" and day 0: the day writes nothing, the
		/// first space is skipped, and the output is "March 1850".
		/// </summary>
		public void Format(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
		{
			var lastOutputType = CodeHandler.CodeHandlerOutputType.Separator;

			foreach (CodeHandler handler in this._handlers)
			{
				// A separator runs only after a value has written text. This means sb is non-empty
				// whenever Separator.EmitValue reads its last character.
				if (handler.OutputType != CodeHandler.CodeHandlerOutputType.Separator || lastOutputType != CodeHandler.CodeHandlerOutputType.Separator)
				{
					var originalLength = sb.Length;
					handler.EmitValue(sb, dateRange, date, dfi);
					// A separator that ran counts as output even when it appended nothing because
					// of the double-space rule. This stops the next separator from running.
					if (sb.Length != originalLength || handler.OutputType == CodeHandler.CodeHandlerOutputType.Separator)
					{
						lastOutputType = handler.OutputType;
					}
				}
			}
		}

		/// <summary>
		/// Moves Prefix and Suffix text onto value handlers and leaves them out of the new list. A
		/// prefix skips over separators and attaches to the next value. A suffix attaches only when
		/// it comes straight after a value. A prefix or suffix with no matching value is dropped.
		/// Example: "[c. ]yyyy{?}" leaves one Year handler with Prefix "c. " and Suffix "?".
		/// </summary>
		void AdjustHandlers()
		{
			var newHandlers = new List<CodeHandler>(this._handlers.Count);

			Prefix lastPrefix = null;
			CodeHandler lastValueHandler = null;

			foreach (var handler in this._handlers)
			{
				switch (handler.OutputType)
				{
					case CodeHandler.CodeHandlerOutputType.Value:
						newHandlers.Add(handler);

						if (lastPrefix != null)
						{
							handler.Prefix = lastPrefix.Text;
							lastPrefix = null;
						}

						lastValueHandler = handler;
						break;

					case CodeHandler.CodeHandlerOutputType.Prefix:
						lastPrefix = handler as Prefix;
						// A prefix sits between the earlier value and anything that follows, so a
						// suffix after it cannot reach back to that value.
						lastValueHandler = null;
						break;

					case CodeHandler.CodeHandlerOutputType.Suffix:
						if (lastValueHandler != null)
						{
							lastValueHandler.Suffix = ((Suffix)handler).Text;
							lastValueHandler = null;
						}
						break;

					default:
						newHandlers.Add(handler);
						// Separators end a value's claim on a later suffix. They do not clear a
						// pending prefix.
						lastValueHandler = null;
						break;
				}
			}

			this._handlers = newHandlers;
		}

		/// <summary>
		/// Day and month handlers are dropped, and only the first separator is kept. Example: "Aaaa
		/// d Mmmm yyyy" has modifier, space, day, space, month, space, year, and becomes modifier,
		/// space, year. The copy gets its own list but uses the same handler objects, along with
		/// their prefix and suffix text.
		/// </summary>
		public GenDateFormat ToYearOnly()
		{
			var newHandlers = new List<CodeHandler>(this._handlers.Count);
			var separatorCount = 0;

			foreach (var handler in this._handlers)
			{
				switch (handler.ComponentType)
				{
					case CodeHandler.CodeHandlerComponentType.Modifier:
						newHandlers.Add(handler);
						break;

					case CodeHandler.CodeHandlerComponentType.Separator:
						if (separatorCount++ == 0)
						{
							newHandlers.Add(handler);
						}
						break;

					case CodeHandler.CodeHandlerComponentType.Year:
						newHandlers.Add(handler);
						break;
				}
			}

			var result = (GenDateFormat)this.MemberwiseClone();
			result._handlers = newHandlers;
			// Flags are copied by MemberwiseClone, so they are recomputed here for the reduced
			// list.
			result.DetectPartialDateFormats();
			return result;
		}

		/// <summary>
		/// Scans the pattern one character at a time. A run of a, d, m or y letters in either case
		/// is a value code. Brackets and braces enclose prefix and suffix text. Anything else
		/// builds up as literal text. Those letters need a backslash to appear as literal text.
		/// </summary>
		void ParseFormat(string format)
		{
			this._currentTextToken = StringBuilderPool.Get();
			try
			{
				var tp = new TextParser(format);
				while (!tp.EndOfText)
				{
					// Recorded before each token so that an error in AddValueHandler points at the
					// start of the run.
					this._parsePosition = tp.Position;

					switch (tp.Peek())
					{
						// escaped char
						case '\\':
							// Skips the backslash and keeps the next character as literal text.
							// When Peek returns '\0' nothing is appended.
							tp.MoveAhead();
							char c = tp.Peek();
							if (c != '\0')
							{
								this._currentTextToken.Append(c);
							}
							tp.MoveAhead();
							break;

						// modifier
						case 'a':
						case 'A':
							ParseValueHandler(tp, "aA");
							break;

						// day
						case 'd':
						case 'D':
							ParseValueHandler(tp, "dD");
							break;

						// month
						case 'm':
						case 'M':
							ParseValueHandler(tp, "mM");
							break;

						// year
						case 'y':
						case 'Y':
							ParseValueHandler(tp, "yY");
							break;

						// prefix
						case '[':
							ParsePrefixOrSuffixHandler(tp, ']', CodeHandler.CodeHandlerOutputType.Prefix);
							break;

						// suffix
						case '{':
							ParsePrefixOrSuffixHandler(tp, '}', CodeHandler.CodeHandlerOutputType.Suffix);
							break;

						default:
							// Literal text is turned into a Separator only when the next code or
							// fence begins. Text still held here when the loop ends does not
							// become a handler.
							this._currentTextToken.Append(tp.Peek());
							tp.MoveAhead();
							break;
					}
				}
			}
			finally
			{
				StringBuilderPool.Return(this._currentTextToken);
				this._currentTextToken = null;
			}
		}

		/// <summary>
		/// Literal text gathered before the fence is flushed first, so the order of separators
		/// stays the same. An unterminated fence takes the rest of the pattern. Backslashes are
		/// removed only after the text is captured, so they cannot escape the closing fence.
		/// </summary>
		void ParsePrefixOrSuffixHandler(TextParser tp, char fence, CodeHandler.CodeHandlerOutputType outputType)
		{
			if (this._currentTextToken.Length > 0)
			{
				this.AddSeparatorHandler(this._currentTextToken.ToString());
				this._currentTextToken.Length = 0;
			}

			tp.MoveAhead();
			var start = tp.Position;

			while (!tp.EndOfText && tp.Peek() != fence)
				tp.MoveAhead();

			string token;

			if (tp.EndOfText)
			{
				token = tp.Substring(start);
			}
			else
			{
				token = tp.Substring(start, tp.Position - start);
				// Steps past the closing fence so it is not read again as literal text.
				tp.MoveAhead();
			}

			var code = token.Replace("\\", string.Empty);
			this._handlers.Add(outputType == CodeHandler.CodeHandlerOutputType.Prefix ? new Prefix(code) : new Suffix(code));
		}

		void AddSeparatorHandler(string text)
		{
			this._handlers.Add(new Separator(text));
		}

		/// <summary>
		/// Reads the longest run of characters from one case pair. For example, "Mmmm" is one
		/// token, while "dmy" gives three tokens because the run stops when the letter changes.
		/// </summary>
		void ParseValueHandler(TextParser tp, string chars)
		{
			if (this._currentTextToken.Length > 0)
			{
				this.AddSeparatorHandler(this._currentTextToken.ToString());
				this._currentTextToken.Length = 0;
			}

			var start = tp.Position;

			while (!tp.EndOfText && chars.IndexOf(tp.Peek()) != -1)
			{
				tp.MoveAhead();
			}

			string token;

			if (tp.EndOfText)
			{
				token = tp.Substring(start);
			}
			else
			{
				token = tp.Substring(start, tp.Position - start);
			}

			this.AddValueHandler(token);
		}

		/// <summary>
		/// Maps an exact code to a handler; anything else throws. Lowercase or uppercase for a
		/// whole word sets the case of the output, and a leading capital gives the form from the
		/// plain name list. For numbers, the uppercase codes D, M and Y print underscores when the
		/// part is missing. Example: "mmmmm" is not listed, so it throws with the position of its
		/// first letter.
		/// </summary>
		void AddValueHandler(string code)
		{
			CodeHandler handler;

			switch (code)
			{
				case "aaa":
					handler = new DateModifierAbbreviationLowercase();
					break;

				case "AAA":
					handler = new DateModifierAbbreviationUppercase();
					break;

				case "Aaa":
					handler = new DateModifierAbbreviation();
					break;

				case "aaaa":
					handler = new DateModifierLowercase();
					break;

				case "AAAA":
					handler = new DateModifierUppercase();
					break;

				case "Aaaa":
					handler = new DateModifier();
					break;

				case "dd":
				case "d":
					handler = new DayNumber(code, false);
					break;

				case "DD":
				case "D":
					handler = new DayNumber(code, true);
					break;

				case "mm":
				case "m":
					handler = new MonthNumber(code, false);
					break;

				case "MM":
				case "M":
					handler = new MonthNumber(code, true);
					break;

				case "mmm":
					handler = new MonthAbbreviationLowercase();
					break;

				case "MMM":
					handler = new MonthAbbreviationUppercase();
					break;

				case "Mmm":
					handler = new MonthAbbreviation();
					break;

				case "mmmm":
					handler = new MonthLowercase();
					break;

				case "MMMM":
					handler = new MonthUppercase();
					break;

				case "Mmmm":
					handler = new Month();
					break;

				case "yyy":
				case "yyyy":
				case "yy":
				case "y":
					handler = new Year(code, false);
					break;

				case "YYY":
				case "YYYY":
				case "YY":
				case "Y":
					handler = new Year(code, true);
					break;

				default:
					throw (new GenFormatException($"Unrecognized code \"{code}\" at character {this._parsePosition + 1}"));
			}
			this._handlers.Add(handler);
		}

		abstract class CodeHandler
		{
			/// <summary>
			/// Used by ToYearOnly and DetectPartialDateFormats to tell which date part a handler
			/// stands for.
			/// </summary>
			public enum CodeHandlerComponentType
			{
				Prefix,
				Modifier,
				Day,
				Month,
				Year,
				Suffix,
				Separator
			}

			/// <summary>
			/// Used by Format and AdjustHandlers to decide placement. It covers separator
			/// collapsing and which neighbour a prefix or suffix attaches to.
			/// </summary>
			public enum CodeHandlerOutputType
			{
				Separator,
				Value,
				Prefix,
				Suffix
			}

			public abstract void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi);

			public CodeHandler(CodeHandlerComponentType componentType) : this(componentType, CodeHandlerOutputType.Value)
			{ }

			/// <summary>
			/// Empty strings by default, so value handlers can append these without checking them.
			/// </summary>
			string _prefix = string.Empty;
			string _suffix = string.Empty;

			public CodeHandler(CodeHandlerComponentType componentType, CodeHandlerOutputType outputType)
			{
				this.ComponentType = componentType;
				this.OutputType = outputType;
			}

			public bool IsDay => this.ComponentType == CodeHandlerComponentType.Day;

			public bool IsMonth => this.ComponentType == CodeHandlerComponentType.Month;

			public bool IsYear => this.ComponentType == CodeHandlerComponentType.Year;

			public CodeHandlerOutputType OutputType { get; }

			public CodeHandlerComponentType ComponentType { get; }

			public string Prefix
			{
				[DebuggerStepThrough]
				get => this._prefix;

				set => this._prefix = value;
			}

			public string Suffix
			{
				[DebuggerStepThrough]
				get => this._suffix;

				set => this._suffix = value;
			}
		}

		class Prefix : CodeHandler
		{
			public Prefix(string code) : base(CodeHandlerComponentType.Prefix, CodeHandlerOutputType.Prefix)
			{
				this.Text = code;
			}

			public string Text { get; }

			/// <summary>
			/// AdjustHandlers removes every Prefix before Format runs, so reaching this line means
			/// the list was not adjusted.
			/// </summary>
			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi) => throw new GenFormatException("EmitValue should not be called for a Prefix handler");
		}

		class Suffix : CodeHandler
		{
			public Suffix(string code) : base(CodeHandlerComponentType.Suffix, CodeHandlerOutputType.Suffix)
			{
				this.Text = code;
			}

			public string Text { get; }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi) => throw new GenFormatException("EmitValue should not be called for a Suffix handler");
		}

		class Separator : CodeHandler
		{
			readonly string _text;

			public Separator(string code) : base(CodeHandlerComponentType.Separator, CodeHandlerOutputType.Separator)
			{
				this._text = code;
			}

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				// A single-space separator is skipped when the output already ends in a space, for
				// example after a Year suffix that ends in a space. sb cannot be empty here when
				// called from Format.
				if (this._text == " " && sb[sb.Length - 1] == ' ')
				{
					return;
				}

				sb.Append(this._text);
			}
		}

		class DateModifierAbbreviationLowercase : CodeHandler
		{
			public DateModifierAbbreviationLowercase() : base(CodeHandlerComponentType.Modifier)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				sb.Append(this.Prefix);
				// The range type is cast to int and used to index the modifier array. The arrays
				// in dfi need one entry for each range type value.
				sb.Append(dfi.ModifierAbbreviationsLowercase[(int)dateRange.RangeType]);
				sb.Append(this.Suffix);
			}
		}

		class DateModifierAbbreviationUppercase : CodeHandler
		{
			public DateModifierAbbreviationUppercase() : base(CodeHandlerComponentType.Modifier)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				sb.Append(this.Prefix);
				sb.Append(dfi.ModifierAbbreviationsUppercase[(int)dateRange.RangeType]);
				sb.Append(this.Suffix);
			}
		}

		class DateModifierAbbreviation : CodeHandler
		{
			public DateModifierAbbreviation() : base(CodeHandlerComponentType.Modifier)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				sb.Append(this.Prefix);
				sb.Append(dfi.ModifierAbbreviations[(int)dateRange.RangeType]);
				sb.Append(this.Suffix);
			}
		}

		class DateModifierLowercase : CodeHandler
		{
			public DateModifierLowercase() : base(CodeHandlerComponentType.Modifier)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				sb.Append(this.Prefix);
				sb.Append(dfi.ModifiersLowercase[(int)dateRange.RangeType]);
				sb.Append(this.Suffix);
			}
		}

		class DateModifierUppercase : CodeHandler
		{
			public DateModifierUppercase() : base(CodeHandlerComponentType.Modifier)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				sb.Append(this.Prefix);
				sb.Append(dfi.ModifiersUppercase[(int)dateRange.RangeType]);
				sb.Append(this.Suffix);
			}
		}

		class DateModifier : CodeHandler
		{
			public DateModifier() : base(CodeHandlerComponentType.Modifier)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				sb.Append(this.Prefix);
				sb.Append(dfi.Modifiers[(int)dateRange.RangeType]);
				sb.Append(this.Suffix);
			}
		}

		/// <summary>
		/// Writes the day as digits. A day of 0 is treated as missing.
		/// </summary>
		class DayNumber : CodeHandler
		{
			readonly string _numberFormat;
			readonly bool _showUnderscores;
			readonly string _underscores;

			public DayNumber(string code, bool showUnderscores) : base(CodeHandlerComponentType.Day)
			{
				if (code.Length > 2) throw new GenFormatException(code + " is invalid; day number code in date format must be 1 or 2 characters");

				// "d" uses format "0" and "dd" uses "00". Day 5 gives "5" or "05", and day 12
				// gives "12" either way.
				this._numberFormat = ("00".Substring(0, code.Length));
				this._underscores = "__".Substring(0, code.Length);
				this._showUnderscores = showUnderscores;
			}

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				if (date.Day != 0)
				{
					// Two characters hold the output. A value with more digits makes TryFormat
					// fail, and nothing is written.
					Span<char> dayNumber = stackalloc char[2];
					if (date.Day.TryFormat(dayNumber, out var written, this._numberFormat.AsSpan()))
					{
						sb.Append(this.Prefix).Append(dayNumber.Slice(0, written));
						sb.Append(this.Suffix);
					}
				}
				else
				if (this._showUnderscores)
				{
					sb.Append(this.Prefix).Append(this._underscores);
					sb.Append(this.Suffix);
				}
			}
		}

		class MonthNumber : CodeHandler
		{
			readonly string _numberFormat;
			readonly bool _showUnderscores;
			readonly string _underscores;

			public MonthNumber(string code, bool showUnderscores) : base(CodeHandlerComponentType.Month)
			{
				if (code.Length > 2) throw new GenFormatException(code + " is invalid; month number code in date format must be 1 or 2 characters");

				this._numberFormat = ("00".Substring(0, code.Length));
				this._underscores = "__".Substring(0, code.Length);
				this._showUnderscores = showUnderscores;
			}

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				if (date.Month != 0)
				{
					sb.Append(this.Prefix);
					// Example: month 3 with "mm" gives "03", and with "m" gives "3".
					sb.Append(date.Month.ToString(this._numberFormat));
					sb.Append(this.Suffix);
				}
				else
				if (this._showUnderscores)
				{
					sb.Append(this.Prefix);
					sb.Append(this._underscores);
					sb.Append(this.Suffix);
				}
			}
		}

		class MonthAbbreviationLowercase : CodeHandler
		{
			public MonthAbbreviationLowercase() : base(CodeHandlerComponentType.Month)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				if (date.Month != 0)
				{
					sb.Append(this.Prefix);
					// Every month name table is indexed by the month number itself, with no one
					// subtracted.
					sb.Append(dfi.MonthAbbreviationsLowercase[date.Month]);
					sb.Append(this.Suffix);
				}
			}
		}

		class MonthAbbreviationUppercase : CodeHandler
		{
			public MonthAbbreviationUppercase() : base(CodeHandlerComponentType.Month)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				if (date.Month != 0)
				{
					sb.Append(this.Prefix);
					sb.Append(dfi.MonthAbbreviationsUppercase[date.Month]);
					sb.Append(this.Suffix);
				}
			}
		}

		class MonthAbbreviation : CodeHandler
		{
			public MonthAbbreviation() : base(CodeHandlerComponentType.Month)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				if (date.Month != 0)
				{
					sb.Append(this.Prefix);
					sb.Append(dfi.MonthAbbreviations[date.Month]);
					sb.Append(this.Suffix);
				}
			}
		}

		class MonthLowercase : CodeHandler
		{
			public MonthLowercase() : base(CodeHandlerComponentType.Month)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				if (date.Month != 0)
				{
					sb.Append(this.Prefix);
					sb.Append(dfi.MonthsLowercase[date.Month]);
					sb.Append(this.Suffix);
				}
			}
		}

		class MonthUppercase : CodeHandler
		{
			public MonthUppercase() : base(CodeHandlerComponentType.Month)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				if (date.Month != 0)
				{
					sb.Append(this.Prefix);
					sb.Append(dfi.MonthsUppercase[date.Month]);
					sb.Append(this.Suffix);
				}
			}
		}

		class Month : CodeHandler
		{
			public Month() : base(CodeHandlerComponentType.Month)
			{ }

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				if (date.Month != 0)
				{
					sb.Append(this.Prefix);
					sb.Append(dfi.Months[date.Month]);
					sb.Append(this.Suffix);
				}
			}
		}

		class Year : CodeHandler
		{
			readonly string _numberFormat;
			readonly bool _showUnderscores;
			readonly string _underscores;

			public Year(string code, bool showUnderscores) : base(CodeHandlerComponentType.Year)
			{
				if (code.Length > 4) throw new GenFormatException(code + " is invalid; year code in date format must be 1 to 4 characters");

				// The zero format sets a minimum width and does not cut digits off. Year 850 with
				// "yyyy" gives "0850". Year 1850 with "yy" still gives "1850".
				this._numberFormat = "0000".Substring(0, code.Length);
				this._underscores = "____".Substring(0, code.Length);
				this._showUnderscores = showUnderscores;
			}

			public override void EmitValue(StringBuilder sb, GenDateRange dateRange, GenDate date, IGenDateFormatInformation dfi)
			{
				var year = date.Year;

				// Years of zero or less are treated as missing. BCE is shown through IsBCE, not
				// through the sign of the value.
				if (year > 0)
				{
					if (!string.IsNullOrEmpty(this.Prefix))
					{
						sb.Append(this.Prefix);
					}
					sb.Append(year.ToString(this._numberFormat));
					if (date.IsOldStyle)
					{
						// Adds the last two digits of the next year. Example: 1750 gives (1751 %
						// 100) = 51, so the output is "1750/51". For 1799 it gives "/00".
						sb.Append(((year + 1) % 100).ToString("/00"));
					}
					if (date.IsBCE)
					{
						// The BCE marker goes before the suffix, so suffix text follows it.
						sb.Append(' ').Append(dfi.BCE);
					}
					if (!string.IsNullOrEmpty(this.Suffix))
					{
						sb.Append(this.Suffix);
					}
				}
				else
				if (this._showUnderscores)
				{
					if (!string.IsNullOrEmpty(this.Prefix))
					{
						sb.Append(this.Prefix);
					}
					sb.Append(this._underscores);
					if (!string.IsNullOrEmpty(this.Suffix))
					{
						sb.Append(this.Suffix);
					}
				}
			}
		}
	}

	#endregion
}
