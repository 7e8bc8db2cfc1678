// Stand-in for the outside XBaseReader library: what every row class filled by
// XBaseRecordFromClass<T> offers.
namespace XBaseReader;

public interface IXBaseRowClass
{
    /// <summary>The row's own ID, or -1 when the row has none.</summary>
    int ID { get; }

    /// <summary>Set from the record's deleted flag.</summary>
    bool Skip { get; }
}

/// <summary>
/// A row class that takes the extra columns passed to XBaseRecordFromClass&lt;T&gt; (columns that
/// have no property of their own).
/// </summary>
public interface IXBaseExtraColumns
{
    void SetExtraColumn(ClassColumn column, string value);
}
