/*
 * Deceased triggers, numbered from 0 (None) to 7 (Flag).
 */
namespace CalnoVia.Genealogy;

public enum DeceasedTrigger
{
    None = 0,
    DeathEvent = 1,
    EmptyDeathEvent = 2,
    OtherEvent = 3,
    SpouseEvent = 4,
    Descendant = 5,
    AncestorBirth = 6,
    Flag = 7,
}
