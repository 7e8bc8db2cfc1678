/*
 * Builds a DBF table and, when any field is a memo, its .fpt memo file, for tests that need table
 * input. Write parses the field list and writes the 32-byte header and one 32-byte descriptor per
 * field. It then writes one fixed-length record per row, encoding each value by field type. Memo
 * text collects in a memory stream that becomes the .fpt after all rows, and the block numbers
 * stored in records point into it.
 */
using System.Globalization;

namespace CalnoVia.Tests.TMG;

/// <summary>
/// Writes small Visual FoxPro tables (.dbf, with memos in .fpt) for the tests. Fields are given as
/// "NAME:TYPE[LENGTH[.DECIMALS]]" separated by spaces, e.g. "PER_NO:N10 SEX:C1 NOTE:M LAST:D".
/// A row whose first value is the Deleted marker is written as a deleted record.
/// </summary>
internal static class DbfWriter
{
    /// <summary>
    /// It is compared by reference, so only this exact object marks a row as deleted.
    /// </summary>
    public static readonly object Deleted = new();
    private const int kBlockSize = 64;
    private static readonly Encoding encoding = Encoding.GetEncoding(1252);

    public static void Write(string path, string fieldSpec, params object?[][] rows)
    {
        var fields = fieldSpec.Split([' '], StringSplitOptions.RemoveEmptyEntries).Select(ParseField).ToArray();
        bool hasMemo = fields.Any(f => f.Type == 'M');
        // For example, two fields give 32 + 64 + 1 + 263 = 360: header, descriptors, the 0x0D
        // terminator and the zero bytes after it.
        int headerLength = 32 + 32 * fields.Length + 1 + 263;
        // One extra byte per record holds the deleted flag, which is also why field offsets start
        // at 1.
        int recordLength = 1 + fields.Sum(f => f.Length);
        using var dbf = new BinaryWriter(File.Create(path));
        using var memo = new MemoryStream();
        // The memo file begins with a 512-byte header, so the first memo goes in block 8 of 64
        // bytes.
        memo.Write(new byte[512], 0, 512);

        dbf.Write((byte)0x30);
        dbf.Write(new byte[] { 126, 12, 14 });
        dbf.Write(rows.Length);
        dbf.Write((ushort)headerLength);
        dbf.Write((ushort)recordLength);
        dbf.Write(new byte[16]);
        dbf.Write((byte)(hasMemo ? 0x02 : 0));
        dbf.Write((byte)3);
        dbf.Write((short)0);
        int offset = 1;
        foreach (var (name, type, length, decimals) in fields)
        {
            var nameBytes = new byte[11];
            // A name longer than 11 ASCII characters makes GetBytes throw, because the name buffer
            // is 11 bytes.
            Encoding.ASCII.GetBytes(name, 0, name.Length, nameBytes, 0);
            dbf.Write(nameBytes);
            dbf.Write((byte)type);
            dbf.Write(offset);
            dbf.Write((byte)length);
            dbf.Write((byte)decimals);
            dbf.Write(new byte[14]);
            offset += length;
        }
        dbf.Write((byte)0x0D);
        dbf.Write(new byte[263]);

        foreach (var row in rows)
        {
            bool deleted = row.Length > 0 && row[0] == Deleted;
            // Values missing at the end of a row are encoded as null.
            var values = deleted ? row.Skip(1).ToArray() : row;
            dbf.Write((byte)(deleted ? '*' : ' '));
            for (int i = 0; i < fields.Length; i++)
                dbf.Write(Encode(fields[i], i < values.Length ? values[i] : null, memo));
        }
        dbf.Write((byte)0x1A);

        if (hasMemo)
        {
            var bytes = memo.ToArray();
            // The first four memo bytes hold the next free block, big-endian, and bytes 6 and 7
            // hold the block size 64.
            WriteBigEndian(bytes, 0, bytes.Length / kBlockSize);
            bytes[6] = 0;
            bytes[7] = kBlockSize;
            File.WriteAllBytes(Path.ChangeExtension(path, ".fpt"), bytes);
        }
    }

    private static (string Name, char Type, int Length, int Decimals) ParseField(string spec)
    {
        var (name, rest) = (spec.Substring(0, spec.IndexOf(':')), spec.Substring(spec.IndexOf(':') + 1));
        char type = rest[0];
        var size = rest.Substring(1).Split('.');
        // "AMT:N8.2" gives length 8 and decimals 2. Without a size, L is 1 byte, D, B, Y and T are
        // 8, and the rest, such as M and I, are 4.
        int length = size[0].Length > 0 ? int.Parse(size[0]) : type switch { 'L' => 1, 'D' or 'B' or 'Y' or 'T' => 8, _ => 4 };
        return (name, type, length, size.Length > 1 ? int.Parse(size[1]) : 0);
    }

    private static byte[] Encode((string Name, char Type, int Length, int Decimals) field, object? value, MemoryStream memo)
    {
        var inv = CultureInfo.InvariantCulture;
        switch (field.Type)
        {
        case 'N':
        case 'F':
            // Numbers are right-aligned with the field's decimals, so 5 in N10 becomes nine spaces
            // then 5. Null gives all spaces.
            return Pad(value is null ? "" : System.Convert.ToDecimal(value, inv).ToString("F" + field.Decimals, inv), field.Length, left: true);
        case 'L':
            return [(byte)(value is true ? 'T' : 'F')];
        case 'D':
            return Pad(value is DateTime d ? d.ToString("yyyyMMdd", inv) : "", 8);
        case 'I':
            return BitConverter.GetBytes(System.Convert.ToInt32(value ?? 0, inv));
        case 'B':
            return BitConverter.GetBytes(System.Convert.ToDouble(value ?? 0, inv));
        case 'Y':
            // Currency is stored as a 64-bit integer scaled by 10000, so 1.5 becomes 15000.
            return BitConverter.GetBytes((long)(System.Convert.ToDecimal(value ?? 0, inv) * 10000));
        case 'T':
        {
            var bytes = new byte[8];
            if (value is DateTime t)
            {
                // The first four bytes count days so that 1970-01-01 gives 2440588, and the next
                // four hold milliseconds since midnight. A non-date value leaves eight zero bytes.
                BitConverter.GetBytes((int)(t.Date - new DateTime(1970, 1, 1)).TotalDays + 2440588).CopyTo(bytes, 0);
                BitConverter.GetBytes((int)t.TimeOfDay.TotalMilliseconds).CopyTo(bytes, 4);
            }
            return bytes;
        }
        case 'M':
        {
            if (value is not string text || text.Length == 0)
                return new byte[4];
            // The block number is taken before writing, so it points at an 8-byte header of type 1
            // and text length, both big-endian. Padding then fills to the next 64-byte boundary.
            // For example, 10 bytes of text after the 512-byte header end at 530 and get 46 zero
            // bytes, ending at 576.
            int block = (int)(memo.Length / kBlockSize);
            var data = encoding.GetBytes(text);
            var header = new byte[8];
            WriteBigEndian(header, 0, 1);
            WriteBigEndian(header, 4, data.Length);
            memo.Write(header, 0, 8);
            memo.Write(data, 0, data.Length);
            int padding = (int)((kBlockSize - memo.Length % kBlockSize) % kBlockSize);
            memo.Write(new byte[padding], 0, padding);
            return BitConverter.GetBytes(block);
        }
        default:
            return Pad(value?.ToString() ?? "", field.Length);
        }
    }

    private static byte[] Pad(string text, int length, bool left = false)
    {
        var bytes = Enumerable.Repeat((byte)' ', length).ToArray();
        var data = encoding.GetBytes(text);
        // Text longer than the field keeps only its first length bytes, whichever way it is
        // aligned.
        Array.Copy(data, 0, bytes, left ? Math.Max(0, length - data.Length) : 0, Math.Min(length, data.Length));
        return bytes;
    }

    private static void WriteBigEndian(byte[] buffer, int offset, int value)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }
}
