/*
 * Extracts source references embedded with a '®' marker in date, place and note text, and turns
 * them into citations. ReunionPcSourceParser splits text at the first marker into the remaining
 * text and a source id that ends at the next space. Date and place elements repeat this until no
 * marker is left and cite the nearest ancestor that is a tag type. Person elements merge all NOTE
 * children into the first one and cite that note. Citations point at "@S" + id + "@", and one with
 * an existing pointer is not added again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.GEDCOM
{
    [DebuggerDisplay("GedElementReunionPCDate {Tag,nq} {val,nq}")]
    public class GedElementReunionPCDate : GedElementDate {
        public override void Loaded() {
            ReunionPcSourceParser parser = new ReunionPcSourceParser();
            // Each pass removes one marker, so the loop ends once none remain. For "1900®12
            // approx", the text becomes "1900 approx" and source 12 is cited.
            while (parser.GetSourceFromText(val)) {
                val = parser.Text;
                parser.AddSourceToParent(this, parser.SourceId);
            }
            base.Loaded();
        }
    }

    [DebuggerDisplay("GedElementReunionPCPlace {Tag,nq} {val,nq}")]
    public class GedElementReunionPCPlace : GedElementPlace {
        public override void Loaded() {
            ReunionPcSourceParser parser = new ReunionPcSourceParser();
            while (parser.GetSourceFromText(val)) {
                val = parser.Text;
                parser.AddSourceToParent(this, parser.SourceId);
            }
            // Trimming comes after extraction because removing a marker can leave spaces; "London
            // ®5" ends as "London".
            val = val.Trim();
            base.Loaded();
        }
    }

    [DebuggerDisplay("GedElementReunionPcPerson {Tag,nq} {val,nq}")]
    public sealed class GedElementReunionPcPerson : GedElementPerson {
        public override void Loaded() {
            CombineNotes();
            base.Loaded();
        }

        private void CombineNotes() {
            if (Children == null) {
                return;
            }
            ReunionPcSourceParser parser = new ReunionPcSourceParser();
            List<GedElement> removed = new List<GedElement>();
            List<GedElement> notes = GetChildren("NOTE");
            if (notes.Count == 0) {
                return;
            }
            // Every NOTE child is cast to GedElementEvent. The first note receives all citations
            // and the combined text.
            GedElementEvent first = (GedElementEvent)notes[0];
            for (int i = 0; i < notes.Count; i++) {
                GedElementEvent note = (GedElementEvent)notes[i];
                string text = note.Value;
                while (parser.GetSourceFromText(text)) {
                    text = parser.Text;
                    parser.AddSourceToElement(first, parser.SourceId);
                }
                // Later notes are appended to the first with a newline between them. They are
                // collected and removed from the person only after the loop.
                if ((object)note != first) {
                    removed.Add(note);
                    first.Value += Environment.NewLine + text;
                }
                else {
                    first.Value = text;
                }
            }
            for (int i = 0; i < removed.Count; i++) {
                RemoveChild(removed[i], false);
            }
        }
    }

    [DebuggerDisplay("ReunionPcSourceParser {Tag,nq} {val,nq}")]
    public sealed class ReunionPcSourceParser {
        public string? SourceId {
            get;
            private set;
        }

        public string? Text {
            get;
            private set;
        }

        /// <summary>
        /// When this returns true, SourceId and Text are set. On false, both keep the values from
        /// the previous call.
        /// </summary>
        [MemberNotNullWhen(true, nameof(SourceId), nameof(Text))]
        public bool GetSourceFromText(string text) {
            int sepIndex = text.IndexOf('®');
            if (sepIndex == -1) {
                return false;
            }
            // Everything from the id's first space onward is added back to the text, so "a®7 b"
            // gives text "a b" and id "7". With no space, the id runs to the end.
            Text = text[..sepIndex];
            SourceId = text[(sepIndex + 1)..];
            int endOfIdIndex = SourceId.IndexOf(' ');
            if (endOfIdIndex != -1) {
                Text += SourceId[endOfIdIndex..];
                SourceId = SourceId[..endOfIdIndex];
            }
            return true;
        }

        public void AddSourceToParent(GedElement element, string sourceId) {
            GedElement parent = element.Parent;
            // Walks up until IsTagType is true. If no ancestor qualifies, no citation is added.
            while (parent != null && !parent.IsTagType()) {
                parent = parent.Parent;
            }
            if (parent != null) {
                AddSourceToElement(parent, sourceId);
            }
        }

        public void AddSourceToElement(GedElement element, string sourceId) {
            // The id is wrapped as a pointer, so "12" becomes "@S12@". An existing SOUR child with
            // exactly that value prevents a second one.
            string xrefSource = "@S" + sourceId + '@';
            if (SourceExists(element, xrefSource)) {
                return;
            }
            GedElementCitation source = new GedElementCitation(element, xrefSource);
            source.Loaded();
            element.AddChild(source);
        }

        private static bool SourceExists(GedElement element, string xref) {
            if (element.Children == null) {
                return false;
            }
            for (int i = 0; i < element.Children.Count; i++) {
                var child = element.Children[i];
                if (child.Tag == "SOUR" && child.Value == xref) {
                    return true;
                }
            }
            return false;
        }
    }
}
