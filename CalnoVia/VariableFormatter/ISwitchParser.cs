/*
 * Defines the switch kinds and a parser that reads a switch from a token list at a given index,
 * along with the template text, and then exposes the switch's kind, operator, variable and
 * alternative text. Value is another name for ExpressionTrueFalse.
 */
using CalnoVia.Utility;
using System.Collections.Generic;

namespace CalnoVia.VariableFormatter
{
    public enum SwitchType { None = 0, SwitchOnValue, ExpressionTrueFalse, ExpressionTrue, Private, Value = ExpressionTrueFalse }
    public interface ISwitchParser
    {
        SwitchType SwitchType { get; }
        string SwitchOperator { get; }
        string SwitchVariable { get; }
        string AlternativeText { get; }

        bool Parse(List<Token> tokens, int index, string text);
    }
}
