namespace CalnoVia.Utility;

using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Separate bits tell an explicit value from an implied default; ImplicitFalse is zero, so HasFlag
/// on it is always true.
/// </summary>
[Flags]
public enum ExplicitBoolean : byte
{
    ImplicitFalse = 0x00,
    ExplicitFalse = 0x01,
    ImplicitTrue = 0x02,
    ExplicitTrue = 0x04,
    // Names other parts use: True and False are the explicit values; an unset value is the
    // implicit false; a Preferred value was chosen, not stated, so it is the implicit true.
    True = ExplicitTrue,
    False = ExplicitFalse,
    NotSet = ImplicitFalse,
    Unassigned = ImplicitFalse,
    Unspecified = ImplicitFalse,
    Preferred = ImplicitTrue
}
