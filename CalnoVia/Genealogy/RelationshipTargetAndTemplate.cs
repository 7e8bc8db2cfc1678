/*
 * Carries a relationship target, the emitter list describing the relationship, the subject's
 * partner and a same-person flag; only the target's partner is set separately, at initialization.
 */
using System.Collections.Generic;
using CalnoVia.VariableFormatter;

namespace CalnoVia.Genealogy;

public sealed class RelationshipTargetAndTemplate(
    Person target,
    List<IEmitter> template,
    Person? subjectsPartner,
    bool isSamePerson)
{
    public Person Target => target;
    public Person? TargetsPartner { get; init; }
    public List<IEmitter> Template => template;
    public Person? SubjectsPartner => subjectsPartner;
    public bool IsSamePerson => isSamePerson;
} // public sealed class RelationshipTargetAndTemplate
