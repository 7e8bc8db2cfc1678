/*
 * Exception types for template parsing and formatting, all derived from ParserException so that
 * one catch handles every kind; each offers the three usual constructors.
 */
using System;

namespace CalnoVia.VariableFormatter
{
    public class ParserException : Exception
    {
        public ParserException() { }
        public ParserException(string message) : base(message) { }
        public ParserException(string message, Exception inner) : base(message, inner) { }
    }

    public class UnbalancedException : ParserException
    {
        public UnbalancedException() { }
        /// <summary>
        /// The characters argument becomes the exception message.
        /// </summary>
        public UnbalancedException(string characters) : base(characters) { }
        public UnbalancedException(string characters, Exception inner) : base(characters, inner) { }
    }

    public class UnsupportedException : ParserException
    {
        public UnsupportedException() { }
        public UnsupportedException(string characters) : base(characters) { }
        public UnsupportedException(string characters, Exception inner) : base(characters, inner) { }
    }

    /// <summary>
    /// Thrown while formatting, as in FormatterContext when depth reaches 16 and in
    /// HiddenTextEndHandler on unbalanced hidden text codes.
    /// </summary>
    public class FormatterException : ParserException
    {
        public FormatterException() { }
        public FormatterException(string message) : base(message) { }
        public FormatterException(string message, Exception inner) : base(message, inner) { }
    }
}
