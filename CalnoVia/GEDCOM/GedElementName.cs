/*
 * Turns a GEDCOM NAME element into name parts. On load, a restricted child replaces the whole name
 * with a configured private-name string and removes the children. The TYPE child is then rewritten
 * to a "Name" or "Name-..." form, and its original text is kept in the _type part. After the base
 * load, NameParser splits the value into parts and the value is cleared. A title waiting on the
 * root is applied to this name once and then reset. Clone copies properties, dates and parts into
 * a new element and increments its tag type count.
 */
using System.Diagnostics;
using System.Text;

using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementName {Tag,nq} {val,nq}")]
public class GedElementName : GedElementTag, IGenNameParts
{
    #region Fields (5) 

    public const string
        kPartTitle = "Title",
        kPartGiven = "Given",
        kPartSurname = "Surname",
        kPartSuffix = "Suffix";
    /// <summary>
    /// Holds all name pieces after loading, since the element's own value is emptied once parsing
    /// is done.
    /// </summary>
    private readonly INamedParts nameParts;

    #endregion Fields 

    #region Constructors (1) 

    public GedElementName() => nameParts = new NamedPartsList();

    #endregion Constructors 

    #region Methods (4) 

    // Private Methods (1) 

    private void AdjustTypeValue()
    {
        GedElement? type = GetSingleChild("TYPE");
        if (type is not null)
        {
            // "AKA" and "Alias" in any case both become plain "Name".
            if (type.Value.EqualsIgnoreCase("AKA"))
            {
                NameParts["_type"] = type.Value;
                type.Value = "Name";
            }
            else
                if (type.Value.EqualsIgnoreCase("Alias"))
            {
                NameParts["_type"] = type.Value;
                type.Value = "Name";
            }
            else
                if (type.Value.StartsWithIgnoreCase("Name "))
            {
                NameParts["_type"] = type.Value;
                type.Value = "Name-" + type.Value[5..];
            }
            else
                if (!type.Value.StartsWithIgnoreCase("Name-"))
            {
                NameParts["_type"] = type.Value;
                type.Value = "Name-" + type.Value;
            }
        }
    }

    public GedElementName Clone(string tagType)
    {
        GedElementName result = new();

        result.CopyProperties(this);
        result.Date = Date;
        result.SortDate = SortDate;
        result.NameParts.CopyFrom(NameParts);
        // The tag type comes from the root, keyed by tagType with "Name" passed as the default,
        // and each clone increments its count.
        result.TagType = Root.GetTagType(result, tagType, "Name");
        result.TagType.Count++;
        return result;
    }

    // Public Methods (3) 

    public override bool IsName() => true;

    public override void Loaded()
    {
        // The restriction check runs before TYPE is adjusted, so a private name keeps no children
        // to rewrite.
        if (GetSingleChild(RestrictedTag) is not null)
        {
            RemoveChildren();
            Value = Root.PropertyCollection.GetPropertyValue("strings-names.private-name");
        }

        // TYPE is rewritten before the base load runs, so the base load works on the adjusted
        // value.
        AdjustTypeValue();
        base.Loaded();

        NameParser
            ns = new();

        ns.Parse(NameParts, val);
        // The title is read from the root and cleared after use, so it attaches only to the first
        // name loaded after it is set.
        if (!string.IsNullOrEmpty(Root.TitleForNextName))
        {
            NameParts["Title"] = Root.TitleForNextName;
            Root.TitleForNextName = string.Empty;
        }
        // The raw text is emptied once parsed, leaving NameParts as the only place the name is
        // held.
        val = string.Empty;
    }

    // Protected Methods (1) 

    /// <summary>
    /// Write a list with one entry for each line in the element
    /// </summary>
    /// <param name="sb"></param>
    protected override void WriteListingEntry(StringBuilder sb, int depth)
    {
        base.WriteListingEntry(sb, depth);
        _ = sb.Append(' ', depth * 2).Append($"  Parts.Count={NameParts.Count} ");
        _ = NameParts.Show(sb);
        _ = sb.AppendLine();
    }

    #endregion Methods 

    #region Properties (1) 

    public INamedParts NameParts => nameParts;

    #endregion Properties 
}
