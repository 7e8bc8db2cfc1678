/*
 * Builds and registers a GenTagType from a custom tag definition. For TYPE "M" tags still in the
 * Other group, the title chooses between Marriage and Divorce. The type gets a principal role plus
 * one role per ROLE child, and each role's sentence is joined from eight _SEN1 to _SEN8 parts.
 */
using System;
using System.Diagnostics;
using System.Text;
using CalnoVia.Genealogy;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a legacy family tree custom tag definition.
    /// </summary>
    [DebuggerDisplay("GedElementLftTagType {Tag,nq} {val,nq}")]
    public class GedElementLftTagType : GedElement {
        public override void Loaded() {
            string type = GetSingleChildValue("TYPE", true, ""); // only important for FamTag
            // isIndiTag is false for TYPE "I" or "M" in any case, and true for anything else,
            // including a missing TYPE.
            bool isIndiTag = !type.EqualsIgnoreCase("I") && !type.EqualsIgnoreCase("M");
            TagGroup group = Root.GetGroupByTag(val);
            string title = GetSingleChildValue("TITL", true, val);
            if (group == TagGroup.Other && type.EqualsIgnoreCase("M")) {
                group = TagGroup.Marriage;
                // A title containing "Divorce" or "Annul" in any case moves the group to Divorce.
                // For example, "Annulment" gives Divorce, while "Wedding" stays Marriage.
                if (title.IndexOf("Divorce", StringComparison.OrdinalIgnoreCase) != -1) {
                    group = TagGroup.Divorce;
                }
                if (title.IndexOf("Annul", StringComparison.OrdinalIgnoreCase) != -1) {
                    group = TagGroup.Divorce;
                }
            }
            GenTagType tagType = new GenTagType(val, group, title) { IsFromDataFile = true, LineNumber = LineNumber };
            // The tag type is both added to Root and mapped by its tag in TagTypeFromTag, using
            // the same isIndiTag flag.
            Root.AddTagTypeFromGedcom(tagType, isIndiTag);
            Root.TagTypeFromTag.SetTagType(val, isIndiTag, tagType);
            string sentence = GetSentence(this);
            AddRole(tagType, "principal", "Principal", sentence);
            if (Children?.Count > 0) {
                LoadRoles(tagType);
            }
        }

        private static string GetSentence(GedElement gedElementLftTagType) {
            StringBuilder formatBuilder = StringBuilderPool.Get(512);
            try {
                // Always appends eight segments, each prefixed with "[jump]", even for missing
                // sentences. With only _SEN1 set to "x", the result is "[jump]x" followed by seven
                // bare "[jump]" markers.
                for (int i = 1; i <= 8; i++) {
                    string key = "_SEN" + i.ToString();
                    string sentence = gedElementLftTagType.GetSingleChildValue(key, true, "");
                    formatBuilder.Append("[jump]");
                    formatBuilder.Append(sentence);
                }
                return formatBuilder.ToString();
            } finally {
                StringBuilderPool.Return(formatBuilder);
            }
        }

        private void LoadRoles(GenTagType tagType) {
            for (int i = 0; i < Children.Count; i++) {
                GedElement child = Children[i];
                // Only children tagged exactly "ROLE" become roles. The role's value serves as
                // both name and label, and its own _SEN children give its sentence.
                if (child.Tag == "ROLE") {
                    LoadRole(tagType, child);
                }
            }
        }

        private static void LoadRole(GenTagType tagType, GedElement element) {
            string roleName = element.Value;
            string sentence = GetSentence(element);
            AddRole(tagType, roleName, roleName, sentence);
        }

        private static void AddRole(GenTagType tagType, string roleName, string roleLabel, string sentence) {
            RoleTemplate template = new RoleTemplate(sentence);
            Role role = new Role(roleName, roleLabel, true) { AllTemplate = template, MaleTemplate = template, FemaleTemplate = template };
            tagType.AddRole(role);
        }
    }
}
