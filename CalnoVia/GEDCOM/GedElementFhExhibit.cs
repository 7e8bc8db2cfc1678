/*
 * Adjusts exhibit elements during loading. A _NOTA child is retagged as the caption when _CAPT is
 * "Y", and an _AREA value is handed to image exhibits as crop indices. When record pointers are
 * resolved, _KEYS values containing "Exhibit" apply page keywords to the exhibit, first from the
 * referenced record and then from this element.
 */
using System;
using System.Diagnostics;
using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a record exhibit.
    /// </summary>
    [DebuggerDisplay("GedElementFhExhibit {Tag,nq} {val,nq}")]
    public class GedElementFhExhibit : GedElementExhibit {
        public override void Loaded() {
            GedElement nota = GetSingleChild("_NOTA");
            string caption = GetSingleChildValue("_CAPT", true, "");
            // The caption flag is compared case-insensitively, and the retag happens before
            // base.Loaded runs.
            if (nota != null && (caption.EqualsIgnoreCase("Y"))) {
                nota.Tag = kTagCaption;
            }
            base.Loaded();
        }

        protected override Exhibit LoadExhibit(Exhibit parentExhibit) {
            // The crop text is read before the base builds the exhibit. An empty value leaves the
            // crop alone, and non-image exhibits ignore it.
            string crop = GetSingleChildValue("_AREA", false, "");
            _exhibit = base.LoadExhibit(parentExhibit);
            SetCropIndices(_exhibit, crop);
            return _exhibit;
        }

        private static void SetCropIndices(Exhibit exhibit, string crop) {
            if (crop.IsNullOrEmpty()) {
                return;
            }
            if (exhibit is ImageExhibit imageExhibit) {
                imageExhibit.ParseCropIndices(crop.AsSpan());
            }
        }

        public override void ResolveRecordPointer() {
            base.ResolveRecordPointer();
            if (XRefRecord is GedElementExhibit xExhibit) {
                SetExhibitPageFromKeywords(Exhibit, xExhibit);
            }
            SetExhibitPageFromKeywords(Exhibit, this);
        }

        private static void SetExhibitPageFromKeywords(Exhibit exhibit, GedElementExhibit gedExhibit) {
            string keys = gedExhibit.GetSingleChildValue("_KEYS", false, "");
            // The whole _KEYS value must contain "Exhibit" in any case. Each untrimmed
            // comma-separated item is then applied, so "Exhibit,p2" gives two calls.
            if (!keys.ContainsIgnoreCase("Exhibit")) {
                return;
            }
            string[] items = keys.Split(",");
            for (int i = 0; i < items.Length; i++) {
                exhibit.ApplyPageKeyword(items[i]);
            }
        }
    }
}
