/*
 * Describes one citation row read from an xBase table; each property carrying XBaseColumn is bound
 * to the named column at its Index, and the properties without it map to no column.
 */
using System;
using XBaseReader;

namespace CalnoVia.TMG
{
    public sealed class TmgCitationRow : IXBaseRowClass
    {
        #region Fields

        // External fields.

        [XBaseColumn(Field = "DSID", Index = 0)] public short DSID { get; private set; }
        /// <summary>
        /// STYPE is read into a single char, while the other text columns here are strings.
        /// </summary>
        [XBaseColumn(Field = "STYPE", Index = 1)] public char ReferrerCode { get; private set; }
        [XBaseColumn(Field = "REFREC", Index = 2)] public int ReferrerID { get; private set; }
        [XBaseColumn(Field = "MAJSOURCE", Index = 3)] public int SourceID { get; private set; }
        [XBaseColumn(Field = "SUBSOURCE", Index = 4)] public string CitationDetail { get; private set; }
        [XBaseColumn(Field = "SEQUENCE", Index = 5)] public short Sequence { get; private set; }
        [XBaseColumn(Field = "CITMEMO", Index = 6)] public string CitationMemo { get; private set; }
        [XBaseColumn(Field = "EXCLUDE", Index = 7)] public bool Exclude { get; private set; }
        /// <summary>
        /// The row's ID is taken from RECNO at index 8.
        /// </summary>
        [XBaseColumn(Field = "RECNO", Index = 8)] public int ID { get; private set; }
        [XBaseColumn(Field = "CITREF", Index = 9)] public string CitationReference { get; private set; }

        // Internal fields.

        public int IXRN { get; private set; }
        public bool Skip { get; private set; }

        #endregion Fields
    }
}
