using System.Text;

namespace CalnoVia.Utility
{
    /// <summary>
    /// Selects the layout of formatted parts, such as sort key, footnote or bibliography entry.
    /// </summary>
    public enum PartsFormatType { Normal, Sort, SortNoSurname, FullFootnote, ShortFootnote, Bibliography };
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
