/*
 * Describes one repository row from an xBase table, binding each attributed property to a named
 * column by Index; the setters are private, so the values can be set only inside the class or by
 * reflection.
 */
using System;
using System.Linq;
using XBaseReader;

namespace CalnoVia.TMG
{
    /// <summary>Defines a row from Repositories.DBF</summary>
    /// <remarks>This class must be public to be accessed by reflection.</remarks>
    public sealed class TmgRepositoryRow : IXBaseRowClass
    {
        #region Fields

        // External fields.

        [XBaseColumn(Field = "DSID", Index = 0)] public short DSID { get; private set; }
        [XBaseColumn(Field = "NAME", Index = 1)] public string Name { get; private set; }
        [XBaseColumn(Field = "RECNO", Index = 2)] public int ID { get; private set; }
        [XBaseColumn(Field = "REF_ID", Index = 3)] public int REF_ID { get; private set; }
        /// <summary>
        /// The ADDRESS column is read as an int and exposed as PlaceID, not as text.
        /// </summary>
        [XBaseColumn(Field = "ADDRESS", Index = 4)] public int PlaceID { get; private set; }
        [XBaseColumn(Field = "RNOTE", Index = 5)] public string Note { get; private set; }
        [XBaseColumn(Field = "RPERNO", Index = 6)] public int RPERNO { get; private set; }

        // Internal fields.

        public int IXRN { get; private set; }
        public bool Skip { get; private set; }

        #endregion Fields
    }
}
