using System;


namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A set of lines (ADDR and followups) that may be preceded by an ADDR tag that has the addressee's name.
    /// The ADDR may be part of a FILE, OBJE, REPO, REFN, RIN, SOUR or SUBM tag.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("GedElementAddress {Tag,nq} {val,nq}")]
    public class GedElementAddress : GedElementLocation
    {
        /// <summary>
        /// Invoked in GEDCOM post-load processing.
        /// </summary>
        public override void Loaded ()
        {
            // The raw value is split into lines only when no named parts were loaded, or when the
            // only part is a note.
            if (parts.Count == 0)
            {
                LoadAddressText ();
            }
            else if (parts.Count == 1 && !string.IsNullOrEmpty (parts ["NOTE"]))
            {
                LoadAddressText ();
            }

            // These run after the text split so they see the parts it adds.
            EventPlaceIndex = GetPlaceIndex ();
            GetID ();
            GetMapLatLong ();
            GetNoteParts ();
        }

        /// <summary>
        /// If the address appears to have four lines, it is parsed as an addressee, then three address lines.
        /// Otherwise the address is put into successive lines.
        /// </summary>
        protected virtual void LoadAddressText ()
        {
            var   addressLines = val.Split (Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            int   n            = addressLines.Length;
            // Fewer than four lines are taken as address lines only; no addressee is assumed.
            if (n < 4)
            {
                if (n > 0)
                    parts["Address1"] = addressLines[0];
                if (n > 1)
                    parts["Address2"] = addressLines[1];
                if (n > 2)
                    parts["Address3"] = addressLines[2];
            }
            else
            {
                // With four or more lines the first is the addressee and lines after the fourth
                // are dropped.
                parts["Addressee"] = addressLines[0];
                parts["Address1"]  = addressLines[1];
                parts["Address2"]  = addressLines[2];
                parts["Address3"]  = addressLines[3];
            }
        }
    }
}
