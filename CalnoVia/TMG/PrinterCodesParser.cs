/*
 * Rewrites TMG bracketed printer codes into the formatter's own markup before the base Parser sees
 * a template. A static table maps codes to replacement text: HTML tags escaped with backslashes,
 * hide markers, and link or geo codes. ReplaceCodes scans a template one character at a time and
 * collects each bracket group. It then emits the group's table replacement, a special conversion
 * for citations, new lines, color, size and page links, or the group unchanged. ReplaceCode and
 * ResetReplacementCodes change this shared table for every parser instance.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Text.RegularExpressions;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;

namespace CalnoVia.TMG;

public sealed partial class PrinterCodesParser : Parser {
    /// <summary>
    /// A single table shared by all instances, built by ResetReplacementCodes; keys are compared
    /// ignoring case.
    /// </summary>
    private static Dictionary<string, string> replacementCodes;

    static PrinterCodesParser() {
        ResetReplacementCodes();
    }

    public PrinterCodesParser(): base() {
        // Starts from an empty map in which '[' and ']' become the bracket tokens, with backslash
        // as the escape character.
        tokenTypeByChar = new Dictionary<char, TokenType>();
        SetTokenCharacter('[', TokenType.BracketOpen);
        SetTokenCharacter(']', TokenType.BracketClose);
        escapeCharacter = '\\';
        SetSymbolCharacters();
        // Adds codes for the current application code; once those codes are in the table, later
        // instances add nothing.
        AddApplicationCodes(ApplicationInformation.ApplicationCode);
    }

    [MemberNotNull(nameof(replacementCodes))]
    public static void ResetReplacementCodes() {
        replacementCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
            { "[BOLD:]", @"\<strong\>"},
            { "[:BOLD]", @"\</strong\>" + "\u0003"},
            { "[CENTER:]", @"\<div class=""gs-center""\>"},
            { "[:CENTER]", @"\</div\>" },
            { "[:COLOR]", string.Empty },
            { "[:CR:]", "\u0002" + @"\<br/\>" + "\u0001"},
            { "[EMAIL:]", "[EMAIL:"},
            { "[:EMAIL]", "]" + "\u0003"},
            { "[GEO-PLACE:]", "[GEO-PLACE:"},
            { "[:GEO-PLACE]", "]" },
            { "[HID:]", "[HIDB]"},
            { "[:HID]", "[HIDE]"},
            { "[INDEX:]", "[HIDB]"},
            { "[:INDEX]", "[HIDE]"},
            { "[ITAL:]", @"\<em\>"},
            { "[:ITAL]", @"\</em\>" + "\u0003"},
            { "[LIND:]", @"\<div class=""gs-indent""\>"},
            { "[:LIND]", "\u0002" + @"\</div\>" + "\u0001"},
            { "[:NB:]",  "\u0002" + "&nbsp;" + "\u0001"},
            { "[:NO-PLACE-MAP-LINK:]", "[GEO-PLACE:N]"},
            { "[:PLACE-MAP-LINK:]", "[GEO-PLACE:Y]"},
            { "[:SIZE]", string.Empty},
            { "[SCAP:]", @"\<span class=""gs-sc""\>"},
            { "[:SCAP]", @"\</span\>" },
            { "[SUB:]", "\u0002" + @"\<sub\>"},
            { "[:SUB]", @"\</sub\>" + "\u0001" },
            { "[SUP:]", "\u0002" + @"\<sup\>"},
            { "[:SUP]", @"\</sup\>" + "\u0001" },
            { "[:TAB:]", "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;" },
            { "[UND:]", @"\<u\>"},
            { "[:UND]", @"\</u\>" + "\u0003"},
            { "[URL:]", "[WEB:"},
            { "[:URL]", "]" + "\u0003"},
            { "[WEB:]", "[WEB:"},
            { "[:WEB]", "]" + "\u0003"},
        };
    }

    private static void AddApplicationCodes(string applicationCode) {
        // An empty code is rejected as well as a null one, both with ArgumentNullException.
        if (applicationCode.IsNullOrEmpty()) throw new ArgumentNullException(nameof(applicationCode));
        string ssLink = "[" + applicationCode + ":]";
        // The check uses only the "[code:]" key, which stands for the whole set of codes below.
        // Note that "[code:]" maps to [HIDE] and "[:code]" to [HIDB], the reverse order of the
        // "-HID" pair.
        if (replacementCodes.ContainsKey(ssLink)) {
            return;
        }
        replacementCodes.Add("[SS:]", "[HIDE]");
        replacementCodes.Add("[:SS]", "[HIDB]");
        replacementCodes.Add("[SS-HID:]", "[HIDB]");
        replacementCodes.Add("[:SS-HID]", "[HIDE]");
        replacementCodes.Add(ssLink, "[HIDE]");
        replacementCodes.Add("[:" + applicationCode + "]", "[HIDB]");
        replacementCodes.Add("[" + applicationCode + "-HID:]", "[HIDB]");
        replacementCodes.Add("[:" + applicationCode + "-HID]", "[HIDE]");
    }

    protected override string AdjustTemplate(string template) {
        // Sends the base parser's template adjustment through the TMG conversion, with spaces not
        // allowed inside groups.
        return AdjustTmgTemplate(template);
    }

    public static string AdjustTmgTemplate(string template) {
        template = ReplaceNewLines(template);
        return ReplaceCodes(template, false);
    }

    /// <summary>
    /// This overload lets the caller allow spaces inside bracket groups; otherwise it matches the
    /// one above.
    /// </summary>
    public static string AdjustTmgTemplate(string template, bool allowSpacesInVariables) {
        template = ReplaceNewLines(template);
        return ReplaceCodes(template, allowSpacesInVariables);
    }

    private static string ReplaceNewLines(string template) {
        // template text might have \r\n characters for new line character codes. Replace these.
        if (template.Contains("\r\n")) {
            // Each CRLF becomes an [NL] group, which ReplaceCodes then handles like any other
            // bracket group.
            template = template.Replace("\r\n", "[NL]");
        }
        return template;
    }

    private static string ReplaceCodes(string template, bool allowSpacesInVariables) {
        // A template without '[' needs no code conversion and is returned as it is.
        if (template.IndexOf('[') == -1) {
            return template;
        }
        var sbOutput = StringBuilderPool.Get();
        var sbBetweenBrackets = StringBuilderPool.Get();
        try {
            // bracketCount stays at 0 or 1, since a second '[' flushes the open group. changes
            // decides whether the rebuilt text replaces the template. citations counts how many
            // [CIT:] groups are open.
            int bracketCount = 0;
            int changes = 0;
            int citations = 0;
            for (int i = 0; i < template.Length; i++) {
                char c = template[i];
                switch (c) {
                    case '\\': {
                            // A backslash and the character after it are copied together, so an
                            // escaped bracket never opens or closes a group.
                            StringBuilder sb = (bracketCount > 0 ? sbBetweenBrackets : sbOutput);
                            sb.Append(c);
                            if (i < template.Length - 1) {
                                i++;
                                sb.Append(template[i]);
                            }
                        }
                        break;
                    case '[':
                        if (bracketCount == 0) {
                            bracketCount++;
                            sbBetweenBrackets.Append(c);
                        }
                        else {
                            // A '[' inside an open group writes the unfinished group out escaped,
                            // as literal text, and starts a new group. Example: "[a[B]" emits
                            // "\[a" and then handles "[B]".
                            sbOutput.Append('\\');
                            sbOutput.Append(sbBetweenBrackets);
                            sbBetweenBrackets.Length = 0;
                            sbBetweenBrackets.Append(c);
                        }
                        break;
                    case ']':
                        if (bracketCount == 0) {
                            // A stray ']' is escaped; counting it as a change makes the escaped
                            // output win.
                            sbOutput.Append("\\]");
                            changes++;
                        }
                        else {
                            bracketCount--;
                            sbBetweenBrackets.Append(c);
                            if (bracketCount == 0) {
                                string betweenBrackets = sbBetweenBrackets.ToString();
                                sbBetweenBrackets.Length = 0;
                                // The table is checked first, so a table entry overrides the
                                // special cases below.
                                if (replacementCodes.TryGetValue(betweenBrackets, out string? value)) {
                                    sbOutput.Append(value);
                                    changes++;
                                    break;
                                }
                                // An [NL] (exact case) becomes an HTML break while a citation is
                                // open, and stays [NL] outside one.
                                if (betweenBrackets.Equals("[NL]")) {
                                    if (citations == 0) {
                                        sbOutput.Append("[NL]");
                                    }
                                    else {
                                        sbOutput.Append(value: @"\<br/\>");
                                        changes++;
                                    }
                                    break;
                                }
                                if (betweenBrackets.EqualsIgnoreCase("[CIT:]")) {
                                    // Opens "[CIT:TMG:" without a closing bracket; the text up to
                                    // [:CIT] becomes its parameters, and [:CIT] adds the ']'.
                                    sbOutput.Append("[CIT:TMG:");
                                    changes++;
                                    citations++;
                                    break;
                                }
                                if (betweenBrackets.EqualsIgnoreCase("[:CIT]")) {
                                    sbOutput.Append(']');
                                    changes ++;
                                    citations--;
                                    break;
                                }
                                // The color group is dropped; its [:COLOR] closer maps to empty
                                // text in the table.
                                if (betweenBrackets.StartsWithIgnoreCase("[COLOR:")) {
                                    changes++;
                                    break;
                                }
                                if (betweenBrackets.StartsWithIgnoreCase("[SIZE:")) {
                                    // The group is dropped and the text up to the next unescaped
                                    // ';' is skipped as well. The loop's i++ then steps over the
                                    // ';' itself. Example: "[SIZE:]10;Big[:SIZE]" yields "Big".
                                    i = AdvanceToCharacter(template, i, ';');
                                    changes++;
                                    break;
                                }
                                if (betweenBrackets.Contains("PAGEHREF:", StringComparison.OrdinalIgnoreCase) ||
                                    betweenBrackets.Contains("PAGELINK:", StringComparison.OrdinalIgnoreCase)) {
                                    int blockEnd = i;
                                    int changesBefore = changes;
                                    (i, changes) = ConvertPageCodes(template, i - betweenBrackets.Length + 1, changes, sbOutput);
                                    // When no page form matched, i is restored and the group is
                                    // written out unchanged.
                                    if (changes == changesBefore) {
                                        i = blockEnd;
                                        sbOutput.Append(betweenBrackets);
                                    }
                                    break;
                                }
                                sbOutput.Append(betweenBrackets);
                            }
                        }
                        break;
                    default:
                        if (bracketCount > 0) {
                            sbBetweenBrackets.Append(c);
                            // A space ends the group as a failed code unless spaces are allowed or
                            // the group is one of the link or citation kinds. For those kinds, the
                            // rest of the group up to the next unescaped ']' is copied in at once.
                            if (!allowSpacesInVariables && c == ' ') {
                                if (sbBetweenBrackets.StartsWithIgnoreCase("[COLOR:") ||
                                    sbBetweenBrackets.StartsWithIgnoreCase("[ALINK:") ||
                                    sbBetweenBrackets.StartsWithIgnoreCase("[CIT:TMG:") ||
                                    sbBetweenBrackets.StartsWithIgnoreCase("[EMAIL:") ||
                                    sbBetweenBrackets.StartsWithIgnoreCase("[PERSON:") ||
                                    sbBetweenBrackets.StartsWithIgnoreCase("[WEB:")) {
                                    // [ALINK:] [CIT:TMG:] [COLOR:] [EMAIL:] [PERSON:] [WEB:]
                                    int after = AdvanceToCharacter(template, i, ']') - 1;
                                    // after is the last character before that ']', and the ']'
                                    // then closes the group on the next pass. If ']' directly
                                    // follows the space, nothing is copied.
                                    if (after > i) {
                                        sbBetweenBrackets.Append(template.AsSpan(start: i + 1, after - i));
                                        i = after;
                                    }
                                }
                                else { // write out a failed format block to show the error
                                    // The failed group is written out escaped and the scan goes
                                    // back to plain text.
                                    sbOutput.Append('\\');
                                    sbOutput.Append(sbBetweenBrackets);
                                    sbBetweenBrackets.Length = 0;
                                    bracketCount = 0;
                                }
                            }
                        }
                        else { sbOutput.Append(c); }
                        break;
                }
            }
            if (bracketCount > 0) {
                // A group left open at the end of the template is written out escaped.
                sbOutput.Append('\\');
                sbOutput.Append(sbBetweenBrackets);
            }
            if (changes > 0) {
                template = sbOutput.ToString();
                // An adjacent [HIDB][HIDE] pair cancels out, and [HIDB][SS-L-LINKS][HIDE] is
                // reduced to a bare [SS-L-LINKS].
                if (template.IndexOf("[HIDB]") != -1) {
                    template = template.ReplaceIgnoreCase("[HIDB][SS-L-LINKS][HIDE]", "[SS-L-LINKS]");
                    template = template.Replace("[HIDB][HIDE]", "");
                }
            }
            return template;
        }
        finally {
            StringBuilderPool.Return(sbOutput);
            StringBuilderPool.Return(sbBetweenBrackets);
        }
    }

    /// <summary>
    /// \G anchors the match at the start index passed to Match, so it succeeds only when the code
    /// begins exactly there. The lazy group captures the text up to the first closer.
    /// </summary>
    private static readonly Regex pageLinkRe = new(@"\G\[pagelink:\](.*?)\[:pagelink\]", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    private static Regex PageLinkAndParametersRe() => pageLinkRe;

    private static readonly Regex pageHRefRe = new(@"\G\[pagehref:\](.*?)\[:pagehref\]", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    private static Regex PageHRefAndParametersRe() => pageHRefRe;

    /// <summary>
    /// Tries the four page forms in order and returns the index of the last consumed character, so
    /// that the caller's i++ moves past it. Example: "[PAGELINK:]12;x[:PAGELINK]" gives
    /// "[PERSON:12:x]", and with no ';' it gives "[PERSON:12]".
    /// </summary>
    private static (int newIndex, int newChanges) ConvertPageCodes(string template, int index, int changes, StringBuilder sbOutput) {
        Regex pageLinkAndParametersRe = PageLinkAndParametersRe();
        Regex pageHRefAndParametersRe = PageHRefAndParametersRe();
        Match match = pageLinkAndParametersRe.Match(template, index);
        if (match.Success) {
            sbOutput.Append("[PERSON:");
            var (first, rest, _) = match.Groups[1].Value.SplitAt(';', '\\');
            sbOutput.Append(first);
            if (rest.Length > 0) {
                sbOutput.Append(':').Append(rest);
            }
            sbOutput.Append(']');
            return (index + match.Length - 1, changes + 1);
        }
        if (string.Compare(template, index, "[:PAGELINK:]", 0, "[:PAGELINK:]".Length, StringComparison.OrdinalIgnoreCase) == 0) {
            sbOutput.Append("[PERSON]");
            return (index + "[:PAGELINK:]".Length - 1, changes + 1);
        }
        match = pageHRefAndParametersRe.Match(template, index);
        if (match.Success) {
            sbOutput.Append("[PERSON:H:NP:");
            sbOutput.Append(match.Groups[1].Value);
            sbOutput.Append(']');
            return (index + match.Length - 1, changes + 1);
        } else if (string.Compare(template, index, "[:PAGEHREF:]", 0, "[:PAGEHREF:]".Length, StringComparison.OrdinalIgnoreCase) == 0) {
            sbOutput.Append("[PERSON:H:NP]");
            return (index + "[:PAGEHREF:]".Length - 1, changes + 1);
        }
        // No form matched: changes comes back unchanged, which tells the caller to restore its
        // position.
        return (index + 1, changes);
    }

    /// <summary>
    /// Returns the index of the first delimiter at or after offset that is not directly preceded by
    /// a backslash, or s.Length if there is none.
    /// </summary>
    private static int AdvanceToCharacter(string s, int offset, char delimiter) {
        while (offset < s.Length) {
            if (s[offset] == delimiter) {
                if (offset <= 0 || s[offset - 1] != '\\') { // the delimiter can occur if it is escaped
                    break;
                }
                offset++;
            }
            else {
                offset++;
            }
        }
        return offset;
    }

    public static void ReplaceCode(string code, string value) {
        // Only codes already in the table can be replaced; unknown codes are ignored.
        if (!replacementCodes.ContainsKey(code)) { return; }
        // Adds the same control characters that the default table has for these codes.
        switch (code.ToUpper()) {
            case "[:BOLD]":
            case "[:ITAL]":
            case "[:UND]":
                value += "\u0003";
                break;
            case "[:CR:]":
            case "[:NB:]":
                value = "\u0002" + value + "\u0001";
                break;
            case "[SUB:]":
            case "[SUP:]":
                value = "\u0002" + value;
                break;
            case "[:SUB]":
            case "[:SUP]":
                value += "\u0001";
                break;
        }
        // Example: "<b>" is stored as "\<b\>". Square brackets are escaped too, unless the whole
        // value is [HIDB] or [HIDE].
        value = value.Replace("<", "\\<");
        value = value.Replace(">", "\\>");
        if (!value.Equals("[HIDB]") && (!value.Equals("[HIDE]"))) {
            value = value.Replace("[", "\\[");
            value = value.Replace("]", "\\]");
        }
        // Remove and then Add replaces the entry in the shared table, which affects all parsers.
        replacementCodes.Remove(code);
        replacementCodes.Add(code, value);
    }

    public static bool ContainsCode(string code) {
        // The lookup ignores case, like every other use of the table.
        return replacementCodes.ContainsKey(code);
    }
}
