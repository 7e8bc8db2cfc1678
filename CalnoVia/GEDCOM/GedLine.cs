/*
 * Parses one GEDCOM line of the form level, optional @xref@, tag and value into fields that are
 * reused, and writes the line back with ToString. One instance is reset and refilled for each
 * line, while LineNumber and LineLengthErrors keep counting across calls. Tag names come from a
 * string pool owned by the instance, so repeated tags share one string. A malformed line raises
 * GedLineParseException inside Parse, which logs the message and returns false so the caller skips
 * the line.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
	/*
	 * https://en.wikipedia.org/wiki/GEDCOM
	 */

	/*
	 * GedLine
	 */

	[System.Diagnostics.DebuggerDisplay("{DebugDisplay()}")]
	public sealed class GedLine : IAncestorPathNode
	{
		/// <summary>
		/// Lines longer than this are counted in LineLengthErrors but are still parsed in full.
		/// </summary>
		public const int kMaxGedcomLineLength = 254;

		private const string kInvalidLevel = "Line {0}: Invalid level '{1}'";
		private const string kEmptyLineMessage = "Line {0}: Line is empty";
		private const string kInvalidNameValue = "Line {0}: Missing or invalid element name '{1}'";

		private const int kStringPoolSize = 256;

		private static readonly ILogger log = LogManager.GetLogger("GEDCOM.File");

		/// <summary>
		/// GedFile sets this for ANSEL input, and only the CharLineParser overload of Parse applies
		/// it.
		/// </summary>
		private readonly bool _normalize;
		private readonly CommunityToolkit.HighPerformance.Buffers.StringPool _stringPool;

		private int lineNumber;

		private sbyte level;
		private string xref;
		private string name;
		private string val;

		private IAncestorPathNode parent;
		private int _lineLengthErrors;

		public GedLine() : this(false) {}

		public GedLine(bool normalize)
		{
			_normalize = normalize;
			_stringPool = new CommunityToolkit.HighPerformance.Buffers.StringPool(kStringPoolSize);
			Reset();
		}

		/// <summary>
		/// Copies the parsed fields and the normalize flag; the copy gets its own string pool, a
		/// LineLengthErrors of zero and no ParentNode.
		/// </summary>
		public GedLine(GedLine source)
		{
			_normalize = source._normalize;
			_stringPool = new CommunityToolkit.HighPerformance.Buffers.StringPool(kStringPoolSize);
			level = source.level;
			xref = source.xref;
			name = source.name;
			val = source.val;
			lineNumber = source.lineNumber;
			_normalize = source._normalize;
		}

		public int LineNumber
		{
			[DebuggerStepThrough]
			get => lineNumber;
			set => lineNumber = value;
		}

		public sbyte Level
		{
			[DebuggerStepThrough]
			get => level;
			set => level = value;
		}

		public string XRef
		{
			[DebuggerStepThrough]
			get => xref;
			set => xref = value;
		}

		public string Name
		{
			[DebuggerStepThrough]
			get => name;
			set => name = value;
		}

		public string Value
		{
			[DebuggerStepThrough]
			get => val;
			set => val = value;
		}

		public int LineLengthErrors
		{
			[DebuggerStepThrough]
			get => _lineLengthErrors;
			private set => _lineLengthErrors = value;
		}

		[MemberNotNull("name", "val", "xref")]
		public void Reset()
		{
			// A level of -1 marks a line on which nothing has been parsed yet.
			level = -1;
			name = string.Empty;
			val = string.Empty;
			xref = string.Empty;
		}

		/// <summary>
		/// Copies only the parsed fields and the line number; the pool, the counters, the normalize
		/// flag and ParentNode stay as they are.
		/// </summary>
		public void Copy(GedLine source)
		{
			level = source.level;
			xref = source.xref;
			name = source.name;
			val = source.val;
			lineNumber = source.lineNumber;
		}

		// LEVEL[space](@XREF@[space])Tag LineValue
		public bool Parse(CharLineParser clp)
		{
			// The line is counted before any check, so skipped lines still advance the number.
			lineNumber++;

			if (clp.Length > kMaxGedcomLineLength)
			{
				LineLengthErrors++;
			}

			try
			{
				Reset();

				if (clp.Length == 0)
				{
					throw new GedLineParseException(string.Format (kEmptyLineMessage, lineNumber.ToString ("N0")));
				}

				level = ParseLevel(clp);

				ReadOnlySpan<char> token = clp.GetTokenOfSpan();
				// A token such as @I1@ becomes the XRef I1, and the tag is the next token. A bare
				// @@ is too short to be an XRef and then fails the tag check.
				if (token.Length > 2 && token.IsQuoted('@'))
				{
					xref = token [1..^1].ToString();
					token = clp.GetTokenOfSpan();
				}

				if (!(token.Length > 0 && (char.IsLetter(token [0]) || token [0] == '_')))
				{
					throw new GedLineParseException(string.Format(kInvalidNameValue, lineNumber.ToString("N0"), token.ToString()));
				}

				name = _stringPool.GetOrAdd(token);

				// there is always at least one character before the end of the line - the one that stopped the search for an ASCII space

				if (clp.Remaining > 0)
				{
					val = clp.Substring(clp.Position + 1);

					// A value of only whitespace becomes empty, and the escape @@ collapses to one
					// @, so a@@b is stored as a@b.
					if (string.IsNullOrWhiteSpace(val))
					{
						val = string.Empty;
					}

					if (val.IndexOf("@@", StringComparison.Ordinal) != -1)
					{
						val = val.Replace("@@", "@");
					}

					// string.Normalize with no argument uses form C.
					if (_normalize && !val.IsNormalized())
					{
						val = val.Normalize();
					}
				}
			}
			catch (GedLineParseException ex)
			{
				log.Error(ex.Message + " (skipped)");
				return false;
			}

			return true;
		}

		private sbyte ParseLevel(CharLineParser clp)
		{
			try
			{
				int localLevel = clp.GetTokenOfInteger();
				// Levels outside 0 to 99 are rejected. A token that is not a number surfaces as a
				// FormatException and is rewrapped with the same message form.
				if (localLevel < 0 || localLevel > 99)
				{
					throw new GedLineParseException(string.Format (kInvalidLevel, lineNumber.ToString ("N0"), localLevel.ToString ()));
				}
				return (sbyte) localLevel;
			}
			catch (FormatException fe)
			{
				throw new GedLineParseException(string.Format(kInvalidLevel, lineNumber.ToString("N0"), fe.Message), fe);
			}
		}

		public bool Parse(string text)
		{
			TextParser tp = new TextParser(text);

			lineNumber++;

			if (text.Length > kMaxGedcomLineLength)
			{
				LineLengthErrors++;
			}

			try
			{
				Reset();

				if (text.Length == 0)
				{
					throw new GedLineParseException(string.Format (kEmptyLineMessage, lineNumber.ToString ("N0")));
				}

				// This overload takes the level from the first character only, so it yields 0
				// through 9, and it does not normalize values.
				level = (sbyte) ("0123456789").IndexOf(text[0]);
				if (level == -1)
				{
					throw new GedLineParseException(string.Format(kInvalidLevel, lineNumber.ToString ("N0"), text[0].ToString ()));
				}

				tp.MoveTo(' ');
				tp.MovePastWhitespace();

				name = tp.GetToken(' ');
				if (name.Length > 2 && name.IsQuoted('@'))
				{
					xref = name.Substring(1, name.Length - 2);
					tp.MovePastWhitespace();
					name = tp.GetToken(' ');
				}

				if (name.Length <= 0 || (!char.IsLetter(name [0]) && name [0] != '_'))
				{
					throw new GedLineParseException(string.Format(kInvalidNameValue, lineNumber.ToString("N0"), name));
				}

				name = _stringPool.GetOrAdd(name);

				// Steps over the space after the tag; anything left is the value.
				tp.MoveAhead();
				if (tp.EndOfText == false)
				{
					val = tp.Substring(tp.Position);

					if (string.IsNullOrWhiteSpace(val))
					{
						val = string.Empty;
					}

					if (val.IndexOf("@@", StringComparison.Ordinal) != -1)
					{
						val = val.Replace("@@", "@");
					}
				}
			}
			catch (GedLineParseException ex)
			{
				log.Error(ex.Message + " (skipped)");
				return false;
			}

			return true;
		}

		public override string ToString()
		{
			string s = val;
			// ToString doubles each @ again unless the whole value is a pointer, e.g. @N1@ stays
			// as it is while a@b becomes a@@b.
			if (s.IndexOf ('@') != -1)
			{
				if (s [0] != '@' || s [^1] != '@')
				{
					s = s.Replace("@", "@@");
				}
			}

			return $"{level}{StringExtensions.Wrap(xref, " @", "@")} {name}{StringExtensions.Prefix (s, " ")}";
		}

		public string DebugDisplay()
		{
			return $"[{LineNumber:N0}] {ToString()}";
		}

		// IAncestorPathNode

		public IAncestorPathNode ParentNode
		{
			[DebuggerStepThrough]
			get => parent;
			set => parent = value;
		}

		public string NodeName
		{
			[DebuggerStepThrough]
			get => Name;
		}
	}
}
