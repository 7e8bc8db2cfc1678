/*
 * Splits text that mixes literal text with <% %> script blocks into typed items once, at
 * construction, by running a fresh MixedContentParser. Callers then enumerate those items in
 * source order, or dump them as debug text with one line per item.
 */
namespace CalnoVia.Scripting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    public class MixedContent : IEnumerable<MixedContentItem>
    {
        #region Public Constructors

        public MixedContent(string mixedContentText, string name)
        {
            this.mixedContentText = mixedContentText;
            this.name = name;
            var mixedContentParser = new MixedContentParser();
            // A new parser per instance matters because Parse hands back its own internal list,
            // which another Parse on that same parser would clear.
            items = mixedContentParser.Parse(mixedContentText, name);
        }

        #endregion Public Constructors

        #region Public Methods

        public IEnumerator<MixedContentItem> GetEnumerator() => items.GetEnumerator();

        public string GetItemDetails()
        {
            var sb = new StringBuilder();
            foreach (var item in items)
            {
                // Type names are padded to at least 7 characters, and the platform newline is
                // written as the four characters \r\n, so each item stays on one line.
                sb.AppendFormat("{0} item: '{1}'", item.ItemType.ToString().PadRight(7), item.ToString().Replace(Environment.NewLine, "\\r\\n")).AppendLine();
            }

            return sb.ToString();
        }

        #endregion Public Methods

        #region Private Fields

        private readonly string mixedContentText;

        private readonly List<MixedContentItem> items;

        private readonly string name;
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #endregion Private Fields
    }
}
