using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a legacy family tree custom name.
    /// </summary>
    [DebuggerDisplay("GedElementLftName {Tag,nq} {val,nq}")]
    public sealed class GedElementLftName : GedElementName {
        public override void Loaded() {
            base.Loaded();
            string nick = NameParts["Nickname"];
            if (!string.IsNullOrEmpty(nick)) {
                // Example: nickname Bob gives ` "Bob"`, which is stripped from the end of `Robert
                // "Bob"` to leave `Robert`.
                nick = " \"" + nick + '\"';
                var name = NameParts[kPartGiven];
                if (name.EndsWithIgnoreCase(nick)) { // end of first name is nick
                    NameParts[kPartGiven] = name.Substring(0, name.Length - nick.Length);
                }
            }
        }
    }
}
