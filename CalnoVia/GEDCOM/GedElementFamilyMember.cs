/*
 * Participant references inside a family record. On load, the tag sets the role and AGE is read.
 * For children only, _FREL and _MREL are reduced to standard relationship keys.
 * ResolveRecordPointer links a pointer value to its person through Root.PersonIndex.
 * SetParentLabels later fills in labels only where no explicit _FREL or _MREL value was given.
 */
using System.Collections.Generic;
using System.Diagnostics;

using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementFamilyMember {Tag,nq} {val,nq}")]
public class GedElementFamilyMember : GedElement, IIsEventHost
{
    /// <summary>
    /// Lookup uses the default comparer, so only upper-case tags match. Any other tag yields
    /// Unknown.
    /// </summary>
    private static readonly Dictionary<string, ParticipantCode> codesByElement = new Dictionary<string, ParticipantCode>
    {
        { "CHIL", ParticipantCode.Child }, { "HUSB", ParticipantCode.Husband }, { "WIFE", ParticipantCode.Wife }
    };
    private string _age;
    public string Age
    {
        [DebuggerStepThrough]
        get => _age;
        private set => _age = value;
    }
    private ParticipantCode _code;
    public ParticipantCode Code
    {
        [DebuggerStepThrough]
        get => _code;
        set => _code = value;
    }

    private string _fatherLabel;
    public string FatherLabel
    {
        [DebuggerStepThrough]
        get => _fatherLabel;
        private set => _fatherLabel = value;
    }

    private string _motherLabel;
    public string MotherLabel
    {
        [DebuggerStepThrough]
        get => _motherLabel;
        private set => _motherLabel = value;
    }

    private GedElement? _xrefRecord = null;
    public override GedElement? XRefRecord
    {
        [DebuggerStepThrough]
        get => _xrefRecord;
        set => _xrefRecord = value;
    }

    public override bool IsPersonReference() => true;

    public override void Loaded()
    {
        base.Loaded();
        if (!codesByElement.TryGetValue(tag, out ParticipantCode code))
        {
            Code = ParticipantCode.Unknown;
        }
        else
        {
            Code = code;
        }

        Age = GetSingleChildValue("AGE", true, "");
        // Husband and wife references keep null parent labels.
        if (Code == ParticipantCode.Child)
        {
            FatherLabel = GetRelationship("_FREL");
            MotherLabel = GetRelationship("_MREL");
        }
    }

    private string? GetRelationship(string tagName)
    {
        string s = GetSingleChildValue(tagName, true, "");
        // An absent or empty tag gives null, which SetParentLabels treats as unset.
        if (s.IsNullOrEmpty())
        {
            return null;
        }
        return ParentRelationshipKey.GetStandardKey(s);
    }

    public override void ResolveRecordPointer()
    {
        if (Level > 0 && ValueIsPointer())
        {
            XRefRecord = Root.PersonIndex.GetRecord(this);
        }
    }

    internal void SetParentLabels(string fatherLabel, string motherLabel)
    {
        // Each label is filled independently, so an explicit _FREL survives even when _MREL is
        // supplied here.
        if (FatherLabel.IsNullOrEmpty())
        {
            FatherLabel = fatherLabel;
        }

        if (MotherLabel.IsNullOrEmpty())
        {
            MotherLabel = motherLabel;
        }
    }
}
