/*
 * Two-letter string prefixes, one per kind of source value: date, enum, name, place, repo, text
 * and URL.
 */
namespace CalnoVia.FamilyHistorian;

public static class SourceConstants
{
    public const string PrefixDate = "DT";
    public const string PrefixEnum = "EN";
    public const string PrefixName = "NM";
    public const string PrefixPlace = "PL";
    public const string PrefixRepo = "RP";
    public const string PrefixText = "TX";
    public const string PrefixURL = "UL";
}
