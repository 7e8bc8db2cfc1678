using System.Text.RegularExpressions;

namespace CalnoVia.GEDCOM;

/// <summary>
/// The net48 part of the GeneratedRegex method: net48 has no regex source generator, so the
/// pattern is compiled at run time.
/// </summary>
public partial class GedElementTmgPlace
{
    private static partial Regex LatLongRe() => new Regex(@"^\\?-?[0-9.]+,-?[0-9.]+$");
}
