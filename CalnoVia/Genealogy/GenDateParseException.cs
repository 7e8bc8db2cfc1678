/*
 * Defines the exceptions for date parsing. GenDateParseException is the base type, so a single
 * catch clause also handles the irregular-text and calendar exceptions derived from it. Each type
 * offers the three usual Exception constructors and forwards the message and the inner exception
 * to the base.
 */
using System;

namespace CalnoVia.Genealogy;

public class GenDateParseException : Exception
  {
  public GenDateParseException() { }
  public GenDateParseException(string message) : base(message) { }
  public GenDateParseException(string message, Exception inner) : base(message, inner) { }
  }

  public class GenDateParseIrregularException : GenDateParseException
  {
  public GenDateParseIrregularException() { }
  public GenDateParseIrregularException(string message) : base(message) { }
  public GenDateParseIrregularException(string message, Exception inner) : base(message, inner) { }
  }

  public class GenDateCalendarException : GenDateParseException
  {
  public GenDateCalendarException() { }
  public GenDateCalendarException(string message) : base(message) { }
  public GenDateCalendarException(string message, Exception inner) : base(message, inner) { }
  }
