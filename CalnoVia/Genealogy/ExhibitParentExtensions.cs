using System.ComponentModel;

namespace CalnoVia.Genealogy;

/// <summary>
/// Types of the exhibit parent.
/// </summary>
public static class ExhibitParentExtensions
{
    /// <summary>
    /// Gets the ExhibitParent name as a string.
    /// </summary>
    public static string GetName(this ExhibitParent value)
    {
        // Any value not listed throws, so a new ExhibitParent member must be added here and in
        // GetNameLower.
        return value switch {
            ExhibitParent.None => "None",

            ExhibitParent.Person => "Person",

            ExhibitParent.PersonPrimary => "PersonPrimary",

            ExhibitParent.Tag => "Tag",

            ExhibitParent.Citation => "Citation",

            ExhibitParent.Source => "Source",

            ExhibitParent.Place => "Place",

            ExhibitParent.Family => "Family",

            _ => throw new InvalidEnumArgumentException($"Invalid {nameof(ExhibitParent)}: {value}")
        };
    }

    /// <summary>
    /// Gets the ExhibitParent name as a string in lower case.
    /// </summary>
    public static string GetNameLower(this ExhibitParent value)
    {
        return value switch {
            ExhibitParent.None => "none",

            ExhibitParent.Person => "person",

            ExhibitParent.PersonPrimary => "personprimary",

            ExhibitParent.Tag => "tag",

            ExhibitParent.Citation => "citation",

            ExhibitParent.Source => "source",

            ExhibitParent.Place => "place",

            ExhibitParent.Family => "family",

            _ => throw new InvalidEnumArgumentException($"Invalid {nameof(ExhibitParent)}: {value}")
        };
    }
}
