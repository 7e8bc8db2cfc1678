// Stand-in for the outside XBaseReader library: fills a new row object of class T for each record,
// property by property from its [XBaseColumn] attributes (matched to the table's fields by name),
// and hands extra columns to IXBaseExtraColumns.
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace XBaseReader;

public sealed class XBaseRecordFromClass<T> : XBaseRecord
    where T : class, IXBaseRowClass, new()
{
    private readonly List<(ClassColumn column, XBaseField field)> _columns = [];
    private readonly List<PropertyInfo> _missingStrings = [];
    private readonly PropertyInfo? _recordNumberProperty;
    private readonly PropertyInfo? _idProperty;
    private readonly PropertyInfo? _skipProperty;

    public XBaseRecordFromClass(XBaseTable table, IEnumerable<ClassColumn>? extraColumns)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var attributed = new HashSet<string>(StringComparer.Ordinal);
        foreach (var property in typeof(T).GetProperties(flags))
        {
            var attribute = property.GetCustomAttribute<XBaseColumnAttribute>();
            if (attribute is null)
                continue;
            attributed.Add(property.Name);
            var column = new ClassColumn(attribute.Field, attribute.Index, property.Name, false) { Property = property };
            AddColumn(table, column);
        }
        foreach (var column in extraColumns ?? [])
            AddColumn(table, column);

        // Unattributed IXRN and ID take the record number, Skip the deleted flag.
        _recordNumberProperty = GetSettable("IXRN");
        _idProperty = GetSettable("ID");
        _skipProperty = GetSettable(nameof(IXBaseRowClass.Skip));

        PropertyInfo? GetSettable(string name)
        {
            var property = typeof(T).GetProperty(name, flags);
            return property is not null && property.CanWrite && !attributed.Contains(name) ? property : null;
        }
    }

    /// <summary>The row read last; each Read makes a new one.</summary>
    public T Record { get; private set; } = new();

    private void AddColumn(XBaseTable table, ClassColumn column)
    {
        var field = table.FindField(column.Field);
        if (field is null || field.IsSystem)
        {
            // The property keeps its default value; a string one gets an empty string.
            Trace.TraceWarning("XBaseReader: {0} has no field '{1}' for {2}", typeof(T).Name, column.Field, column.Label);
            if (column.Property?.PropertyType == typeof(string))
                _missingStrings.Add(column.Property);
            return;
        }
        _columns.Add((column, field));
    }

    internal override void Load(XBaseTable table, byte[] data, int recordNumber, bool deleted)
    {
        var row = new T();
        _recordNumberProperty?.SetValue(row, recordNumber);
        _idProperty?.SetValue(row, recordNumber);
        _skipProperty?.SetValue(row, deleted);
        foreach (var property in _missingStrings)
            property.SetValue(row, string.Empty);
        foreach (var (column, field) in _columns)
        {
            var value = table.GetValue(field, data);
            if (column.Property is not null)
                column.Property.SetValue(row, ConvertTo(value, column.Property.PropertyType, field));
            else if (column.Extra && row is IXBaseExtraColumns extra)
                extra.SetExtraColumn(column, (string)ConvertTo(value, typeof(string), field)!);
        }
        Record = row;
    }

    private static object? ConvertTo(object? value, Type type, XBaseField field)
    {
        var target = Nullable.GetUnderlyingType(type) ?? type;
        if (target == typeof(string))
        {
            // Strings are never null.
            return value switch
            {
                null => string.Empty,
                string s => s,
                DateTime d => field.Type == 'D' ? d.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : d.ToString(CultureInfo.InvariantCulture),
                bool b => b ? "T" : "F",
                byte[] bytes => string.Empty,
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString()
            };
        }
        if (target == typeof(char))
        {
            if (value is bool flag)
                return flag ? 'T' : 'F';
            // A blank character field gives a space, as the file holds it.
            string text = value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
            return text.Length > 0 ? text[0] : ' ';
        }
        if (target == typeof(bool))
        {
            return value switch
            {
                bool b => b,
                string s => s.Trim() is "T" or "t" or "Y" or "y" or "1",
                null => false,
                byte[] => false,
                DateTime => true,
                _ => Convert.ToDecimal(value, CultureInfo.InvariantCulture) != 0m
            };
        }
        if (target == typeof(DateTime))
        {
            if (value is DateTime date)
                return date;
            if (value is string s && DateTime.TryParseExact(s.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            return type == target ? default(DateTime) : null;
        }
        if (target.IsPrimitive || target == typeof(decimal))
        {
            if (value is string s)
                value = decimal.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0m;
            else if (value is bool b)
                value = b ? 1 : 0;
            else if (value is null or byte[] or DateTime)
                value = 0;
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
        return value;
    }
}
