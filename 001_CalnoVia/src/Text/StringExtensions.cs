using System.Diagnostics.CodeAnalysis;

namespace CalnoVia.Text;

/// <summary>
/// String, span and StringBuilder extensions used throughout the library and its programs.
/// </summary>
public static partial class StringExtensions
{
    /// <summary>True when both strings are equal ignoring case; two nulls are equal.</summary>
    public static bool EqualsIgnoreCase(this string? s, string? other)
    {
        return string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
    }

    public static bool IsNullOrEmpty([NotNullWhen(false)] this string? s)
    {
        return string.IsNullOrEmpty(s);
    }
}
