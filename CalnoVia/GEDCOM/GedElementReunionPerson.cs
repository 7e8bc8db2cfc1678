/*
 * Copies each child whose tag starts with "_F_" in any case into the person's Parts, keyed by the
 * rest of the tag. "_F_Height" stores its value under "Height", and a bare "_F_" is skipped.
 */
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    public class GedElementReunionPerson : GedElementPerson {
        public override void Loaded() {
            base.Loaded();
            if (Children == null) {
                return;
            }
            for (int i = 0; i < Children.Count; i++) {
                GedElement child = Children[i];
                if (child.Tag.StartsWithIgnoreCase("_F_")) {
                    string field = child.Tag[3..];
                    if (!field.IsNullOrEmpty()) {
                        Parts[field] = child.Value;
                    }
                }
            }
        }
    }
}
