using System;

namespace CalnoVia.Genealogy.Criteria;



/// <summary>
/// Indicates the depth to which a date is filled.  More than one value is permitted.
/// </summary>
[Flags]
public enum DateDepthFlags
{
	/// <summary>
	/// Unset (zero) means no depth was chosen. It differs from None, which asks for dates with no
	/// content.
	/// </summary>
	Unset = 0,

	/// <summary>
	/// No date is specified in the date text.
	/// </summary>
	None = 0x1,

	/// <summary>
	/// A year is specified in the date text.
	/// </summary>
	Year = 0x2,

	/// <summary>
	/// A year and month is specified in the date text.
	/// </summary>
	YearMonth = 0x4,

	/// <summary>
	/// A year, month and day is specified in the date text.
	/// </summary>
	YearMonthDay = 0x8,

	/// <summary>
	/// All values.
	/// </summary>
	All = None | Year | YearMonth | YearMonthDay
}
/// <summary>
/// A flag type used to evaluate the state of a date value's presence.
/// </summary>
[Flags]
public enum DatePresence
{
	/// <summary>
	/// Unset (zero) means no presence state was chosen. It differs from Empty, which asks for
	/// missing dates.
	/// </summary>
	Unset = 0,

	/// <summary>
	/// The date is empty, i.e. not present.
	/// </summary>
	Empty = 0x1,

	/// <summary>
	/// The date has literal text preset and un-analyzed for logical interpretation.
	/// </summary>
	Text = 0x2,

	/// <summary>
	/// The date has text which has been assigned a regular interpretation and calculated.
	/// </summary>
	Regular = 0x4,
}
/// <summary>
/// A user interface flag type that indicates how the date range
/// value is evaluated. Used to filter date marker types.
/// </summary>
[Flags]
public enum DateRangeTypeFlags
{
	/// <summary>
	/// Every other member takes its own bit, so several range types can be chosen together.
	/// </summary>
	Unset = 0,
	Unassigned = 0x0001,
	Irregular = 0x0002,
	Before = 0x0004,
	To = 0x0008,
	Estimated = 0x0010,
	About = 0x0020,
	Circa = 0x0040,
	Say = 0x0080,
	Calculated = 0x0100,
	Interpreted = 0x0200,
	After = 0x0400,
	Exact = 0x0800,
	TwoDateType = 0x1000,
	BetweenAnd = 0x2000,
	EitherOr = 0x4000,
	FromTo = 0x8000,
	All = Unassigned | Irregular | Before | To | Estimated | About | Circa | Say | Calculated | Interpreted | Exact | After | BetweenAnd | EitherOr | FromTo
}
