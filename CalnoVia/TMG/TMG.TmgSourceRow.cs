/*
 * Describes one source row from an xBase table with seventeen column-bound properties at indexes 0
 * to 16, plus IXRN and Skip, which carry no XBaseColumn attribute and so map to no column.
 */
using System;
using System.Linq;
using XBaseReader;

namespace CalnoVia.TMG
{
    /// <summary>Defines a row from Source.DBF</summary>
    /// <remarks>This class must be public to be accessed by reflection.</remarks>
    public sealed class TmgSourceRow : IXBaseRowClass
    {
        #region Fields

        // External fields.

        [XBaseColumn(Field = "DSID", Index = 0)] public short DSID { get; private set; }
        /// <summary>
        /// ID is bound to MAJNUM; the REF_ID column is exposed separately as SourceID, so the two
        /// properties hold different columns.
        /// </summary>
        [XBaseColumn(Field = "MAJNUM", Index = 1)] public int ID { get; private set; }
        [XBaseColumn(Field = "REF_ID", Index = 2)] public int SourceID { get; private set; }
        [XBaseColumn(Field = "TITLE", Index = 3)] public string Title { get; private set; }
        /// <summary>
        /// TYPE is read as a short, a narrower integer than the other number columns except DSID.
        /// </summary>
        [XBaseColumn(Field = "TYPE", Index = 4)] public short SourceType { get; private set; }
        [XBaseColumn(Field = "TEXT", Index = 5)] public string Text { get; private set; }
        [XBaseColumn(Field = "INFO", Index = 6)] public string SubFields { get; private set; }
        /// <summary>
        /// FFORM, SFORM and BFORM are held as strings in Foot, Short and Bib respectively.
        /// </summary>
        [XBaseColumn(Field = "FFORM", Index = 7)] public string Foot { get; private set; }
        [XBaseColumn(Field = "SFORM", Index = 8)] public string Short { get; private set; }
        [XBaseColumn(Field = "BFORM", Index = 9)] public string Bib { get; private set; }
        [XBaseColumn(Field = "CUSTTYPE", Index = 10)] public int CustomTypeID { get; private set; }
        [XBaseColumn(Field = "SUBJECTID", Index = 11)] public int SubjectID { get; private set; }
        [XBaseColumn(Field = "COMPILERID", Index = 12)] public int CompilerID { get; private set; }
        [XBaseColumn(Field = "EDITORID", Index = 13)] public int EditorID { get; private set; }
        /// <summary>
        /// SPERNO and SPERNO2 are read as ints into AuthorID and RecipientID.
        /// </summary>
        [XBaseColumn(Field = "SPERNO", Index = 14)] public int AuthorID { get; private set; }
        [XBaseColumn(Field = "SPERNO2", Index = 15)] public int RecipientID { get; private set; }
        [XBaseColumn(Field = "ABBREV", Index = 16)] public string Abbreviation { get; private set; }

        // Internal fields.

        public int IXRN { get; private set; }
        public bool Skip { get; private set; }

        #endregion Fields
    }
}
