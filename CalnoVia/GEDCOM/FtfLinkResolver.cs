/*
 * Resolves link markers in note text into bracketed tokens. GetLink takes a tag name and its
 * parameters, and the first parameter must parse as an integer index. A "cit" tag selects the nth
 * SOUR child of Element. Any other tag looks for a "_LINK_" child of Element whose _LKID value
 * equals that index; person and source links become "[PERSON:n:text]" or "[SOURCE:n:text]" tokens.
 * Element must be set before GetLink is called, and the citation counter keeps its value across
 * calls on the same instance.
 */
using System;
using System.Collections.Generic;
using CalnoVia.Genealogy.FamilyHistorian.FTF;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    internal class FtfLinkResolver : ILinkResolver {
        /// <summary>
        /// The element whose children are searched. When it is null, citations resolve to an empty
        /// string and record links fall back to the second parameter, if there is one.
        /// </summary>
        public GedElement? Element {
            get;
            internal set;
        }

        /// <summary>
        /// Counts embedded-citation requests on this instance. The returned "[LCIT:n]" token shows
        /// this running count, not the requested index.
        /// </summary>
        private int _embeddedCitations = 0;

        public string GetLink(string tagName, IList<string> parms) {
            if (!int.TryParse(parms[0], out int linkIndex)) {
                return string.Empty;
            }
            // Only the exact, case-sensitive name "cit" is treated as an embedded citation; every
            // other tag is resolved as a record link.
            if (tagName.Equals("cit")) {
                return EmbeddedCitation(linkIndex);
            }
            return GetLinkToRecord(linkIndex, parms);
        }

        private string EmbeddedCitation(int index) {
            if (Element != null) {
                // The counter goes up on every attempt, even one that finds no citation. Index is
                // 1-based.
                _embeddedCitations++;
                List<GedElement> children = Element.GetChildren("SOUR");
                // Example: index 2 with three SOUR children uses children[1] and stores "2" under
                // "@LCIT" on it. If this is the fourth request, the token is "[LCIT:4]".
                if (index >= 1 && index <= children.Count) {
                    if (children[index - 1] is GedElementCitation citation) {
                        citation.Parts["@LCIT"] = index.ToString();
                        return "[LCIT:" + _embeddedCitations.ToString() + "]";
                    }
                }
            }
            return string.Empty;
        }

        private string GetLinkToRecord(int index, IList<string> parms) {
            GedElement? element = GetLinkElement(index);
            if (element == null) {
                // When no matching link record exists, the second parameter, if given, is returned
                // as plain text.
                if (parms.Count > 1) {
                    return parms[1];
                }
                return string.Empty;
            }
            string pointer = element.GetPointerFromValue();
            // A pointer needs at least a type letter plus one digit, so anything shorter yields
            // nothing.
            if (pointer.Length < 2) {
                return string.Empty;
            }
            // Link tags other than _LINK_I and _LINK_S keep only their display text.
            return element.Tag switch {
                "_LINK_I" => LinkToPerson(pointer, parms),
                "_LINK_S" => LinkToSource(pointer, parms),
                _ => LinkTextOnly(parms),
            };
        }

        private GedElement? GetLinkElement(int index) {
            if (Element?.Children != null) {
                List<GedElement> children = Element.Children;
                for (int i = 0; i < children.Count; i++) {
                    GedElement child = children[i];
                    // Compares the _LKID text with the decimal form of the index, so "07" does not
                    // match index 7. The first matching child wins.
                    if (child.Tag.StartsWith("_LINK_") && child.GetSingleChildValue("_LKID", false, "").Equals(index.ToString())) {
                        return child;
                    }
                }
            }
            return null;
        }

        private static string LinkTextOnly(IList<string> parms) {
            if (parms.Count < 2) {
                return string.Empty;
            }
            return parms[1];
        }

        private static string LinkToPerson(string pointer, IList<string> parms) {
            if (parms.Count < 2) {
                return string.Empty;
            }
            if (pointer[0] != 'I' && pointer[0] != 'i') {
                return string.Empty;
            }
            if (!int.TryParse(pointer.AsSpan(1), out int linkedIndex)) {
                return string.Empty;
            }
            var sb = StringBuilderPool.Get();
            try {
                _ = sb.Append("[PERSON:").Append(linkedIndex);
                _ = sb.Append(':').Append(parms[1].Replace(":", "\\:")).Append(']');
                return sb.ToString();
            } finally {
                StringBuilderPool.Return(sb);
            }
        }

        private static string LinkToSource(string pointer, IList<string> parms) {
            if (parms.Count < 2) {
                return string.Empty;
            }
            // Same shape as LinkToPerson, but the pointer must begin with S or s. "S3" with text
            // "Census" gives "[SOURCE:3:Census]".
            if (pointer[0] != 'S' && pointer[0] != 's') {
                return string.Empty;
            }
            if (!int.TryParse(pointer.AsSpan(1), out int linkedIndex)) {
                return string.Empty;
            }
            var sb = StringBuilderPool.Get();
            try {
                _ = sb.Append("[SOURCE:").Append(linkedIndex);
                _ = sb.Append(':').Append(parms[1].Replace(":", "\\:")).Append(']');
                return sb.ToString();
            } finally {
                StringBuilderPool.Return(sb);
            }
        }
    }
}
