/*
 * Holds one token of a note: its type, its text, and a value that defaults to empty. It also holds
 * the inline states before and after the token, which only code in the same assembly can set.
 * ToString builds a debugging view that depends on the token type. Inline start, end and suspend
 * tokens show the prior and new states, table rows show newlines as [NL], and other types show
 * their text or value.
 */
using System;
using System.Diagnostics;
using System.Text;

using CalnoVia.Text;

namespace CalnoVia.Genealogy.FamilyHistorian.FTF
{
    internal sealed class NoteToken
    {
        public NoteToken(TokenType tokenType, string text)
        { TokenType = tokenType; Text = text; Value = string.Empty; }
        public NoteToken(TokenType tokenType, string text, string value)
        { TokenType = tokenType; Text = text; Value = value; }

        public InlineState? NewState { [DebuggerStepThrough] get; [DebuggerStepThrough] internal set; }
        public InlineState? PriorState { [DebuggerStepThrough] get; [DebuggerStepThrough] internal set; }
        public string Text { get; }
        public TokenType TokenType { get; }
        public string Value { get; }

        public override string ToString()
        {
            string tokenType = TokenType.ToString();
            switch (TokenType)
            {
                case TokenType.Align: return $"{tokenType}, \"{Value}\"";
                case TokenType.Indent: return $"{tokenType}, \"{Value}\"";
                case TokenType.InlineStart:
                case TokenType.InlineEnd:
                case TokenType.InlineSuspend:
                    // The pooled builder is returned in finally even though the try block returns.
                    StringBuilder sb = StringBuilderPool.Get();
                    try
                    {
                        sb.Append(tokenType);
                        sb.Append(", [ ");
                        // A missing state prints nothing between the brackets, e.g. "InlineStart,
                        // [  ] => [ B ] ".
                        if (PriorState != null) sb.Append(PriorState.ToString());
                        sb.Append(" ] => [ ");
                        if (NewState != null) sb.Append(NewState.ToString());
                        sb.Append(" ] ");
                        return sb.ToString();
                    }
                    finally { StringBuilderPool.Return(sb); }
                case TokenType.InlineText: return $"{tokenType}, \"{Text}\"";
                case TokenType.ListItem: return $"{tokenType}, \"{Text}\"";
                // Newlines inside a row value are shown as [NL] so the output stays on one line.
                case TokenType.TableRow: return $"{tokenType}, \"{Value.Replace(Environment.NewLine, "[NL]")}\"";
                case TokenType.TableStart: return $"{tokenType}, \"{Value}\"";
                case TokenType.TableEnd: return $"{tokenType}";
                case TokenType.Text: return $"{tokenType}, \"{Text}\"";
                // Types without their own case print both text and value.
                default: return $"{tokenType}, T=\"{Text}\", V=\"{Value}\"";
            }
        }
    }
}
