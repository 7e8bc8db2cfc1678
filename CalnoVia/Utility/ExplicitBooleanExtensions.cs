/*
 * Turns a bool into the ExplicitBoolean flags, marked as explicit or implicit, and tests those
 * flags back.
 */
using System.Runtime.CompilerServices;

namespace CalnoVia.Utility;

public static class ExplicitBooleanExtensions
{
    public static ExplicitBoolean ExplicitFromBoolean(this bool value)
	{
		return value ? ExplicitBoolean.ExplicitTrue : ExplicitBoolean.ExplicitFalse;
	}

    public static ExplicitBoolean ImplicitFromBoolean(this bool value)
    {
        return value ? ExplicitBoolean.ImplicitTrue : ExplicitBoolean.ImplicitFalse;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool IsTrue(this ExplicitBoolean value)
	{
		// Masks both true flags, so any value carrying either one counts as true.
		return (value & (ExplicitBoolean.ImplicitTrue | ExplicitBoolean.ExplicitTrue)) != 0;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool IsFalse(this ExplicitBoolean value)
	{
		// Compares by equality, not by mask: only zero or exactly ExplicitFalse count as false.
		return value == 0 || (value == ExplicitBoolean.ExplicitFalse);
	}

	public static bool IsExplicit(this ExplicitBoolean value)
	{
		return (value & (ExplicitBoolean.ExplicitFalse | ExplicitBoolean.ExplicitTrue)) != 0;
	}

	public static bool IsImplicit(this ExplicitBoolean value)
	{
		// Also compares by equality: only zero or exactly ImplicitTrue count as implicit.
		return value == 0 || (value == ExplicitBoolean.ImplicitTrue);
	}
}
