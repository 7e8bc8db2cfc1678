using System;
using System.Linq;
using XBaseReader;

namespace CalnoVia.TMG
{
    /// <summary>Defines a row from RepLink.DBF</summary>
    /// <remarks>This class must be public to be accessed by reflection.</remarks>
    public sealed class TmgRepositoryLinkRow : IXBaseRowClass
    {
        #region Fields

        // External fields.

        [XBaseColumn(Field = "DSID", Index = 0)] public short DSID { get; private set; }
        /// <summary>
        /// Each row links one source (MNUMBER) to one repository (RNUMBER); a source may have
        /// several links.
        /// </summary>
        [XBaseColumn(Field = "MNUMBER", Index = 1)] public int SourceID { get; private set; }
        [XBaseColumn(Field = "RNUMBER", Index = 2)] public int RepositoryID { get; private set; }
        [XBaseColumn(Field = "REFERENCE", Index = 3)] public string Reference { get; private set; }
        [XBaseColumn(Field = "PRIMARY", Index = 4)] public bool Primary { get; private set; }

        // Internal fields.

        public int IXRN { get; private set; }     // Internal field.
        /// <summary>
        /// The link table has no record-number column, so ID always returns -1 and must not be used
        /// as a key.
        /// </summary>
        public int ID { get => -1; }
        public bool Skip { get; private set; }     // Internal field.

        #endregion Fields
    }
}
