// Stand-in for the outside XBaseReader library: reads a dBASE / Visual FoxPro table (.dbf) record by
// record, with memo text from its .fpt file. Field types C, N, F, L, D, I, B, Y, T and M (also
// G/P/W binary memos when mapped); the _NullFlags system column is not read.
using System.Globalization;

namespace XBaseReader;

public sealed class XBaseTable : IDisposable
{
    private readonly FileStream _stream;
    private readonly FileStream? _memoStream;
    private readonly Encoding _encoding;
    private readonly int _recordCount;
    private readonly int _headerLength;
    private readonly int _recordLength;
    private readonly byte[] _buffer;
    private readonly int _memoBlockSize;
    private int _recordNumber;

    public XBaseTable(string path, Encoding encoding)
    {
        _encoding = encoding;
        _stream = OpenShared(ResolvePath(path));
        try
        {
            var header = ReadExactly(_stream, 32);
            Version = header[0];
            _recordCount = BitConverter.ToInt32(header, 4);
            _headerLength = BitConverter.ToUInt16(header, 8);
            _recordLength = BitConverter.ToUInt16(header, 10);
            Fields = ReadFields();
            _buffer = new byte[_recordLength];
            if (Fields.Any(f => f.IsMemo))
            {
                string? memoPath = FindMemoFile(_stream.Name);
                if (memoPath is not null)
                {
                    _memoStream = OpenShared(memoPath);
                    var memoHeader = ReadExactly(_memoStream, 8);
                    _memoBlockSize = (memoHeader[6] << 8) | memoHeader[7];
                    // A block size of 0 in old FoxPro memo files means 512 bytes.
                    if (_memoBlockSize == 0)
                        _memoBlockSize = 512;
                }
            }
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    /// <summary>The version byte: 0x30 Visual FoxPro, 0xF5 FoxPro 2 with memo, 0x03 dBASE III.</summary>
    internal byte Version { get; }

    internal IReadOnlyList<XBaseField> Fields { get; }

    /// <summary>
    /// Reads the next record into record; false at the end of the table. Deleted records are passed
    /// over when record.SkipDeleted is set.
    /// </summary>
    public bool Read(XBaseRecord record)
    {
        while (_recordNumber < _recordCount)
        {
            _stream.Position = _headerLength + (long)_recordNumber * _recordLength;
            ++_recordNumber;
            if (!TryReadExactly(_stream, _buffer, _recordLength) || _buffer[0] == 0x1A)
                return false;
            bool deleted = _buffer[0] == (byte)'*';
            if (deleted && record.SkipDeleted)
                continue;
            record.Load(this, _buffer, _recordNumber, deleted);
            return true;
        }
        return false;
    }

    internal XBaseField? FindField(string name)
        => Fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The field's value: string (C, memo text), decimal (N, F, Y), bool (L), DateTime? (D, T),
    /// int (I), double (B) or byte[] (binary memo).
    /// </summary>
    internal object? GetValue(XBaseField field, byte[] record)
    {
        int offset = field.Offset;
        switch (field.Type)
        {
        case 'C':
            return _encoding.GetString(record, offset, field.Length).TrimEnd(' ', '\0');
        case 'N':
        case 'F':
        {
            string text = Encoding.ASCII.GetString(record, offset, field.Length).Trim(' ', '\0');
            // A blank or unreadable number counts as 0.
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0m;
        }
        case 'L':
            return record[offset] is (byte)'T' or (byte)'t' or (byte)'Y' or (byte)'y';
        case 'D':
        {
            string text = Encoding.ASCII.GetString(record, offset, field.Length).Trim(' ', '\0');
            return DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                ? date : null;
        }
        case 'I':
            return BitConverter.ToInt32(record, offset);
        case 'B' when field.Length == 8 && Version is 0x30 or 0x31 or 0x32:
            return BitConverter.ToDouble(record, offset);
        case 'Y':
            return BitConverter.ToInt64(record, offset) / 10000m;
        case 'T':
        {
            int julianDay = BitConverter.ToInt32(record, offset);
            int milliseconds = BitConverter.ToInt32(record, offset + 4);
            if (julianDay == 0)
                return null;
            // Julian day 2440588 is 1970-01-01.
            return new DateTime(1970, 1, 1).AddDays(julianDay - 2440588).AddMilliseconds(milliseconds);
        }
        case 'M':
        case 'G':
        case 'P':
        case 'W':
        case 'B':
        {
            var data = ReadMemo(GetMemoBlock(field, record));
            if (field.Type == 'M' && !field.IsBinary)
                return data is null ? string.Empty : _encoding.GetString(data);
            return data;
        }
        default:
            return _encoding.GetString(record, offset, field.Length).TrimEnd(' ', '\0');
        }
    }

    private int GetMemoBlock(XBaseField field, byte[] record)
    {
        // Visual FoxPro stores the block number as a 4-byte integer, FoxPro 2 and dBASE as 10
        // digits.
        if (field.Length == 4)
            return BitConverter.ToInt32(record, field.Offset);
        string text = Encoding.ASCII.GetString(record, field.Offset, field.Length).Trim(' ', '\0');
        return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int block) ? block : 0;
    }

    private byte[]? ReadMemo(int block)
    {
        if (block <= 0 || _memoStream is null)
            return null;
        _memoStream.Position = (long)block * _memoBlockSize;
        var blockHeader = new byte[8];
        if (!TryReadExactly(_memoStream, blockHeader, 8))
            return null;
        // The block's type and length are big-endian.
        int length = (blockHeader[4] << 24) | (blockHeader[5] << 16) | (blockHeader[6] << 8) | blockHeader[7];
        var data = new byte[Math.Max(0, Math.Min(length, _memoStream.Length - _memoStream.Position))];
        TryReadExactly(_memoStream, data, data.Length);
        return data;
    }

    private XBaseField[] ReadFields()
    {
        var fields = new List<XBaseField>();
        int offset = 1; // after the deletion flag
        var descriptor = new byte[32];
        while (_stream.Position + 32 <= _headerLength)
        {
            if (!TryReadExactly(_stream, descriptor, 1) || descriptor[0] == 0x0D)
                break;
            if (!TryReadExactly(_stream, descriptor, 31, 1))
                break;
            int nameLength = Array.IndexOf(descriptor, (byte)0, 0, 11);
            string name = Encoding.ASCII.GetString(descriptor, 0, nameLength < 0 ? 11 : nameLength);
            char type = char.ToUpperInvariant((char)descriptor[11]);
            int length = descriptor[16];
            // In character fields the decimal count holds the high byte of a length over 255.
            if (type == 'C')
                length += descriptor[17] << 8;
            byte flags = descriptor[18];
            fields.Add(new XBaseField(name, type, offset, length, (flags & 0x01) != 0, (flags & 0x04) != 0));
            offset += length;
        }
        return [.. fields];
    }

    private static string ResolvePath(string path)
    {
        if (File.Exists(path))
            return path;
        // Table files may be written in another case than the name asked for.
        string directory = Path.GetDirectoryName(Path.GetFullPath(path)) ?? ".";
        string name = Path.GetFileName(path);
        if (Directory.Exists(directory))
        {
            var match = Directory.EnumerateFiles(directory)
                .FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
            if (match is not null)
                return match;
        }
        throw new FileNotFoundException("Table not found", path);
    }

    private static string? FindMemoFile(string tablePath)
    {
        try
        {
            return ResolvePath(Path.ChangeExtension(tablePath, ".fpt"));
        }
        catch (FileNotFoundException)
        {
            return null;
        }
    }

    private static FileStream OpenShared(string path)
        => new(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

    private static byte[] ReadExactly(Stream stream, int count)
    {
        var buffer = new byte[count];
        if (!TryReadExactly(stream, buffer, count))
            throw new InvalidDataException($"'{(stream as FileStream)?.Name}' is not a complete xBase file");
        return buffer;
    }

    private static bool TryReadExactly(Stream stream, byte[] buffer, int count, int start = 0)
    {
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, start + read, count - read);
            if (n == 0)
                return false;
            read += n;
        }
        return true;
    }

    public void Dispose()
    {
        _memoStream?.Dispose();
        _stream?.Dispose();
    }
}

/// <summary>A field descriptor of the table.</summary>
internal sealed class XBaseField(string name, char type, int offset, int length, bool isSystem, bool isBinary)
{
    public string Name { get; } = name;
    public char Type { get; } = type;
    public int Offset { get; } = offset;
    public int Length { get; } = length;
    /// <summary>A hidden system column, such as _NullFlags.</summary>
    public bool IsSystem { get; } = isSystem;
    public bool IsBinary { get; } = isBinary;
    public bool IsMemo => Type is 'M' or 'G' or 'P' or 'W' || (Type == 'B' && Length != 8);
}
