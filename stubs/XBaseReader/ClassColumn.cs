// Stand-in for the outside XBaseReader library: a column of a row class. Property columns come from
// [XBaseColumn] attributes; extra columns (extra = true) have no property and go to the row's
// IXBaseExtraColumns.SetExtraColumn.
using System.Reflection;

namespace XBaseReader;

public sealed class ClassColumn
{
    public ClassColumn(string field, int index, string label, bool extra)
    {
        Field = field;
        Index = index;
        Label = label;
        Extra = extra;
    }

    /// <summary>The table column's name.</summary>
    public string Field { get; }

    /// <summary>The column's slot in the row class.</summary>
    public int Index { get; }

    public string Label { get; }

    public bool Extra { get; }

    internal PropertyInfo? Property { get; set; }
}
