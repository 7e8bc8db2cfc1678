/*
 * Turns note text into HTML in stages. The text is split into lines, each line is tokenized into
 * block tokens (alignment, indent, list item, table start, row or end, and text), and each text
 * token is tokenized again into inline tokens for style tags, content links and escaped text. A
 * shared Context holds the line cursor, the output buffer, the list-open flag and the inline style
 * state. The order of reads matters, because table rows pull further lines from the cursor
 * themselves. Styles carry across lines: each line ends by returning to the default style while
 * remembering the open one, and the next line reopens it first. Alignment and indent classes
 * gather in a BlockContext per line and end up on the paragraph, list item or table.
 */
using CalnoVia.GEDCOM;
using CalnoVia.Text;
using CalnoVia.Utility;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace CalnoVia.Genealogy.FamilyHistorian.FTF
{
    /// <summary>
    /// Converts Family Historian Text Format to HTML
    /// </summary>
    public class FtfConverter
    {
        /// <summary>
        /// Optional. When it is null, cit and rec tags produce the unsupported-tag placeholder.
        /// </summary>
        private ILinkResolver _linkResolver;
        /// <summary>
        /// Created once per instance. Convert assigns Lines but leaves LineNumber and Output as
        /// they are.
        /// </summary>
        private readonly Context _ctx;
        private readonly RtClasses _rtClasses;

        /// <summary>
        /// Initializes an instance of <see cref="FtfConverter"/>
        /// </summary>
        public FtfConverter(RtClasses rtClasses)
        {
            _ctx = new Context(rtClasses);
            _rtClasses = rtClasses;
        }

        /// <summary>
        /// Gets or sets the <see cref="ILinkResolver"/> implementation
        /// </summary>
        public ILinkResolver LinkResolver
        {
            get => _linkResolver;
            set => _linkResolver = value;
        }

        /// <summary>
        /// Gets the assigned <see cref="RtClasses"/>
        /// </summary>
        public RtClasses RtClasses
        {
            get => _rtClasses;
        }

        /// <summary>
        /// Decodes in input text, which may be a combination of normal text, escape sequences,
        /// and tags. The result is the equivalent HTML.
        /// If there are no tags or if a quoted string (indicated by a leading '\"' character)
        /// is the only tag present, the the input text is returned with escapes removed.
        /// </summary>
        /// <param name="text">Text to be converted</param>
        /// <returns>The decoded text</returns>
        public string Convert(string text, bool isPlainText)
        {
            // Null or empty input returns an empty string without touching the context.
            if (text == null || text.Length == 0)
            {
                return string.Empty;
            }

            // Lines are stored before the check below because HasTags reads their count.
            _ctx.Lines = GetLines(text);

            // HasTags is true only for a single line that starts with neither '*' nor '>' and
            // contains no '<'. Such text comes back through RemoveEscapes with no div or paragraph
            // around it.
            if (HasTags(text))
            {
                return text.RemoveEscapes(0);
            }

            if (!isPlainText)
            {
                _ctx.Output.AppendLine("<div class=\"gs-rt rt-ftf\">");
            }

            // Lines are taken through GetNextLine. A table row can consume further lines itself,
            // so the loop tests Done instead of counting.
            while (!_ctx.Done)
            {
                string line = _ctx.GetNextLine();
                ProcessText(line, isPlainText);
            }

            // A list still open after the last line is closed here so that it ends inside the
            // wrapper div.
            CloseList();

            if (!isPlainText)
            {
                _ctx.Output.AppendLine(kTagDivEnd);
            }

            return _ctx.Output.ToString();
        }

        private bool HasTags(string text)
        {
            if (_ctx.Lines.Count > 1)
            {
                return false;
            }

            // A leading '*' or '>' marks a list item or an indent even when no '<' is present.
            if (text[0] == '*' || text[0] == '>')
            {
                return false;
            }

            return text.IndexOf('<') == -1;
        }

        /// <summary>
        /// Writes the list end only while a list is open and clears the flag. It is called before
        /// text, tables, table cells and at the end, so a run of '*' lines forms a single list.
        /// </summary>
        private void CloseList()
        {
            if (_ctx.ListOpen)
            {
                _ctx.Output.AppendLine(kTagListEnd);
                _ctx.ListOpen = false;
            }
        }

        /// <summary>
        /// Turns '&lt;' and '&gt;' into entities and drops every backslash, so "a\&lt;b" gives
        /// "a&amp;lt;b". Text with none of the three characters is returned unchanged without using
        /// a pooled builder.
        /// </summary>
        private static string GetEncodedText(string text)
        {
            if (text.IndexOfAny(_charactersToEncode) == -1)
                return text;
            var s = StringBuilderPool.Get(text.Length + 24);
            try
            {
                var tp = new TextParser(text);
                while(!tp.EndOfText)
                {
                    char c = tp.Peek();
                    switch (c)
                    {
                        case '<':
                            s.Append("&lt;");
                            break;
                        case '>':
                            s.Append("&gt;");
                            break;
                        case '\\':
                            break;
                        default:
                            s.Append(c);
                            break;
                    }
                    tp.MoveAhead();
                }
                return s.ToString();
            }
            finally
            {
                StringBuilderPool.Return(s);
            }
        }

        /// <summary>
        /// Walks the tokens with a running state that starts at CurrentState. A token that already
        /// has a NewState (the reopen token from GetInlineTokens) just moves the running state to
        /// it. InlineSuspend gets the running state as both prior and new. InlineStart and
        /// InlineEnd get a clone updated by the token. Text tokens keep no states.
        /// </summary>
        private List<NoteToken> InlineStateAssign(List<NoteToken> tokens)
        {
            var state = _ctx.CurrentState;

            for (int i = 0; i < tokens.Count; i++)
            {
                var token = tokens[i];
                if (token.NewState != null)
                {
                    state = token.NewState;
                }
                else if (token.TokenType == TokenType.InlineSuspend)
                {
                    token.PriorState = state;
                    token.NewState = state;
                }
                else if (token.TokenType == TokenType.InlineStart || token.TokenType == TokenType.InlineEnd)
                {
                    token.PriorState = state;
                    // Cloning before Update leaves the PriorState of this token and the states of
                    // earlier tokens unchanged.
                    token.NewState = state.Clone();
                    token.NewState.Update(token);
                    state = token.NewState;
                }
            }

            // Remove unnecessary states
            tokens = InlineStateOptimize(tokens);

            return tokens;
        }

        /// <summary>
        /// Drops a state token when the token after it also has a state, and hands the dropped
        /// PriorState to that next token, so a run of tags becomes one transition. For
        /// "&lt;b&gt;&lt;i&gt;x", b (default to B) and i (B to BI) become a single i going from
        /// default to BI. The loop stops one short and the last token is always added. The list is
        /// never empty here, because GetInlineTokens always appends InlineSuspend.
        /// </summary>
        private static List<NoteToken> InlineStateOptimize(List<NoteToken> tokens)
        {
            var result = new List<NoteToken>(tokens.Count);

            for (int i = 0; i < tokens.Count - 1; i++)
            {
                var token = tokens[i];
                if (token.NewState != null)
                {
                    var nextToken = tokens[i + 1];
                    if (nextToken.NewState != null)
                    {
                        nextToken.PriorState = token.PriorState;
                        continue;
                    }
                }
                result.Add(token);
            }

            result.Add(tokens[tokens.Count - 1]);

            return result;
        }

        /// <summary>
        /// Breaks the given text up into a <see cref="string" /> <see cref="List{string}"/>
        /// at CRLF., CR, or LF boundaries.
        /// </summary>
        /// <param name="text">Text to be processed</param>
        /// <returns>A <see cref="List{string}"/> containing the individual lines</returns>
        private static List<string> GetLines(string text)
        {
            // CRLF is listed first so it counts as one break. Empty lines are kept, and each later
            // becomes an empty paragraph.
            return new List<string>(text.Split(_endOfLineSeparators, StringSplitOptions.None));
        }

        /// <summary>
        /// Splits on commas that are outside double quotes and drops the quotes. A backslash before
        /// '"' yields a bare quote, a backslash before any other character keeps both, and a lone
        /// trailing backslash is dropped. Empty earlier segments are kept but an empty last one is
        /// not, so "\"a,b\",c" gives ["a,b", "c"], "a," gives ["a"] and "" gives an empty list.
        /// </summary>
        private static List<string> GetParameters(string value)
        {
            var tp = new TextParser(value);
            var rslt = new List<string>();
            bool inQuote = false;
            var s = StringBuilderPool.Get(value.Length);
            try
            {
                while(!tp.EndOfText)
                {
                    char ch = tp.Peek();
                    switch(ch)
                    {
                        case '"':
                            inQuote = !inQuote;
                            break;
                        case ',':
                            if (inQuote)
                            {
                                s.Append(ch);
                            }
                            else
                            {
                                rslt.Add(s.ToString());
                                s.Clear();
                            }
                            break;
                        case '\\':
                            tp.MoveAhead();
                            char ch2 = tp.Peek();
                            if (ch2 != '\0')
                            {
                                if (ch2 != '"')
                                {
                                    s.Append(ch);
                                }
                                s.Append(ch2);
                            }
                            break;
                        default:
                            s.Append(ch);
                            break;
                    }
                    tp.MoveAhead();
                }

                if (s.Length > 0)
                {
                    rslt.Add(s.ToString());
                }

                return rslt;
            }
            finally
            {
                StringBuilderPool.Return(s);
            }
        }

        /// <summary>
        /// Returns an empty string when no resolver is set, and GetTokenContentElement turns that
        /// into the placeholder.
        /// </summary>
        private string GetRecordLink(string tagName, List<string> parms)
        {
            if (LinkResolver == null)
            {
                return "";
            }
            return LinkResolver.GetLink(tagName, parms);
        }

        /// <summary>
        /// Gathers a table row that may span several lines. It steps the cursor back one so that
        /// the line already taken by GetNextLine is read again. It then strips a leading
        /// "&lt;row&gt;" (five characters) from each line and appends trimmed lines until one ends
        /// with "&lt;/row&gt;". The final newline and the six-character "&lt;/row&gt;" are cut. For
        /// example, "&lt;row&gt;a|b" followed by "c&lt;/row&gt;" gives "a|b", a newline, then "c".
        /// The cursor stays after the closing line so the main loop resumes there.
        /// </summary>
        private string GetRowContent()
        {
            var s = StringBuilderPool.Get();
            try
            {
                _ctx.LineNumber -= 1;

                while (!_ctx.Done)
                {
                    var line = _ctx.GetNextLine().Trim();
                    if (line.StartsWithIgnoreCase("<row>"))
                    {
                        line = line.Substring(5);
                    }
                    s.AppendLine(line);
                    if (line.EndsWith("</row>"))
                    {
                        break;
                    }
                }

                s.Length -= Environment.NewLine.Length;

                if (s.EndsWith("</row>"))
                {
                    s.Length -= 6;
                }

                return s.ToString();
            }
            finally
            {
                StringBuilderPool.Return(s);
            }
        }

        /// <summary>
        /// Retrieves a single tag, without leading or trailing brackets.
        /// Position is advanced to the first character following the closing '>'
        /// </summary>
        /// <param name="tp">The <see cref="TextParser"/> to read from</param>
        /// <returns>The tag not including brackets</returns>
        private static string GetTag(TextParser tp)
        {
            // Steps over the opening '<'.
            tp.MoveAhead();
            var start = tp.Position;
            while(!tp.EndOfText && tp.Peek() != '>')
            {
                tp.MoveAhead();
            }
            // With no '>', the tag runs to the end of the text. Either way, "<web=x>" yields
            // "web=x".
            var end = tp.Position;
            tp.MoveAhead();
            return tp.Substring(start, end - start);
        }

        /// <summary>
        /// When the previous line left styles open, a synthetic InlineStart from the default state
        /// to that state goes first. CurrentState is then reset to the default so that
        /// InlineStateAssign starts from there. InlineSuspend always comes last, closing back to
        /// the default at the end of the line.
        /// </summary>
        private List<NoteToken> GetInlineTokens(string text)
        {
            var rslt = new List<NoteToken>();
            var tp = new TextParser(text);

            if (_ctx.CurrentState.ParametersOn != StyleProperties.None)
            {
                var ts = new NoteToken(TokenType.InlineStart, "")
                {
                    PriorState = _ctx.DefaultState,
                    NewState = _ctx.CurrentState,
                };
                rslt.Add(ts);
                _ctx.CurrentState = _ctx.DefaultState;
            }

            while (!tp.EndOfText)
            {
                rslt.Add(GetTokenInline(tp));
            }

            rslt.Add(new NoteToken(TokenType.InlineSuspend, ""));

            rslt = InlineStateAssign(rslt);

            if (rslt.Count == 0)
            {
                rslt.Add(new NoteToken(TokenType.Text, ""));
            }
            return rslt;
        }

        /// <summary>
        /// Picks a block token from the character at the cursor: '*' takes the rest of the line as
        /// a list item and '&gt;' counts indent levels. After '&lt;', the lowercased name is
        /// matched against align, row, table and /table. Anything else, unknown tags included,
        /// takes the rest of the line as Text for inline processing, so "&lt;align=center&gt;Hi"
        /// gives Align and then Text "Hi".
        /// </summary>
        private NoteToken GetToken(TextParser tp)
        {
            char ch = tp.Peek();
            switch (ch)
            {
                case '*':
                    return GetTokenListItem(tp);
                case '<':
                    string tagName = PreviewTagName(tp);
                    switch (tagName)
                    {
                        case "align":
                            return GetTokenAlign(tp);
                        case "row":
                            return GetTokenRow(tp);
                        case "table":
                            return GetTokenTableStart(tp);
                        case "/table":
                            return GetTokenTableEnd(tp);
                        default:
                            return GetTokenText(tp);
                    }
                case '>':
                    return GetTokenIndent(tp);
                default:
                    return GetTokenText(tp);
            }
        }

        /// <summary>
        /// "&lt;align=center&gt;" gives an Align token named "align" with the value "center" and
        /// its quotes removed.
        /// </summary>
        private static NoteToken GetTokenAlign(TextParser tp)
        {
            (string left, string right, _) = GetTag(tp).SplitAt('=');
            string value = right.RemoveQuotes('"');
            return new NoteToken(TokenType.Align, left, value);
        }

        /// <summary>
        /// cit needs exactly one parameter. rec needs two, or three with "text" last. web takes one
        /// or two, the last being the link text, so a lone URL shows itself. Any other tag, a wrong
        /// count or an empty link yields an InlineText placeholder naming the HTML-encoded tag; for
        /// example, web with an empty value has no parameters.
        /// </summary>
        private NoteToken GetTokenContentElement(string tagName, string value)
        {
            var parms = GetParameters(value);
            string html = "";
            switch (tagName)
            {
                case "cit":
                    if (parms.Count == 1)
                    {
                        html = GetRecordLink(tagName, parms);
                    }
                    break;
                case "rec":
                    if (parms.Count == 2 || (parms.Count == 3 && parms[2].Equals("text")))
                    {
                        html = GetRecordLink(tagName, parms);
                    }
                    break;
                case "web":
                    if (parms.Count == 1 || parms.Count == 2)
                    {
                        string suffix = GetEncodedText(parms[parms.Count - 1]);
                        // The link text goes through GetEncodedText and the URL through
                        // GetEncodedHref, which may return an empty href.
                        html = $"<a href=\"{GetEncodedHref(parms[0])}\">{suffix}</a>";
                    }
                    break;
                default:
                    break;
            }

            if (html.IsNullOrEmpty())
            {
                return new NoteToken(TokenType.InlineText, "** Unsupported tag " + WebUtility.HtmlEncode(tagName) + " **");
            }

            return new NoteToken(TokenType.InlineText, html);
        }

        /// <summary>
        /// Whitespace and control characters are removed only for the scheme test. A colon before
        /// any '/', '?' or '#' marks a scheme, which must parse as an absolute URI with http,
        /// https, ftp, mailto or file, or the result is empty; so "news:x" gives "". Otherwise the
        /// original url is HTML-encoded, so "/p?a:b" is kept as relative.
        /// </summary>
        private static string GetEncodedHref(string url)
        {
            var compact = new StringBuilder(url.Length);
            foreach (char c in url)
            {
                if (!char.IsWhiteSpace(c) && !char.IsControl(c))
                {
                    compact.Append(c);
                }
            }
            string value = compact.ToString();
            int colon = value.IndexOf(':');
            int delimiter = value.IndexOfAny(new[] { '/', '?', '#' });
            if (colon >= 0 && (delimiter == -1 || colon < delimiter))
            {
                if (!Uri.TryCreate(value, UriKind.Absolute, out Uri uri) ||
                    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps &&
                     uri.Scheme != Uri.UriSchemeFtp && uri.Scheme != Uri.UriSchemeMailto &&
                     uri.Scheme != Uri.UriSchemeFile))
                {
                    return string.Empty;
                }
            }
            return WebUtility.HtmlEncode(url);
        }

        /// <summary>
        /// A '&lt;' starts a tag; anything else is text up to the next unescaped '&lt;'.
        /// </summary>
        private NoteToken GetTokenInline(TextParser tp)
        {
            if (tp.Peek() == '<')
            {
                return GetTokenInlineElement(tp);
            }

            return GetTokenInlineText(tp);
        }

        /// <summary>
        /// The tag is split at '=' into name and value, and a leading '/' on the name marks an end
        /// tag, so "&lt;web=a,b&gt;" gives name "web" and value "a,b". Style tags become
        /// InlineStart or InlineEnd carrying the value. Other tags go to GetTokenContentElement.
        /// </summary>
        private NoteToken GetTokenInlineElement(TextParser tp)
        {
            (ReadOnlySpan<char> left, ReadOnlySpan<char> right, _) = GetTag(tp).SplitAtAsSpan("=");

            var isClosingElement = left.Length > 0 && left[0] == '/';
            var value = right.ToString();

            var tagName = (isClosingElement) ? left.Slice(1).ToString() : left.ToString();

            if (InlineState.IsStyleTag(tagName))
            {
                return new NoteToken(
                    (isClosingElement) ? TokenType.InlineEnd : TokenType.InlineStart,
                    tagName, value);
            }

            return GetTokenContentElement(tagName, value);
        }

        /// <summary>
        /// If the whole line holds no '&lt;', '&gt;' or backslash, the full line is returned and
        /// the cursor moves to the end. Otherwise characters are copied up to an unescaped '&lt;',
        /// which stays under the cursor so the next call reads it as a tag. A backslash turns a
        /// following '&lt;' or '&gt;' into an entity and a following backslash into two, and keeps
        /// any other character; an unescaped '&gt;' is copied as is. So "a\&lt;b&lt;i&gt;" yields
        /// "a&amp;lt;b" and then tag i.
        /// </summary>
        private static NoteToken GetTokenInlineText(TextParser tp)
        {
            if (tp.Text.IndexOfAny(_charactersToEncode) == -1)
            {
                tp.MoveToEnd();
                return new NoteToken(TokenType.InlineText, tp.Text);
            }

            bool foundStop = false;
            var s = StringBuilderPool.Get(tp.Text.Length);
            try
            {
                while (!tp.EndOfText)
                {
                    char ch = tp.Peek();
                    if (ch == '<')
                    {
                        foundStop = true;
                    }
                    else if (ch == '\\')
                    {
                        tp.MoveAhead();
                        ch = tp.Peek();
                        switch (ch)
                        {
                            case '<':
                                s.Append("&lt;");
                                break;
                            case '>':
                                s.Append("&gt;");
                                break;
                            case '\\':
                                s.Append("\\\\");
                                break;
                            default:
                                s.Append(ch);
                                break;
                        }
                    }
                    else
                    {
                        s.Append(ch);
                    }
                    if (foundStop)
                    {
                        break;
                    }
                    tp.MoveAhead();
                }

                return new NoteToken(TokenType.InlineText, s.ToString());
            }
            finally
            {
                StringBuilderPool.Return(s);
            }
        }

        /// <summary>
        /// Everything after '*' to the end of the line, trimmed, becomes the item. Its inline tags
        /// are handled later by ProcessInlineText.
        /// </summary>
        private static NoteToken GetTokenListItem(TextParser tp)
        {
            var start = tp.Position;
            var item = tp.Substring(start + 1).Trim();
            tp.MoveToEnd();
            return new NoteToken(TokenType.ListItem, item);
        }

        /// <summary>
        /// Counts consecutive '&gt;' characters: "&gt;&gt;Text" gives an Indent with value "2",
        /// which becomes class rt-ftf-ind-2, and leaves the cursor at "Text".
        /// </summary>
        private static NoteToken GetTokenIndent(TextParser tp)
        {
            var start = tp.Position;
            char ch = tp.Peek();
            while (ch == '>')
            {
                tp.MoveAhead();
                ch = tp.Peek();
            }
            var length = tp.Position - start;
            return new NoteToken(TokenType.Indent, tp.Substring(start, length), length.ToString());
        }

        private NoteToken GetTokenRow(TextParser tp)
        {
            // Position past <row>
            tp.MoveToEnd();
            // The cursor has been moved to the end because GetRowContent reads the whole line, and
            // possibly more, from the context instead.
            var data = GetRowContent();
            return new NoteToken(TokenType.TableRow, "row", data);
        }

        /// <summary>
        /// A blank line produces no tokens, so one empty Text token is added to keep it as an empty
        /// paragraph.
        /// </summary>
        private List<NoteToken> GetTokens(string text)
        {
            var rslt = new List<NoteToken>();
            var tp = new TextParser(text);
            while (!tp.EndOfText)
            {
                var nt = GetToken(tp);
                rslt.Add(nt);
            }
            if (rslt.Count == 0)
            {
                rslt.Add(new NoteToken(TokenType.Text, ""));
            }
            return rslt;
        }

        private static NoteToken GetTokenTableEnd(TextParser tp)
        {
            // Steps past the '>' of the end tag; the rest of the line continues to be tokenized.
            tp.MoveTo('>');
            tp.MoveAhead();
            return new NoteToken(TokenType.TableEnd, "table");
        }

        private static NoteToken GetTokenTableStart(TextParser tp)
        {
            (string left, string right, _) = GetTag(tp).SplitAt('=');
            string value = right.RemoveQuotes('"');
            return new NoteToken(TokenType.TableStart, left, value);
        }

        /// <summary>
        /// Takes the rest of the line, trimmed, so a line holds at most one Text token and it is
        /// always last.
        /// </summary>
        private static NoteToken GetTokenText(TextParser tp)
        {
            int start = tp.Position;
            tp.MoveToEnd();
            return new NoteToken(TokenType.Text, tp.Substring(start).Trim());
        }

        private void OpenList()
        {
            // Opens one list per run of items; later items find the flag already set.
            if (!_ctx.ListOpen)
            {
                _ctx.ListOpen = true;
                _ctx.Output.AppendLine("<ul class=\"fh\">");
            }
        }

        /// <summary>
        /// Reads the name after '&lt;' without moving the cursor, stopping at '=', '&gt;', '&lt;',
        /// a space or '\0', and lowercases it: "&lt;Table=1500&gt;" gives "table".
        /// </summary>
        private static string PreviewTagName(TextParser tp)
        {
            int i = tp.Position + 1;
            int start = i;
            char ch = tp.CharAt(i);
            while ("=><".IndexOf(ch) == -1 && ch != ' ' && ch != '\0')
            {
                ch = tp.CharAt(++i);
            }
            string rslt = tp.Substring(start, i - start);
            return rslt.ToLower();
        }

        private void ProcessInlineText(NoteToken token, bool isPlainText)
        {
            var inlineTokens = GetInlineTokens(token.Text);
            // Each inline run gets a fresh BlockContext, while the style state in the shared
            // context carries over.
            var blockCtx = new BlockContext();
            for (int i = 0; i < inlineTokens.Count; i++)
            {
                ProcessToken(blockCtx, inlineTokens[i], isPlainText);
            }
        }

        private void ProcessText(string text, bool isPlainText)
        {
            var tokens = GetTokens(text);
            // One BlockContext per line, so alignment and indent classes apply only to that line.
            var bctx = new BlockContext();

            foreach (var token in tokens)
            {
                ProcessToken(bctx, token, isPlainText);
            }
        }

        private void ProcessToken(BlockContext bctx, NoteToken token, bool isPlainText)
        {
            switch (token.TokenType)
            {
                case TokenType.Align:
                    // The alignment value is HTML-encoded because it lands in a class attribute.
                    // An indent value is a count made only of digits.
                    bctx.AddParagraphClass("rt-ftf-align-" + WebUtility.HtmlEncode(token.Value));
                    break;
                case TokenType.Indent:
                    bctx.AddParagraphClass("rt-ftf-ind-" + token.Value);
                    break;
                case TokenType.InlineEnd:
                case TokenType.InlineStart:
                    // The transition from PriorState to NewState is handed to ChangeFrom together
                    // with the block context. CurrentState is then updated so that later tokens
                    // and lines know what is open.
                    token.NewState.ChangeFrom(_ctx, bctx, token.PriorState);
                    _ctx.CurrentState = token.NewState;
                    break;
                case TokenType.InlineSuspend:
                    // Returns from the running state to the default at the end of the line.
                    // CurrentState keeps the open state so that GetInlineTokens can reopen it on
                    // the next line.
                    _ctx.DefaultState.ChangeFrom(_ctx, bctx, token.PriorState);
                    _ctx.CurrentState = token.NewState;
                    break;
                case TokenType.InlineText:
                    _ctx.Output.Append(token.Text);
                    break;
                case TokenType.ListItem:
                    ProcessTokenListItem(bctx, token);
                    break;
                case TokenType.TableEnd:
                    ProcessTokenTableEnd();
                    break;
                case TokenType.TableRow:
                    ProcessTokenTableRow(token);
                    break;
                case TokenType.TableStart:
                    ProcessTokenTableStart(bctx, token);
                    break;
                case TokenType.Text:
                    ProcessTokenText(bctx, token, isPlainText);
                    break;
            }
        }

        private void ProcessTokenListItem(BlockContext bctx, NoteToken token)
        {
            OpenList();

            // Indent classes go on the li and all other classes on the inner p, so "rt-ftf-ind-1
            // rt-ftf-align-right" gives li class "rt-ftf-ind-1" and p class "rt-ftf-align-right".
            string listClasses = "", paraClasses = "";
            if (!bctx.ParagraphClass.IsNullOrEmpty())
            {
                (listClasses, paraClasses) = GetListAndParaClasses(bctx.ParagraphClass);
            }

            if (!listClasses.IsNullOrEmpty())
            {
                listClasses = " class=\"" + listClasses + "\"";
            }
            _ctx.Output.Append("<li").Append(listClasses).Append('>');

            if (!paraClasses.IsNullOrEmpty())
            {
                paraClasses = " class=\"" + paraClasses + "\"";
            }
            _ctx.Output.Append("<p").Append(paraClasses).Append('>');

            // Item content is always rendered as HTML, even in plain-text mode.
            ProcessInlineText(token, false);
            _ctx.Output.Append(kTagParaEnd);
            _ctx.Output.AppendLine(kTagItemEnd);
        }

        /// <summary>
        /// Splits on spaces. Each class starting with "rt-ftf-ind" goes to the list side and every
        /// other class to the paragraph side, keeping their order.
        /// </summary>
        private static (string listClasses, string paraClasses) GetListAndParaClasses(string paragraphClass)
        {
            var listClasses = string.Empty;
            var paraClasses = string.Empty;

            var classes = paragraphClass.Split(' ');
            for (int i = 0; i < classes.Length; i++)
            {
                if (classes[i].StartsWith("rt-ftf-ind"))
                {
                    if (listClasses.Length > 0)
                    {
                        listClasses += " ";
                    }
                    listClasses += classes[i];
                }
                else
                {
                    if (paraClasses.Length > 0)
                    {
                        paraClasses += " ";
                    }
                    paraClasses += classes[i];
                }
            }

            return (listClasses, paraClasses);
        }

        private void ProcessTokenTableEnd()
        {
            // Closes the tbody and table opened by ProcessTokenTableStart.
            _ctx.Output.AppendLine(kTagTBodyEnd);
            _ctx.Output.AppendLine(kTagTableEnd);
        }

        /// <summary>
        /// Each cell is split into lines, and each line is processed as its own block, so cells can
        /// hold lists, alignment and inline styling. After a cell, any list is closed and the last
        /// newline in Output removed, so the cell end follows the final closing tag directly.
        /// </summary>
        private void ProcessTokenTableRow(NoteToken token)
        {
            _ctx.Output.AppendLine("<tr>");
            var columns = GetTableCells(token.Value);
            for (int columnIndex = 0; columnIndex < columns.Count; columnIndex++)
            {
                _ctx.Output.Append("<td>");
                var cell = columns[columnIndex];
                var lines = GetLines(cell);
                for (int lineIndex = 0; lineIndex < lines.Count; lineIndex++)
                {
                    ProcessText(lines[lineIndex], false);
                }
                CloseList();
                _ctx.Output.Length -= Environment.NewLine.Length;
                _ctx.Output.AppendLine(kTagCellEnd);
            }
            _ctx.Output.AppendLine(kTagRowEnd);
        }

        /// <summary>
        /// Splits repeatedly at '|' (SplitAt is also given '\\') until no separator is left
        /// (position -1), trimming each cell, so "a | b" gives "a" and "b".
        /// </summary>
        private static List<string> GetTableCells(string value)
        {
            var rslt = new List<string>();
            while (true)
            {
                (string left, string right, int position) = value.SplitAt('|', '\\');
                rslt.Add(left.Trim());
                if (position == -1)
                    break;
                value = right;
            }

            return rslt;
        }

        private void ProcessTokenTableStart(BlockContext bctx, NoteToken token)
        {
            // A table ends any open list first. Block classes are appended after "fh".
            CloseList();
            if (!bctx.ParagraphClass.IsNullOrEmpty())
            {
                _ctx.Output.AppendLine("<table class=\"fh " + bctx.ParagraphClass + "\">");
            }
            else
            {
                _ctx.Output.AppendLine("<table class=\"fh\">");
            }
            // Writes one col per '|'-separated width. A number is divided by 15 using integer
            // division, and anything else gets 48px, so "1500|x" gives 100px and 48px.
            var columnWidths = token.Value.Split("|");
            for (int i = 0; i < columnWidths.Length; i++)
            {
                int width = 48;
                if (int.TryParse(columnWidths[i], out int results))
                {
                    width = results / 15;
                }
                _ctx.Output.AppendLine("<col style=\"width:" + width.ToString() + "px\">");
            }
            _ctx.Output.AppendLine("<tbody>");
        }

        private void ProcessTokenText(BlockContext bctx, NoteToken token, bool isPlainText)
        {

            // Any text line ends an open list.
            CloseList();

            // In plain-text mode no p wrapper is written, only the inline output.
            if (!isPlainText)
            {
                if (!bctx.ParagraphClass.IsNullOrEmpty())
                {
                    _ctx.Output.Append("<p class=\"" + bctx.ParagraphClass + "\">");
                }
                else
                {
                    _ctx.Output.Append("<p>");
                }
            }

            // Empty text still gives an empty paragraph pair in HTML mode.
            if (!token.Text.IsNullOrEmpty())
            {
                ProcessInlineText(token, isPlainText);
            }

            if (!isPlainText)
            {
                _ctx.Output.AppendLine(kTagParaEnd);
            }
        }

        private static readonly string[] _endOfLineSeparators = new string[] { "\r\n", "\r", "\n" };
        /// <summary>
        /// These characters trigger encoding; text without any of them takes the fast paths.
        /// </summary>
        private static readonly char[] _charactersToEncode = new char[] { '<', '>', '\\' };
        private const string kTagCellEnd = "\u0002</td>\u0001";
        private const string kTagDivEnd = "\u0002</div>\u0001";
        private const string kTagItemEnd = "\u0002</li>\u0001";
        private const string kTagListEnd = "\u0002</ul>\u0001";
        private const string kTagParaEnd = "\u0002</p>\u0001";
        private const string kTagRowEnd = "\u0002</tr>\u0001";
        private const string kTagTableEnd = "\u0002</table>\u0001";
        private const string kTagTBodyEnd = "\u0002</tbody>\u0001";
    }
}
