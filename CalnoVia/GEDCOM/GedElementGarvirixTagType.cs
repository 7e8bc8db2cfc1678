/*
 * Turns a custom tag type definition into a GenTagType. The value is the tag, its group comes from
 * Root, and LABEL gives the title, defaulting to the tag. SENT becomes the one template used for
 * all, male and female forms of a single principal role. The type is registered with false as the
 * second argument.
 */
using System.Diagnostics;
using CalnoVia.Genealogy;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a custom tag type definition.
    /// </summary>
    [DebuggerDisplay("GedElementGarvirixTagType {Tag,nq} {val,nq}")]
    public class GedElementGarvirixTagType : GedElement {
        public override void Loaded() {
            TagGroup group = Root.GetGroupByTag(val);
            string title = GetSingleChildValue("LABEL", true, val);
            GenTagType tagType = new GenTagType(val, group, title) { IsFromDataFile = true };
            string sentence = GetSingleChildValue("SENT", true, "");
            AddRole(tagType, "principal", "Principal", sentence);
            tagType.LineNumber = LineNumber; // debugging
            Root.AddTagTypeFromGedcom(tagType, false);
        }

        private static void AddRole(GenTagType tagType, string roleName, string roleLabel, string sentence) {
            RoleTemplate template = new RoleTemplate(sentence);
            Role role = new Role(roleName, roleLabel, true) { AllTemplate = template, MaleTemplate = template, FemaleTemplate = template };
            tagType.AddRole(role);
        }
    }
}
