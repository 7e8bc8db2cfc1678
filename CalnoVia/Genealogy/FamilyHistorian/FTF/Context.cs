using System;
using System.Collections.Generic;
using System.Text;

namespace CalnoVia.Genealogy.FamilyHistorian.FTF
{
    /// <summary>
    /// Conversion state shared by one FtfConverter. Output is never cleared here, so it lasts for
    /// the converter's lifetime; FtfNoteTextConverter creates a new converter for each element.
    /// </summary>
    sealed class Context
    {
        private readonly StringBuilder _output;
        private readonly InlineState _defaultState;
        private readonly RtClasses _rtClasses;

        public Context(RtClasses rtClasses)
        {
            _output = new StringBuilder();
            _defaultState = new InlineState();
            CurrentState = new InlineState();
            _rtClasses = rtClasses;
        }

        /// <summary>
        /// Retrieves whether or not all lines have been processed
        /// </summary>
        public bool Done => (LineNumber >= (Lines?.Count ?? 0));

        /// <summary>
        /// Gets or sets the current <see cref="InlineState"/>
        /// </summary>
        public InlineState CurrentState
        {
            get; internal set;
        }

        /// <summary>
        /// Gets the default <see cref="InlineState"/>
        /// </summary>
        public InlineState DefaultState
        {
            get => _defaultState;
        }

        /// <summary>
        /// Gets or sets the zero-based index of the current line
        /// </summary>
        public int LineNumber
        {
            get; internal set;
        }

        /// <summary>
        /// Gets or sets the <see cref="List{string}"/> containing all lines in the note
        /// </summary>
        public System.Collections.Generic.List<string> Lines
        {
            get; internal set;
        }

        /// <summary>
        /// Gets or sets whether the list tag is open
        /// </summary>
        public bool ListOpen
        {
            get; set;
        }

        /// <summary>
        /// Gets the output buffer
        /// </summary>
        public StringBuilder Output
        {
            get => _output;
        }

        /// <summary>
        /// Retrieves assigned runtime classes
        /// </summary>
        public RtClasses RtClasses
        {
            get => _rtClasses;
        }

        internal string GetNextLine()
        {
            // A null Lines counts as done, so this throws if no lines have been set.
            if (Done || Lines == null)
            {
                throw new InvalidOperationException("No line available");
            }
            // Returns the current line and then advances. GetRowContent steps LineNumber back by
            // one so the line that began a row is read again.
            return Lines[LineNumber++];
        }
    }
}
