/*
 * Tracks the current inline formatting of a note and emits the HTML tags that move from an earlier
 * state to this one. The tracked settings are the bold, italic, underline and strikethrough flags,
 * plus string values for colour, background colour, font size and font family. Update applies a
 * start or end token to the fields, and every setter recomputes the ParametersOn bit set.
 * ChangeFrom builds close tags and then open tags in fixed priority orders, writes straight away
 * any closes matching the top of the block's open-tag stack, wraps each remaining close in closes
 * and reopens of the tags above it, and then writes the rest. As it writes, it pushes opens and
 * pops matching closes so the stack follows the output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy.FamilyHistorian.FTF
{
    internal sealed class InlineState
    {
        /// <summary>
        /// Tag names recognised as inline style tags; lookup ignores case.
        /// </summary>
        private static readonly HashSet<string> _isStyleTag = new(StringComparer.OrdinalIgnoreCase) { "b", "clr", "font", "fs", "hl", "i", "s", "u" };

        /// <summary>
        /// Two orders indexed by kPriorityClose (0, closing) and 1 (opening); one is the exact
        /// reverse of the other, so font family opens first and closes last.
        /// </summary>
        private static readonly List<StyleProperties[]> _priority;

        static InlineState()
        {
            var tmpPriority = new List<StyleProperties[]>(2);
            // SetCount gives the list two slots so the span can fill them by index.
            CollectionsMarshal.SetCount(tmpPriority, 2);
            Span<StyleProperties[]> span = CollectionsMarshal.AsSpan(tmpPriority);
            // The close order: simple flags first, then the CSS-valued properties.
            span[kPriorityClose] = [StyleProperties.Bold, StyleProperties.Italic, StyleProperties.Underline, StyleProperties.StrikeThrough, StyleProperties.FontSize, StyleProperties.BackgroundColor, StyleProperties.Color, StyleProperties.FontFamily];
            span[1] = [StyleProperties.FontFamily, StyleProperties.Color, StyleProperties.BackgroundColor, StyleProperties.FontSize, StyleProperties.StrikeThrough, StyleProperties.Underline, StyleProperties.Italic, StyleProperties.Bold];
            _priority = tmpPriority;
        }
        public InlineState()
        { _backgroundColor = string.Empty; _color = string.Empty; _fontFamily = string.Empty; _fontSize = string.Empty; }
        public StyleProperties ParametersOn { get; private set; }

        /// <summary>
        /// The steps run in order: the change list is built, then directly matching closes are
        /// written, then the remaining closes are wrapped in reopens, then everything left is
        /// written.
        /// </summary>
        public void ChangeFrom(Context context, BlockContext bctx, InlineState priorState)
        {
            List<HtmlTag> tagChanges = new List<HtmlTag>();
            AddTagChanges(tagChanges, priorState);
            TosIsOpen(context, bctx.OpenTags, tagChanges);
            tagChanges = HandleReOpens(bctx.OpenTags, tagChanges);
            PutChanges(context, bctx.OpenTags, tagChanges);
        }

        /// <summary>
        /// Every field is a string, bool or enum, so the shallow copy does not share mutable state
        /// with the original.
        /// </summary>
        public InlineState Clone() => (InlineState)this.MemberwiseClone();

        public override string ToString()
        {
            StringBuilder sb = StringBuilderPool.Get();
            try
            {
                if (Bold) sb.Append("B,");
                if (Italic) sb.Append("I,");
                if (Underline) sb.Append("U,");
                if (Strikethrough) sb.Append("S,");
                if (!Color.IsNullOrEmpty()) { sb.Append('C'); sb.Append(Color); sb.Append(','); }
                if (!BackgroundColor.IsNullOrEmpty()) { sb.Append("BC"); sb.Append(BackgroundColor); sb.Append(','); }
                if (!FontSize.IsNullOrEmpty()) { sb.Append("FS"); sb.Append(FontSize); sb.Append(','); }
                if (!FontFamily.IsNullOrEmpty()) { sb.Append("FF "); sb.Append(FontFamily); sb.Append(','); }
                // Drops the trailing comma, e.g. bold with colour FF0000 gives "B,CFF0000".
                if (sb.Length > 0) sb.Length -= 1;
                return sb.ToString();
            }
            finally { StringBuilderPool.Return(sb); }
        }

        public void Update(NoteToken token)
        {
            // Tokens other than InlineStart and InlineEnd leave the state untouched.
            if (token.TokenType == TokenType.InlineStart) UpdateFromStart(token);
            else if (token.TokenType == TokenType.InlineEnd) UpdateFromEnd(token);
        }

        private void AddTagChanges(List<HtmlTag> tags, InlineState priorState)
        {
            // Determine Close and Open changes
            int xor = (int)priorState.ParametersOn ^ (int)ParametersOn;
            StyleProperties closeChgs = (StyleProperties)(xor & (int)priorState.ParametersOn);
            StyleProperties openChgs = (StyleProperties)(xor & (int)ParametersOn);
            // Force tags to close and reopen for CSS parameters that are reset
            StyleProperties resets = GetResets(priorState);
            closeChgs |= resets;
            openChgs |= resets;

            // Pass 0 adds all end tags before pass 1 adds the open tags, so closes always precede
            // opens in the list.
            for (int i = 0; i < 2; ++i)
            {
                StyleProperties currChgs = i == kPriorityClose ? closeChgs : openChgs;
                if (currChgs == StyleProperties.None) continue;
                HtmlTagType tagType = i == kPriorityClose ? HtmlTagType.End : HtmlTagType.Open;
                foreach (StyleProperties prop in _priority[i])
                {
                    if ((prop & currChgs) == 0) continue;
                    switch (prop)
                    {
                        case StyleProperties.Bold: tags.Add(new HtmlTag(tagType, "b", string.Empty)); break;
                        case StyleProperties.Italic: tags.Add(new HtmlTag(tagType, "i", string.Empty)); break;
                        case StyleProperties.Underline: tags.Add(new HtmlTag(tagType, "u", string.Empty)); break;
                        case StyleProperties.StrikeThrough: tags.Add(new HtmlTag(tagType, "s", string.Empty)); break;
                        case StyleProperties.FontFamily:
                            {
                                // The close uses the prior value so its parameters match the open
                                // tag on the stack, which FindCloseTag compares ignoring case.
                                string propertyValue = i == kPriorityClose ? priorState.FontFamily : FontFamily;
                                tags.Add(new HtmlTag(tagType, "ff", propertyValue));
                            }
                            break;
                        case StyleProperties.FontSize:
                            {
                                string propertyValue = i == kPriorityClose ? priorState.FontSize : FontSize;
                                tags.Add(new HtmlTag(tagType, "fs", propertyValue));
                            }
                            break;
                        case StyleProperties.Color:
                            {
                                string propertyValue = i == kPriorityClose ? priorState.Color : Color;
                                tags.Add(new HtmlTag(tagType, "c", propertyValue));
                            }
                            break;
                        case StyleProperties.BackgroundColor:
                            {
                                string propertyValue = i == kPriorityClose ? priorState.BackgroundColor : BackgroundColor;
                                tags.Add(new HtmlTag(tagType, "bc", propertyValue));
                            }
                            break;
                    }
                }
            }
        }

        private StyleProperties GetResets(InlineState priorState)
        {
            // Reset CSS parameters on Close followed by Open
            StyleProperties resetChgs = ParametersOn & priorState.ParametersOn & StyleProperties.Span;
            if (resetChgs == StyleProperties.None) return StyleProperties.None;

            StyleProperties resets = StyleProperties.None;
            if (((resetChgs & StyleProperties.BackgroundColor) != 0) && !(priorState.BackgroundColor.Equals(BackgroundColor))) resets |= StyleProperties.BackgroundColor;
            if (((resetChgs & StyleProperties.Color) != 0) && !(priorState.Color.Equals(Color))) resets |= StyleProperties.Color;
            if (((resetChgs & StyleProperties.FontSize) != 0) && !(priorState.FontSize.Equals(FontSize))) resets |= StyleProperties.FontSize;
            if (((resetChgs & StyleProperties.FontFamily) != 0) && !(priorState.FontFamily.Equals(FontFamily))) resets |= StyleProperties.FontFamily;
            return resets;
        }

        /// <summary>
        /// Returns the index of a pending end tag with the same name and parameters as the stack
        /// top, or -1 when there is none or the top is not an open tag.
        /// </summary>
        private static int FindCloseTag(List<HtmlTag> tagChanges, HtmlTag topTag)
        {
            if (topTag.TagType != HtmlTagType.Open) return -1;

            for (int i = 0; i < tagChanges.Count; ++i)
            {
                HtmlTag tag = tagChanges[i];
                if (tag.TagType == HtmlTagType.End && tag.Name.Equals(topTag.Name)
                    && tag.Parameters.EqualsIgnoreCase(topTag.Parameters)) return i;
            }
            return -1;
        }
        /// <summary>
        /// Each close is preceded by end tags for every stack entry above the nearest one with the
        /// same name, and followed by those same entries reopened. Names alone are compared. For
        /// example, with stack [b, i], closing b gives /i, /b, i. If no entry matches, the whole
        /// stack is closed and reopened around it.
        /// </summary>
        private static List<HtmlTag> HandleReOpens(StackArray<HtmlTag> openTags, List<HtmlTag> chgs)
        {
            if (chgs.Count == 0) return chgs;
            var newChgs = new List<HtmlTag>();
            for (int i = 0; i < chgs.Count; ++i)
            {
                if (chgs[i].TagType != HtmlTagType.End) { newChgs.Add(chgs[i]); continue; }
                HtmlTag close = chgs[i];
                for (int j = openTags.Count - 1; j >= 0; --j)
                {
                    HtmlTag top = openTags[j];
                    if (top.Name.Equals(close.Name)) break;
                    newChgs.Add(new HtmlTag(HtmlTagType.End, top.Name, top.Parameters));
                }
                newChgs.Add(chgs[i]);
                for (int j = openTags.Count - 1; j >= 0; --j)
                {
                    HtmlTag top = openTags[j];
                    if (top.Name.Equals(close.Name)) break;
                    newChgs.Add(top);
                }
            }
            return newChgs;
        }

        private static void PutChanges(Context ctx, StackArray<HtmlTag> openTags, List<HtmlTag> tags)
        {
            if (tags.Count == 0) return;
            for (int i = 0; i < tags.Count; ++i)
            {
                var tag = tags[i];
                tag.PutTag(ctx.RtClasses, ctx.Output);
                // An end tag pops only when the stack top has the same name; otherwise the stack
                // is left as it is.
                if (tag.TagType == HtmlTagType.End) { if (openTags.Top.Name.Equals(tag.Name)) openTags.Pop(); }
                else if (tag.TagType == HtmlTagType.Open) openTags.Push(tag);
            }
        }

        private static void TosIsOpen(Context ctx, StackArray<HtmlTag> stack, List<HtmlTag> tagChanges)
        {
            // Repeats while the stack top has a matching pending close: the close is written,
            // removed from the list and popped. These closes need no reopen handling.
            while (stack.Count > 0)
            {
                int i = FindCloseTag(tagChanges, stack.Top);
                if (i < 0) break;
                tagChanges[i].PutTag(ctx.RtClasses, ctx.Output);
                tagChanges.RemoveAt(i);
                stack.Pop();
            }
        }

        /// <summary>
        /// Recomputes the bit set from the fields; an empty string counts as off.
        /// </summary>
        private void UpdateParametersOn()
        {
            StyleProperties result = StyleProperties.None;
            if (!_backgroundColor.IsNullOrEmpty()) result |= StyleProperties.BackgroundColor;
            if (!_color.IsNullOrEmpty()) result |= StyleProperties.Color;
            if (!_fontFamily.IsNullOrEmpty()) result |= StyleProperties.FontFamily;
            if (!_fontSize.IsNullOrEmpty()) result |= StyleProperties.FontSize;
            if (_bold) result |= StyleProperties.Bold;
            if (_italic) result |= StyleProperties.Italic;
            if (_strikethrough) result |= StyleProperties.StrikeThrough;
            if (_underline) result |= StyleProperties.Underline;
            ParametersOn = result;
        }

        /// <summary>
        /// End tokens clear one property; an unknown tag name changes nothing.
        /// </summary>
        private void UpdateFromEnd(NoteToken token)
        {
            switch (token.Text)
            {
                case "b": Bold = false; break;
                case "clr": Color = string.Empty; break;
                case "font": FontFamily = string.Empty; break;
                case "fs": FontSize = string.Empty; break;
                case "hl": BackgroundColor = string.Empty; break;
                case "i": Italic = false; break;
                case "s": Strikethrough = false; break;
                case "u": Underline = false; break;
            }
            UpdateParametersOn();
        }

        private void UpdateFromStart(NoteToken token)
        {
            switch (token.Text)
            {
                case "b": Bold = true; break;
                // Colour, size and highlight values have their double quotes removed. The font
                // value keeps its quotes, which GetCssParameter needs to spot quoted keywords such
                // as "roman".
                case "clr": Color = token.Value.RemoveQuotes('"'); break;
                case "font": FontFamily = token.Value; break;
                case "fs": FontSize = token.Value.RemoveQuotes('"'); break;
                case "hl": BackgroundColor = token.Value.RemoveQuotes('"'); break;
                case "i": Italic = true; break;
                case "s": Strikethrough = true; break;
                case "u": Underline = true; break;
            }
            UpdateParametersOn();
        }

        public static bool IsStyleTag(string tagName) => _isStyleTag.Contains(tagName);

        /// <summary>
        /// Each setter refreshes ParametersOn, so the bit set always matches the fields.
        /// </summary>
        private string BackgroundColor
        {
            get => _backgroundColor;
            set { _backgroundColor = value; UpdateParametersOn(); }
        }
        private bool Bold
        {
            get => _bold;
            set { _bold = value; UpdateParametersOn(); }
        }
        private string Color
        {
            get => _color;
            set { _color = value; UpdateParametersOn(); }
        }
        private string FontFamily
        {
            get => _fontFamily;
            set { _fontFamily = value; UpdateParametersOn(); }
        }
        private string FontSize
        {
            get => _fontSize;
            set { _fontSize = value; UpdateParametersOn(); }
        }
        private bool Italic
        {
            get => _italic;
            set { _italic = value; UpdateParametersOn(); }
        }
        private bool Strikethrough
        {
            get => _strikethrough;
            set { _strikethrough = value; UpdateParametersOn(); }
        }
        private bool Underline
        {
            get => _underline;
            set { _underline = value; UpdateParametersOn(); }
        }

        /// <summary>
        /// Index of the closing order in _priority; the opening order is at index 1.
        /// </summary>
        private const int kPriorityClose = 0;

        private string _backgroundColor = string.Empty;
        private bool _bold;
        private string _color = string.Empty;
        private string _fontFamily = string.Empty;
        private string _fontSize = string.Empty;
        private bool _italic;
        private bool _strikethrough;
        private bool _underline;
    }
}
