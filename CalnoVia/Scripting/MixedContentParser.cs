/*
 * Cuts text into MixedContentItems with a TextParser cursor. Parse loops until the end of the text
 * and reads a script block through GetItem whenever the cursor sits on <%, otherwise a literal
 * run. GetItem moves the shared cursor and appends to the shared item list, so it only works after
 * Parse has reset both. Script blocks are then classed by their third character.
 */
namespace CalnoVia.Scripting
{
    using CalnoVia.Text;
    using System.Collections.Generic;

    internal sealed class MixedContentParser
    {
        #region Private Fields

        private TextParser tp = new TextParser();

        private List<MixedContentItem> items = new List<MixedContentItem>(24);

        private string name;

        private const char kScriptStart = '<';

        private const char kScriptFence = '%';

        private const char kScriptEnd = '>';

        private const char kScriptEqual = '=';

        private const char kEscapeCharacter = '\\';

        private const char kVariableStart = '[';

        private const char kVariableEnd = ']';

        #endregion Private Fields

        #region Private Methods

        /// <summary>
        /// Literal runs stop before the next &lt;% without consuming it; script runs stop after the
        /// closing %&gt; or at the end of the text. A backslash skips itself and the next
        /// character, so \&lt;% stays inside a literal and \%&gt; does not close a script; the
        /// backslash stays in the item text.
        /// </summary>
        private void GetItem(MixedContentItemType itemType)
        {
            var start = tp.Position;
            while (!tp.EndOfText)
            {
                if (tp.Peek() == kEscapeCharacter)
                {
                    tp.MoveAhead();
                }
                else
                {
                    if (itemType == MixedContentItemType.Literal && tp.Peek() == kScriptStart && tp.Peek(1) == kScriptFence)
                    {
                        break;
                    }

                    if (itemType == MixedContentItemType.Script && tp.Peek() == kScriptFence && tp.Peek(1) == kScriptEnd)
                    {
                        tp.MoveAhead(2);
                        break;
                    }
                }

                tp.MoveAhead();
            }

            var length = tp.Position - start;
            if (itemType == MixedContentItemType.Literal)
            {
                items.Add(new MixedContentItem(tp.Text, start, length, itemType, name));
            }
            else
            if (itemType == MixedContentItemType.Script && length > 4)
            {
                // Blocks of 4 characters or fewer, such as <%%>, add no item. For <%=x%> (length
                // 6) the slice starts at start+3 with count 6-5 = 1, which is x.
                if (tp.CharAt(start + 2) == kScriptEqual)
                {
                    items.Add(new MixedContentItem(tp.Text, start + 3, length - 5, MixedContentItemType.EqualScript, name));
                }
                else
                if (tp.CharAt(start + 2) == kVariableStart && tp.CharAt(tp.Position - 3) == kVariableEnd)
                {
                    // tp.Position-3 is the ] just before %>; for <%[v]%> (length 7) the count is
                    // 7-6 = 1, leaving v.
                    items.Add(new MixedContentItem(tp.Text, start + 3, length - 6, MixedContentItemType.Variable, name));
                }
                else
                {
                    items.Add(new MixedContentItem(tp.Text, start + 2, length - 4, itemType, name));
                }
            }
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Returns the parser's own list, cleared at each call. Empty text gives an empty list.
        /// </summary>
        public List<MixedContentItem> Parse(string text, string name)
        {
            this.name = name;
            items.Clear();
            tp.Reset(text);

            while (!tp.EndOfText)
            {
                if (tp.Peek() == kScriptStart && tp.Peek(1) == kScriptFence)
                {
                    GetItem(MixedContentItemType.Script);
                }
                else
                {
                    GetItem(MixedContentItemType.Literal);
                }
            }
            return items;
        }

        #endregion Public Methods
    }
}
