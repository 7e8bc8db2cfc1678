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
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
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
                while (table.Read(record))
                {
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
