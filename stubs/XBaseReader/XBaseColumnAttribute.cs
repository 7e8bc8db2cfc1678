// Stand-in for the outside XBaseReader library: the attribute that binds a row-class property to a
// table column. The column is found by Field (case-insensitive); Index is the property's slot in
// the row class. [XBaseColumn] and [XBaseColumnAttribute] both name this class.
namespace XBaseReader;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public sealed class XBaseColumnAttribute : Attribute
{
    public string Field { get; set; } = string.Empty;

    public int Index { get; set; }
}
