using System.Text;

namespace CalnoVia.Utility
{
    /// <summary>
    /// Selects the layout of formatted parts, such as sort key, footnote or bibliography entry.
    /// </summary>
    public enum PartsFormatType { Normal, Sort, SortNoSurname, FullFootnote, ShortFootnote, Bibliography,
        // The template's output-name items; then flags that sources and citations combine.
        OutputName = Normal, Parts = 0x10, NoParens = 0x20, CitationOnly = 0x40, OmitNotes = 0x80,
        // Names other parts use for the values above.
        Default = Normal, Full = Normal, SortKey = Sort, Surname = SortNoSurname };
    public interface IPartsFormat
    {
        string Name { get; }
        string Format(INamedParts parts);
        string Format(INamedParts parts, PartsFormatType formatType);
        /// <summary>
        /// The builder overloads append to sb and return it.
        /// </summary>
        StringBuilder Format(StringBuilder sb, INamedParts parts);
        StringBuilder Format(StringBuilder sb, INamedParts parts, PartsFormatType formatType);
   }
}
