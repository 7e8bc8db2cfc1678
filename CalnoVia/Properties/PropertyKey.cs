/*
 * Holds a property key as a group and a subkey joined by '.', and provides helpers that build the
 * joined string in a single allocation.
 */
using System.Buffers;

using CalnoVia.Text;

namespace CalnoVia.Properties;

public sealed class PropertyKey
{
    private const char kDelimiter = '.';

    public PropertyKey(string group, string subkey)
    {
        Group = group;
        Subkey = subkey;
    }

    public PropertyKey(string key)
    {
        (Group, Subkey, int instances) = key.SplitAt(kDelimiter);

        // When SplitAt returns -1 for instances, Subkey is set to the same string as Group.
        if (instances == -1)
        {
            Subkey = Group;
        }
    }

    public string Group { get; }

    public string Subkey { get; }

    public override string ToString()
    {
        return Combine(Group, Subkey);
    }

    public static string Combine(string group, string subKey)
    {
        // The length is computed up front: "font" and "size" give 4 + 1 + 4 = 9 characters,
        // "font.size".
        return string.Create(group.Length + 1 + subKey.Length,
            (group, subKey),
            static (dst, v) =>
            {
                v.group.CopyTo(dst);
                dst[v.group.Length] = kDelimiter;
                v.subKey.CopyTo(dst.Slice(v.group.Length + 1, v.subKey.Length));
            });
    }

    public static string Combine(string group, string prefix, string suffix)
    {
        // Prefix and suffix are joined with no delimiter between them, so ("border", "top",
        // "Width") gives "border.topWidth".
        return string.Create(group.Length + 1 + prefix.Length + suffix.Length,
            (group, prefix, suffix),
            static (dst, v) =>
            {
                v.group.CopyTo(dst);
                dst[v.group.Length] = kDelimiter;
                v.prefix.CopyTo(dst.Slice(v.group.Length + 1, v.prefix.Length));
                v.suffix.CopyTo(dst.Slice(v.group.Length + 1 + v.prefix.Length, v.suffix.Length));
            });
    }
}
