namespace CalnoVia.Genealogy;

/// <summary>
/// Used to filter people when limited by
/// <see cref="PeopleFilter.primaryStatusFilterKeyword" />.
/// </summary>
public enum PrimaryStatusFilter
{
    /// <summary>
    /// Use any of the following filters
    /// </summary>
    Both,

    /// <summary>
    /// Use people whose descriptions are primary (point of view).
    /// </summary>
    Primary,

    /// <summary>
    /// Use people whose descriptions are not primary (not the point of view).
    /// </summary>
    NonPrimary
} // public enum PrimaryStatusFilter

public static class PrimaryStatusFilterExtensions
{
    /// <summary>
    /// Matching is case-sensitive and any other keyword, including an empty one, falls back to
    /// Both.
    /// </summary>
    public static PrimaryStatusFilter GetPrimaryStatusFilter(this string keyword) =>
        keyword switch
        {
            "non-primary" or "not-primary" => PrimaryStatusFilter.NonPrimary,
            "primary-only" => PrimaryStatusFilter.Primary,
            _ => PrimaryStatusFilter.Both,
        };
} // public static class PrimaryStatusFilterExtensions
