/*
 * An event whose own value is a pointer is rewritten before normal event loading. The pointer
 * moves into a new witness participant child, and the event's value is cleared.
 */
namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementLinkAsEvent {Tag,nq} {val,nq}")]
public class GedElementLinkAsEvent : GedElementEvent
{
    public override void Loaded()
    {
        if (ValueIsPointer())
        {
            GedElementParticipant witness = new GedElementParticipant() { Tag = TagWitness, Parent = this, Value = Value };
            Value = string.Empty;
            AddChild(witness);
            // The witness is created here rather than by the factory, so its Loaded runs here.
            // This happens before base.Loaded, which then sees the new child and an empty value.
            witness.Loaded();
        }
        base.Loaded();
    }
}
