/*
 * Reads a _MARNM married surname before base loading. When it is present, adds to the parent a
 * clone made with "name-married" whose surname is that value.
 */
using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a MHFTB custom name.
    /// </summary>
    [DebuggerDisplay("GedElementMHFTBName {Tag,nq} {val,nq}")]
    public class GedElementMHFTBName : GedElementName {
        public override void Loaded() {
            string marriedSurname = GetSingleChildValue("_MARNM", true, "");
            _ = GetSingleChildValue("_AKA", true, "");
            base.Loaded();
            if (!marriedSurname.IsNullOrEmpty()) {
                AddMarriedName(marriedSurname);
            }
        }

        private void AddMarriedName(string marriedSurname) {
            var element = Clone("name-married");
            element.NameParts[kPartSurname] = marriedSurname;
            Parent.AddChild(element);
        }
    }
}
