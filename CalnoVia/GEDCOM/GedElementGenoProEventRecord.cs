using CalnoVia.Genealogy;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a GenoPro event record, where the XRef of the gedLine
    /// is kept for the event.
    /// </summary>
    public class GedElementGenoProEventRecord : GedElementEvent {
        /// <summary>
        /// Keeps the record's own XRef so GedElementGenoProEvents can find this event later through
        /// OtherIndex.
        /// </summary>
        public override string XRef {
            get;
            set;
        } = string.Empty;

        public override void Loaded() {
            base.Loaded();
            // Only top-level records are indexed. Nested copies are not indexed.
            if (Level <= 1) {
                Root.OtherIndex.AddRecord(this);
            }
        }

        /// <summary>
        /// Copies properties from the supplied GEDCOM gedLine.
        /// Extends the base method.
        /// </summary>
        /// <param name="gedLine">The GEDCOM gedLine to be parsed.</param>
        public override void CopyProperties(GedLine gedLine) {
            base.CopyProperties(gedLine);
            XRef = gedLine.XRef;
        }
    }

    /// <summary>
    /// A GedElement corresponding to a GenoPro occupation custom fact.
    /// </summary>
    public class GedElementGenoProOccupation : GedElementGenoProEventRecord {
        public override void Loaded() {
            // The value is set before base.Loaded so the event is built with the TITL text as its
            // value.
            val = GetSingleChildValue("TITL", true, "");
            base.Loaded();
        }
    }

    /// <summary>
    /// A GedElement corresponding to a GenoPro education custom fact.
    /// </summary>
    public class GedElementGenoProEducation : GedElementGenoProEventRecord {
        public override void Loaded() {
            // As with occupation, the INSTITUTION child becomes the event value before the base
            // load.
            val = GetSingleChildValue("INSTITUTION", true, "");
            base.Loaded();
        }
    }
}
