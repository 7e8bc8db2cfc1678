namespace OraHost;

/// <summary>
/// Members net48 lacks that OraHost calls (neither PolySharp nor Polyfill gives them).
/// </summary>
internal static class Net48Polyfills
{
    extension(Array)
    {
        /// <summary>The largest number of elements an array may hold, as in .NET 6 and later.</summary>
        public static int MaxLength => 0x7FFFFFC7;
    }

    extension(string)
    {
        public static string Concat(ReadOnlySpan<char> str0, ReadOnlySpan<char> str1)
        {
            return string.Concat(str0.ToString(), str1.ToString());
        }

        public static string Concat(ReadOnlySpan<char> str0, ReadOnlySpan<char> str1, ReadOnlySpan<char> str2)
        {
            return string.Concat(str0.ToString(), str1.ToString(), str2.ToString());
        }
    }
}
