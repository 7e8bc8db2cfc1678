/*
 * Packs a truth value in bit 0b01 and an explicit-setting mark in bit 0b10.
 */
namespace CalnoVia.Utility
{
    using System;

    [Flags]
    public enum BooleanValue : byte
    {
        ImplicitFalse = 0b00,
        ImplicitTrue = 0b01,
        ExplicitFalse = 0b10,
        ExplicitTrue = ImplicitTrue | ExplicitFalse
    }
}
