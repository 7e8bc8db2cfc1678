// Stand-in for the outside XBaseReader library: the record that XBaseTable.Read fills.
namespace XBaseReader;

public abstract class XBaseRecord
{
    /// <summary>Pass over records marked deleted instead of returning them.</summary>
    public bool SkipDeleted { get; set; }

    /// <summary>The caller's own object, kept with the record.</summary>
    public object? UserObject { get; set; }

    /// <summary>Takes the raw record; recordNumber is 1-based.</summary>
    internal abstract void Load(XBaseTable table, byte[] data, int recordNumber, bool deleted);
}
