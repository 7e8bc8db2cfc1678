namespace CalnoVia.Genealogy;

/// <summary>
/// Name part transforms used by the name formatters.
/// </summary>
public static class NameTransform
{
    /// <summary>
    /// Keeps the first given name and shortens the others to initials: "John Fitzgerald Kennedy"
    /// gives "John F. K." (without the periods when addPeriods is false).
    /// </summary>
    public static string GetGivenAndMiddleInitials(string? given, bool addPeriods)
    {
        if (string.IsNullOrEmpty(given))
        {
            return given ?? string.Empty;
        }
        string[] names = given!.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (names.Length < 2)
        {
            return given.Trim();
        }
        var sb = new StringBuilder(names[0]);
        for (int i = 1; i < names.Length; i++)
        {
            sb.Append(' ').Append(names[i][0]);
            if (addPeriods)
            {
                sb.Append('.');
            }
        }
        return sb.ToString();
    }
}
