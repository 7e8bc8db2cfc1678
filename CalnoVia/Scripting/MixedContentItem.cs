/*
 * Represents one parsed piece of mixed content as a slice of the source string, given by start and
 * count, instead of a copied substring, along with its kind and the content name.
 */
namespace CalnoVia.Scripting
{
    using System.Text;

    public class MixedContentItem
    {
        #region Private Fields

        private readonly string mixedContent;

        private readonly int start;

        private readonly int count;

        #endregion Private Fields

        #region Public Constructors

        public MixedContentItem(string mixedContent, int start, int count, MixedContentItemType itemType, string name)
        {
            this.mixedContent = mixedContent;
            this.start = start;
            this.count = count;
            ItemType = itemType;
            Name = name;
        }

        #endregion Public Constructors

        #region Public Properties

        public MixedContentItemType ItemType { get; private set; }

        public string Name { get; private set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Copies the slice straight into sb with no intermediate string, and returns sb so calls
        /// can be chained.
        /// </summary>
        public StringBuilder AppendToStringBuilder(StringBuilder sb) => sb.Append(mixedContent, start, count);

        public override string ToString() => mixedContent.Substring(start, count);

        #endregion Public Methods
    }
}
