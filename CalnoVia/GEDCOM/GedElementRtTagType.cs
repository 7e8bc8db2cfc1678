/*
 * Registers a custom tag definition as a GenTagType named by ABBR, which defaults to the tag, and
 * titled by TITLE, which defaults to that name. TYPE "F" marks a family tag and selects the "FAM."
 * path instead of "INDI.". If a tag type already exists at that path, its group is reused, and its
 * name replaces the abbreviation when database.use-global-sentence is "0".
 */
using System.Diagnostics;
using CalnoVia.Genealogy;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a custom tag definition.
    /// </summary>
    [DebuggerDisplay("GedElementRtTagType {Tag,nq} {val,nq}")]
    public class GedElementRtTagType : GedElement {
        public override void Loaded() {
            TagGroup group = Root.GetGroupByTag(val);
            string abbr = GetSingleChildValue("ABBR", true, val);
            string title = GetSingleChildValue("TITLE", true, abbr);
            bool isFamTag = GetSingleChildValue("TYPE", true, "") == "F";
            string path = (isFamTag ? "FAM." : "INDI.") + val;
            GenTagType? tagType = Root.GetTagTypeByPath(path);
            if (tagType != null) {
                group = tagType.Group;
                if (Root.PropertyCollection.GetPropertyValue("database.use-global-sentence") == "0") {
                    abbr = tagType.Name;
                }
            }
            // A new GenTagType is always created and registered, even when one was found at the
            // path. SENT supplies the single principal role's template.
            tagType = new GenTagType(abbr, group, title) { IsFromDataFile = true, LineNumber = LineNumber };
            Root.AddTagTypeFromGedcom(tagType, isFamTag);
            Root.TagTypeFromTag.SetTagType(abbr, isFamTag, tagType);
            string sentence = GetSingleChildValue("SENT", true, "");
            AddRole(tagType, "principal", "Principal", sentence);
        }

        private static void AddRole(GenTagType tagType, string roleName, string roleLabel, string sentence) {
            RoleTemplate template = new RoleTemplate(sentence);
            Role role = new Role(roleName, roleLabel, true) { AllTemplate = template, MaleTemplate = template, FemaleTemplate = template };
            tagType.AddRole(role);
        }
    }
}
