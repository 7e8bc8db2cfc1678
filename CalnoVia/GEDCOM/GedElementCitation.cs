using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// Processes a a SOUR tagged element which may be a child element or a element supposedly tagging an event.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("GedElementCitation {Tag,nq} {val,nq}")]
    public class GedElementCitation : GedElement, IHasNamedParts
    {
        /// <summary>
        /// Initializes the element with an empty <see cref="NamedParts"/> object to store label-value pairs.
        /// </summary>
        public GedElementCitation()
        {
            // Parts is never null, so listing and Loaded can use it without checks.
            Parts = new NamedParts();
        }

        /// <summary>
        /// Initializes the element with partially supplied model values.
        /// Adds an empty <see cref="NamedParts"/> object to store label-value pairs.
        /// </summary>
        public GedElementCitation (GedElement parent, string value)
            : this()
        {
            Parent = parent;
            LineNumber = parent.LineNumber;
            Level      = (sbyte) (parent.Level + 1);
            tag        = SourceElement;
            val        = value;
        }

        /// <summary>
        /// An object to store name-value pairs of this citation.
        /// </summary>
        public INamedParts Parts { get; private set; }

        /// <summary>
        /// Invoked in GEDCOM post-load processing.
        /// </summary>
        public override void Loaded ()
        {
            base.Loaded ();
            // A text value rather than a pointer is kept as the citation title.
            if (val.Length > 0 && !this.ValueIsPointer ())
            {
                Parts [CitationValuePartName] = val;
            }

            // A citation loaded under a continuation line is lifted to the element that the
            // continuation extends, since the continuation itself is not kept.
            if (Parent.Tag.EqualsIgnoreCase ("CONT") || Parent.Tag.EqualsIgnoreCase ("CONC"))
            {
                MoveChild (this, Parent, Parent.Parent);
            }
        }

        /// <summary>
        /// Where valid, points to the record being referenced.
        /// </summary>
        public override GedElement XRefRecord{ get; set; }

        /// <summary>
        /// Resolves the record being referenced when the value is a pointer.
        /// </summary>
        public override void ResolveRecordPointer()
        {
            if (this.ValueIsPointer ())
            {
                // Only pointer values are looked up in the source index.
                XRefRecord = Root.SourceIndex.GetRecord (this);
            }
        }

        protected override void WriteListingEntry(System.Text.StringBuilder sb, int depth)
        {
            base.WriteListingEntry(sb, depth);
            Parts.Show (sb).AppendLine ();
        }
    }
}
