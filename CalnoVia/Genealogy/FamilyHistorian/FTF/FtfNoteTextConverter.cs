namespace CalnoVia.Genealogy.FamilyHistorian.FTF
{
    using CalnoVia.GEDCOM;
    using CalnoVia.Text;

    /// <summary>
    /// Provides <see cref="INoteTextConverter"/> implementation to
    /// convert FH FTF notes to HTML.
    ///
    /// Removes escape sequences and converts FH tags to equivalent HTML in the
    /// <see cref="GedElement.Value"/> property.
    /// </summary>
    class FtfNoteTextConverter : INoteTextConverter
    {
        private readonly RtClasses _rtClasses;

        public FtfNoteTextConverter() => _rtClasses = new RtClasses();

        /// <summary>
        /// Gets or sets the <see cref="ILinkResolver"/> implementation
        /// </summary>
        public ILinkResolver LinkResolver { get; set; }

        /// <summary>
        /// Gets the <see cref="RtClasses"/> used for conversion
        /// </summary>
        public RtClasses RtClasses { get => _rtClasses; }

        /// <summary>
        /// Converts only when _FMT is "1" or _LINK_I has a value. Without _FMT "1", the text is
        /// converted in plain-text mode. A new FtfConverter for each element keeps output from
        /// earlier elements out of this one.
        /// </summary>
        public void Convert(GedElement element)
        {
            var fmt = element.GetSingleChildValue("_FMT", true, "") == "1";
            var link_i = !element.GetSingleChildValue("_LINK_I", false, "").IsNullOrEmpty();
            if (fmt || link_i)
            {
                var converter = new FtfConverter(RtClasses);
                // Only an FtfLinkResolver is handed on, after being pointed at this element. With
                // any other resolver, cit and rec tags become placeholders.
                if (LinkResolver is FtfLinkResolver res)
                {
                    converter.LinkResolver = LinkResolver;
                    res.Element = element;
                }
                element.Value = converter.Convert(element.Value, !fmt);
            }
        }
    }
}
