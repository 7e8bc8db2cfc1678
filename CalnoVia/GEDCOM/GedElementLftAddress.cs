/*
 * Fills address parts from a multi-line value. After loading, it blanks Detail or Address1 when
 * either merely repeats the addressee.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a custom address from Legacy.
    /// </summary>
    [DebuggerDisplay("GedElementLftAddress {Tag,nq} {val,nq}")]
    public class GedElementLftAddress : GedElementAddress {
        /// <summary>
        /// In order, these are the parts that receive the first four lines of the value; later
        /// lines are ignored.
        /// </summary>
        private static readonly string[] addrPartNames = ["Detail", "Address1", "Address2", "Address3"];

        public override void Loaded() {
            base.Loaded();
            // The comparison is exact and case-sensitive. Only an identical Detail or Address1 is
            // cleared.
            if (parts["Addressee"].Equals(parts["Detail"])) {
                parts["Detail"] = string.Empty;
            }
            if (parts["Addressee"].Equals(parts["Address1"])) {
                parts["Address1"] = string.Empty;
            }
        }

        /// <summary>
        /// Loads the multi-line address if the address came from a legacy file.
        /// </summary>
        protected override void LoadAddressText() {
            int index = 0;
            using (var reader = new System.IO.StringReader(val)) {
                string line;
                while ((line = reader.ReadLine()) != null) {
                    // A line equal to "n/a" in any case is skipped but still uses up a slot. So
                    // "Main St", "n/a", "Town" sets Detail to "Main St", leaves Address1 as it
                    // was, and sets Address2 to "Town".
                    if (index < addrPartNames.Length && !line.EqualsIgnoreCase("n/a")) {
                        parts[addrPartNames[index]] = line;
                    }
                    index++;
                }
            }
        }
    }
}
