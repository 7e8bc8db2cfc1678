/*
 * Signals a malformed GEDCOM line; GedLine.Parse catches it, logs the message and skips the line.
 */
using System;

namespace CalnoVia.GEDCOM
{
	public class GedLineParseException : Exception
	{
		public GedLineParseException() {}

		public GedLineParseException(string message) : base(message) {}

		public GedLineParseException(string message, Exception inner) : base(message, inner) {}
	}
}
