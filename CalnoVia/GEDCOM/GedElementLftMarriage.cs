/*
 * Adjusts union events before base loading. A marriage in a union whose _MARRIED child is "N" is
 * retyped using its _MARR_WORD, and union status values choose an event type.
 * GedElementLftMarriageType also writes the status into its parent event's MemoParts. For
 * "Unmarried" it removes the parent event; otherwise it moves itself up beside that event.
 */
using System.Diagnostics;
using CalnoVia.Genealogy;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
    /// <summary>
    /// A GedElement corresponding to a legacy family tree marriage (custom event).
    /// </summary>
    [DebuggerDisplay("GedElementLftMarriage {Tag,nq} {val,nq}")]
    public sealed class GedElementLftMarriage : GedElementEvent {
        public override void Loaded() {
            // Runs before base.Loaded, so base loading sees the changed Type and TagType.
            AdjustMarriageForUnmarried();
            base.Loaded();
        }

        private void AdjustMarriageForUnmarried() {
            // A missing _MARRIED defaults to "Y", and only the exact value "N" leads on to the
            // retyping.
            if (!Parent.GetSingleChildValue("_MARRIED", true, "Y").Equals("N")) {
                return;
            }
            // Defaults to "Partnership" when absent. An empty result leaves the event as a
            // marriage.
            string marrWord = GetSingleChildValue("_MARR_WORD", true, "Partnership");
            if (marrWord.IsNullOrEmpty()) {
                return;
            }
            Type = marrWord;
            // Looks up the tag type for the new name and increments its Count.
            TagType = Root.GetTagType(this, Type, "Other");
            TagType.Count++;
        }
    }

    /// <summary>
    /// A GedElement corresponding to a legacy family tree union status (custom event).
    /// </summary>
    [DebuggerDisplay("GedElementLftMarriageStatus {Tag,nq} {val,nq}")]
    public class GedElementLftMarriageStatus : GedElementEvent {
        public override void Loaded() {
            // "Annulled" and "Separated" become their own event types with an empty value. Every
            // other value, listed or not, is kept as a "Marriage Status" event.
            switch (val) {
                case "Annulled":
                    Type = "Annulment";
                    val = string.Empty;
                    break;

                case "Separated":
                    Type = "Separation";
                    val = string.Empty;
                    break;

                case "Common Law":
                case "Married":
                case "Other":
                case "Unmarried":
                default:
                    Type = "Marriage Status";
                    break;
            }
            base.Loaded();
        }
    }

    /// <summary>
    /// A GedElement corresponding to a legacy family tree union status (LEGACY 6.0 and later).
    /// </summary>
    [DebuggerDisplay("GedElementLftMarriageType {Tag,nq} {val,nq}")]
    public class GedElementLftMarriageType : GedElementEvent {
        public override void Loaded() {
            if (Parent is GedElementEvent marriageEvent) {
                marriageEvent.MemoParts["Status"] = val;
            }
            switch (val) {
                case "Annulled":
                    Type = "Annulment";
                    val = string.Empty;
                    break;

                case "Separated":
                    Type = "Separation";
                    val = string.Empty;
                    break;

                case "Unmarried":
                    // An unmarried status removes the parent marriage event from its own parent
                    // and returns without base loading or moving this element.
                    Parent.Parent.RemoveChild(Parent, false);
                    return;

                case "Common Law":
                case "Married":
                case "Other":
                default:
                    Type = "Marriage Status";
                    break;
            }
            base.Loaded();
            // After loading, this element moves from the marriage event up to that event's parent.
            MoveChild(this, Parent, Parent.Parent);
        }
    }
}
