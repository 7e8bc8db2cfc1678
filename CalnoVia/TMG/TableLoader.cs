using CalnoVia.Utility;
using System.Reflection;
using System.Text;
using XBaseReader;

namespace CalnoVia.TMG
{
    internal static class TableLoader
    {
        static readonly ILogger log = LogManager.GetLogger(MethodInfo.GetCurrentMethod());

        /// <summary>
        /// Code pages must be registered before the 1252 encoding can be used.
        /// </summary>
        static TableLoader()
        {
#if NETCOREAPP
            // .NET Framework has the code pages built in; Mono fails on the provider's ANSI lookup.
            TextDecoder.RegisterCodePages();
#endif
        }
        internal static IIndexById<T> Load<T>(string dataFilePath)
            where T : class, IXBaseRowClass, new()
        {
            return Load<T>(dataFilePath, project: null, extraColumns: null);
        }
        internal static IIndexById<T> Load<T>(string dataFilePath, Project project)
            where T : class, IXBaseRowClass, new()
        {
            return Load<T>(dataFilePath, project, extraColumns: null);
        }
        internal static IIndexById<T> Load<T>(string dataFilePath, Project? project, IEnumerable<ClassColumn>? extraColumns)
            where T : class, IXBaseRowClass, new()
        {
            XBaseRecordFromClass<T>? record = null;
            int recordID = -1;
            try
            {
                using var table = new XBaseTable(dataFilePath, Encoding.GetEncoding(1252));
                var classTable = new SparseIndexById<T>();

                record = new XBaseRecordFromClass<T>(table, extraColumns)
                {
                    SkipDeleted = true,
                    UserObject = project
                };
                // Rows of another dataset than the project's are left out; dataset 0 is shared.
                var dsidProperty = project?.DSID > 0 ? typeof(T).GetProperty("DSID") : null;
                while (table.Read(record))
                {
                    if (dsidProperty is not null && System.Convert.ToInt32(dsidProperty.GetValue(record.Record)) is int dsid && dsid != 0 && dsid != project!.DSID)
                        continue;
                    recordID = record.Record.ID;
                    // Rows without their own ID, shown by -1, are numbered by load order starting
                    // at 1.
                    classTable.AddItem(record.Record, recordID != -1 ? recordID : classTable.Count + 1);
                }
                return classTable;
            }
            catch (Exception e)
            {
                // recordID is the last record read successfully, which locates the failing one as
                // the next.
                log.Error("Exception loading '{0}' record {1}: {2}", dataFilePath, recordID.ToString(), e.Message);
                throw;
            }
        }
    }
}
