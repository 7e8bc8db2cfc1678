/*
 * Event participant. On load it reads a principal flag from _PRINCIPAL and a primary flag from
 * _PRIMARY. It also reads a role from _ROLE, plus the sentence and age children. Its pointer value
 * is resolved through the person index into XRefRecord, which Person exposes when the record is a
 * person.
 */
using System.Diagnostics;

using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementParticipant {Tag,nq} {val,nq}")]
public class GedElementParticipant : GedElement
{
    #region Constants (3) 

    public const string
        kRoleLabelPrincipal = "Principal",
        kRoleLabelWitness = "Witness";
    public const string kTagPrincipal = "_PRINCIPAL";


    #endregion Constants 

    #region Properties (6) 

    public bool IsPrincipal { get; protected set; }
    public bool IsPrimary { get; protected set; }
    public string RoleLabel { get; protected set; }
    public string Sentence { get; protected set; }
    public string Age { get; protected set; }
    /// <summary>
    /// This is null until resolution succeeds, or when the resolved record is not a person.
    /// </summary>
    public GedElementPerson? Person => XRefRecord as GedElementPerson;

    #endregion Properties 

    #region Methods (3) 

    // Public Methods (3) 

    public override void Loaded()
    {
        IsPrincipal = GetPrincipal(this, false, kTagPrincipal);
        IsPrimary = GetPrimary(this, ExplicitBoolean.Unspecified, "_PRIMARY").IsTrue();
        // The default role depends on IsPrincipal, so this line must follow the principal read:
        // principals default to "Principal" and everyone else to "Witness".
        RoleLabel = GetRoleLabel(this, (IsPrincipal) ? kRoleLabelPrincipal : kRoleLabelWitness, "_ROLE");
        Sentence = GetSingleChildValue("_SENTENCE");
        Age = GetSingleChildValue("AGE");
        base.Loaded();
    }

    public override GedElement? XRefRecord { get; set; } = null;

    public override void ResolveRecordPointer()
    {
        if (this.ValueIsPointer())
        {
            XRefRecord = Root.PersonIndex.GetRecord(this);
        }
    }

    #endregion Methods 
}
