/*
 * Builds a fact (tag) type from a tag-type record and registers it on the root by tag and by path.
 * It then gives the type a principal role and one role per ROLE child. An existing type at the
 * same path supplies the group and, under one setting, the name.
 */
using CalnoVia.Genealogy;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementRmTagType {Tag,nq} {val,nq}")]
public sealed class GedElementRmTagType
    : GedElement
{
    public override void Loaded()
    {
        TagGroup tagGroup = Root.GetGroupByTag(val);
        const string kAbbr = "ABBR";
        // The name falls back to the tag value, and the title falls back to that name.
        string name = GetSingleChildValue(kAbbr, true, val);
        const string kTitle = "TITLE";
        string title = GetSingleChildValue(kTitle, true, name);
        const string kType = "TYPE";
        const string kTypeF = "F";
        bool isFamily = kTypeF == GetSingleChildValue(kType, true, "");
        // A TYPE of "F" marks a family fact. For example, value "Marr" with TYPE "F" gives the
        // path "FAM.Marr", and any other TYPE gives "INDI.Marr".
        string tagTypeName = (isFamily ? "FAM." : "INDI.") + val;
        GenTagType? genTagType = Root.GetTagTypeByPath(tagTypeName);
        if (genTagType != null)
        {
            tagGroup = genTagType.Group;
            // The existing type's name replaces the ABBR name only when the property
            // database.use-global-sentence is exactly "0".
            if (Root.PropertyCollection.GetPropertyValue("database.use-global-sentence") == "0")
            {
                name = genTagType.Name;
            }
        }
        // A new tag type is created even when one exists at the path. The new one then replaces it
        // in the by-path table.
        genTagType = new GenTagType(name, tagGroup, title)
        {
            IsFromDataFile = true,
            LineNumber = LineNumber
        };
        Root.AddTagTypeFromGedcom(genTagType, isFamily);
        Root.TagTypeFromTag.SetTagType(name, isFamily, genTagType);
        Root.SetTagTypeByPath(tagTypeName, genTagType);
        const string kSentence = "SENT";
        string sentence = GetSingleChildValue(kSentence, true, "");
        const string principalName = "principal";
        const string principalLabel = "Principal";
        // Every type gets a "principal" role whose sentence comes from the record's own SENT
        // child.
        AddRole(genTagType, principalName, principalLabel, sentence);
        // The null-conditional guard skips role loading when Children is null or empty.
        if (Children?.Count > 0)
        {
            LoadRoles(genTagType);
        }
    }

    private void LoadRoles(GenTagType tagType)
    {
        const string kRole = "ROLE";
        for (int index = 0; index < Children.Count; ++index)
        {
            GedElement child = Children[index];
            if (child.Tag == kRole)
            {
                LoadRole(tagType, child);
            }
        }
    }

    /// <summary>
    /// The ROLE value serves as both the role's name and its label, and its SENT child gives the
    /// sentence.
    /// </summary>
    private static void LoadRole(GenTagType tagType, GedElement element)
    {
        string roleName = element.Value;
        const string kSent = "SENT";
        string sentence = element.GetSingleChildValue(kSent, true, "");
        AddRole(tagType, roleName, roleName, sentence);
    }

    /// <summary>
    /// One template built from the sentence is shared by the all, female and male forms, and the
    /// role is always created as female-linked.
    /// </summary>
    private static void AddRole(GenTagType tagType, string roleName, string roleLabel, string sentence)
    {
        const bool isFemaleLinked = true;

        var roleTemplate = new RoleTemplate(sentence);
        var role = new Role(roleName, roleLabel, isFemaleLinked)
        {
            AllTemplate = roleTemplate,
            FemaleTemplate = roleTemplate,
            MaleTemplate = roleTemplate
        };

        tagType.AddRole(role);
    }
}
