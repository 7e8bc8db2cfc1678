/*
 * Describes one tag type row from an xBase table, binding fourteen properties to columns at
 * indexes 0 to 13; IXRN and Skip have no XBaseColumn attribute and map to no column.
 */
using System;
using XBaseReader;

namespace CalnoVia.TMG
{
    public sealed class TmgTagTypeRow : IXBaseRowClass
    {
        #region Fields

        // External fields.

        [XBaseColumn(Field = "DSID", Index = 0)] public short DSID { get; private set; }
        [XBaseColumn(Field = "ACTIVE", Index = 1)] public bool ACTIVE { get; private set; }
        /// <summary>
        /// ID comes from ETYPENUM, and ORIGETYPE is kept as a separate int beside it.
        /// </summary>
        [XBaseColumn(Field = "ETYPENUM", Index = 2)] public int ID { get; private set; }
        [XBaseColumn(Field = "ORIGETYPE", Index = 3)] public int ORIGETYPE { get; private set; }
        /// <summary>
        /// The ADMIN column is exposed under the name GroupNumber.
        /// </summary>
        [XBaseColumn(Field = "ADMIN", Index = 4)] public int GroupNumber { get; private set; }
        [XBaseColumn(Field = "ETYPENAME", Index = 5)] public string Name { get; private set; }
        [XBaseColumn(Field = "GEDCOM_TAG", Index = 6)] public string GedcomTag { get; private set; }
        [XBaseColumn(Field = "TSENTENCE", Index = 7)] public string Sentences { get; private set; }
        [XBaseColumn(Field = "ABBREV", Index = 8)] public string ABBREV { get; private set; }
        /// <summary>
        /// WITDISP, PRINROLE and WITROLE are read as bools, as is ACTIVE.
        /// </summary>
        [XBaseColumn(Field = "WITDISP", Index = 9)] public bool WITDISP { get; private set; }
        [XBaseColumn(Field = "PASTTENSE", Index = 10)] public string PASTTENSE { get; private set; }
        [XBaseColumn(Field = "PRINROLE", Index = 11)] public bool PRINROLE { get; private set; }
        [XBaseColumn(Field = "WITROLE", Index = 12)] public bool WITROLE { get; private set; }
        /// <summary>
        /// PROPERTIES is kept as a single string, with no parsing in this class.
        /// </summary>
        [XBaseColumn(Field = "PROPERTIES", Index = 13)] public string Properties { get; private set; }

        // Internal fields.

        public int IXRN { get; private set; }     // Internal field.
        public bool Skip { get; private set; }     // Internal field.

        #endregion Fields
    }
}
