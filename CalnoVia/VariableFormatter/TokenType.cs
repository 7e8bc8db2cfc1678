using System;
using CalnoVia.Utility;

namespace CalnoVia.VariableFormatter
{
    /// <summary>
    /// Flag values; the composite members below are unions of the single bits.
    /// </summary>
    [Flags]
    public enum TokenType
    {
        Ignore = 0x00,
        Start = 0x01,
        End = 0x02,
            /// <summary>
            /// 0x22 is End 0x02 combined with ConditionalExprEnd 0x20.
            /// </summary>
            BlockEnd = 0x22, // End | ConditionalExprEnd
        ConditionalExprStart = 0x04,
        SwitchStart = 0x08,
            /// <summary>
            /// 0x0c is ConditionalExprStart 0x04 combined with SwitchStart 0x08.
            /// </summary>
            ConditionalStart = 0x0c, // ConditionalExprStart SwitchStart
        ConditionalAltMarker = 0x10,
        ConditionalExprEnd = 0x20,
            /// <summary>
            /// 0x32 is End, ConditionalAltMarker and ConditionalExprEnd together.
            /// </summary>
            ExpressionEnd = 0x32, // End | ConditionalAltMarker | ConditionalExprEnd
        VariableStart = 0x40,
        VariableReference = 0x80,
        VariableEnd = 0x100,
        Text = 0x200,
        NewLine = 0x400,
        FunctionCall = 0x800,
        // Names a parser with bracket variables uses for the variable delimiters.
        BracketOpen = VariableStart,
        BracketClose = VariableEnd
    };
}
