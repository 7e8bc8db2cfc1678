/*
 * Writes one dBASE table with DbfWriter and reads it back through XBaseTable and
 * XBaseRecordFromClass into Row objects. It checks every field type in the spec, multi-line memo
 * text, an extra column, the skipping of deleted records, and how blank values come back. Row maps
 * columns through XBaseColumn attributes, while the listed ClassColumn routes FLAG1 to
 * SetExtraColumn.
 */
using XBaseReader;
using Xunit;

namespace CalnoVia.Tests.TMG;

public class XBaseReaderTests
{
    /// <summary>
    /// The setters are private and are filled by the reader; IXRN and Skip carry no XBaseColumn
    /// attribute.
    /// </summary>
    public sealed class Row : IXBaseRowClass, IXBaseExtraColumns
    {
        /// <summary>
        /// Record number in the file, counted from 1 and including deleted records, as the first
        /// row's 1 and the last row's 3 show.
        /// </summary>
        public int IXRN { get; private set; }
        [XBaseColumn(Field = "NAME", Index = 0)] public string Name { get; private set; }
        [XBaseColumn(Field = "SEX", Index = 1)] public char Sex { get; private set; }
        /// <summary>
        /// Field is lower-case while the table's column is AMOUNT, yet the first row still reads
        /// 12.5.
        /// </summary>
        [XBaseColumn(Field = "amount", Index = 2)] public decimal Amount { get; private set; }
        [XBaseColumn(Field = "COUNT", Index = 3)] public short Count { get; private set; }
        [XBaseColumn(Field = "LIVING", Index = 4)] public bool Living { get; private set; }
        [XBaseColumn(Field = "BORN", Index = 5)] public DateTime? Born { get; private set; }
        [XBaseColumn(Field = "RECNO", Index = 6)] public int ID { get; private set; }
        [XBaseColumn(Field = "RATIO", Index = 7)] public double Ratio { get; private set; }
        [XBaseColumn(Field = "PRICE", Index = 8)] public decimal Price { get; private set; }
        [XBaseColumn(Field = "EDITED", Index = 9)] public DateTime? Edited { get; private set; }
        [XBaseColumn(Field = "NOTE", Index = 10)] public string Note { get; private set; }
        /// <summary>
        /// The table has no MISSING column; the last row gets an empty string for it.
        /// </summary>
        [XBaseColumn(Field = "MISSING", Index = 11)] public string Missing { get; private set; }
        public bool Skip { get; private set; }
        public Dictionary<string, string> Extra { get; } = [];
        /// <summary>
        /// Stores each extra column under its ClassColumn label, so FLAG1 ends up under "Flag one".
        /// </summary>
        public void SetExtraColumn(ClassColumn column, string value) => Extra[column.Label] = value;
    }

    [Fact]
    public void ReadsEachFieldTypeAndMemoIntoNewRows()
    {
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xbase-" + Guid.NewGuid().ToString("N"))).FullName;
        const string spec = "NAME:C20 SEX:C1 AMOUNT:N8.2 COUNT:N5 LIVING:L BORN:D RECNO:I RATIO:B PRICE:Y EDITED:T NOTE:M FLAG1:C1";
        // The second row starts with DbfWriter.Deleted and is written as a deleted record; the
        // third holds blanks and nulls.
        DbfWriter.Write(Path.Combine(dir, "T.DBF"), spec,
            ["Müller", 'F', 12.5m, 3, true, new DateTime(1901, 2, 3), 7, 0.25, 1.2345m, new DateTime(2020, 5, 6, 7, 8, 9), "line 1\r\nline 2", "Y"],
            [DbfWriter.Deleted, "gone", 'M', 1, 1, false, null, 8, 0, 0, null, "deleted memo", "N"],
            ["", ' ', null, null, false, null, 9, 0, 0, null, null, " "]);

        using var table = new XBaseTable(Path.Combine(dir, "t.dbf"), Encoding.GetEncoding(1252));
        // SkipDeleted drops the second record, so two rows come back.
        var record = new XBaseRecordFromClass<Row>(table, [new ClassColumn("FLAG1", 12, "Flag one", true)]) { SkipDeleted = true };
        var rows = new List<Row>();
        // Each Read fills record.Record with the next record until the table ends.
        while (table.Read(record))
            rows.Add(record.Record);

        Assert.Equal(2, rows.Count);
        var first = rows[0];
        Assert.Equal(("Müller", 'F', 12.5m, (short)3, true), (first.Name, first.Sex, first.Amount, first.Count, first.Living));
        Assert.Equal((new DateTime(1901, 2, 3), 7, 0.25, 1.2345m), (first.Born, first.ID, first.Ratio, first.Price));
        Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), first.Edited);
        Assert.Equal("line 1\r\nline 2", first.Note);
        Assert.Equal("Y", first.Extra["Flag one"]);
        Assert.Equal((1, false), (first.IXRN, first.Skip));
        // Blank values: empty strings (never null), zero numbers, null dates; IXRN counts the
        // deleted record too.
        var last = rows[1];
        // The last row is file record 3, because IXRN counts the skipped deleted record; null
        // numbers read back as 0.
        Assert.Equal(("", ' ', 0m, (short)0, 3), (last.Name, last.Sex, last.Amount, last.Count, last.IXRN));
        Assert.Equal((null, null, "", ""), (last.Born, last.Edited, last.Note, last.Missing));
        // Each Read gives a new Row, so the list does not hold one object twice.
        Assert.NotSame(first, last);
        Directory.Delete(dir, true);
    }
}
