/*
 * Family pointers held under a person (FAMC and similar tags). On load, event tag children are
 * moved up to their tag host. The first FAMC with a pointer becomes the person's primary family
 * when none is set. For FAMC, father and mother relationship labels are derived from PEDI or
 * _PEDI. ResolveRecordPointer links the pointer to its record through Root.FamilyIndex.
 */
using System;
using System.Diagnostics;

using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[System.Diagnostics.DebuggerDisplay("GedElementFamilyReference {Tag,nq} {val,nq}")]
public class GedElementFamilyReference : GedElement, IGenMemoParts
{
    public INamedParts MemoParts { get; } = new NamedParts();

    private string _fatherLabel = string.Empty;
    public string FatherLabel
    {
        [DebuggerStepThrough]
        get => _fatherLabel;
        private set => _fatherLabel = value;
    }

    private string _motherLabel = string.Empty;
    public string MotherLabel
    {
        [DebuggerStepThrough]
        get => _motherLabel;
        private set => _motherLabel = value;
    }

    /// <summary>
    /// Missing PEDI gives string.Empty, which tells GetRelationships to fall back to _PEDI.
    /// </summary>
    private string? GetRelationship(string tagName)
    {
        string s = GetSingleChildValue(tagName, true, "");
        if (s.IsNullOrEmpty())
        {
            return string.Empty;
        }
        return ParentRelationshipKey.GetStandardKey(s);
    }

    private string GetRelationship(string tagName, string substring)
    {
        // Scans children in order and returns on the first match, so later matching tags are not
        // examined.
        for (int i = 0; i < Children.Count; ++i)
        {
            GedElement e = Children[i];
            if (e.Tag.EqualsIgnoreCase(tagName))
            {
                // A value without a parenthesised role applies to both parents, and the child is
                // left in place.
                if (e.Value.IndexOf('(') == -1)
                {
                    return ParentRelationshipKey.GetStandardKey(e.Value);
                }
                if (e.Value.IndexOfIgnoreCase(substring) != -1)
                {
                    // Keeps the word before the first space. For example, "adopted (father)" gives
                    // "adopted". The consumed child is removed so it is not processed again.
                    string s = e.Value.SplitAt(' ').Item1;
                    RemoveChild(e, removeChildren: true);
                    return ParentRelationshipKey.GetStandardKey(s);
                }
            }
        }

        return string.Empty;
    }

    private void GetRelationships()
    {
        FatherLabel = GetRelationship("PEDI");
        if (!FatherLabel.IsNullOrEmpty())
        {
            // A single PEDI value describes the link to both parents.
            MotherLabel = FatherLabel;
            return;
        }
        FatherLabel = GetRelationship("_PEDI", "(father)");
        // The mother lookup runs after the father lookup may have removed its "(father)" child.
        MotherLabel = GetRelationship("_PEDI", "(mother)");
    }

    public override void Loaded()
    {
        base.Loaded();
        MoveEventTagsUp();
        SetPrimaryFamilyXRef();

        if (Tag.EqualsIgnoreCase("FAMC") && Children != null)
        {
            GetRelationships();
        }
    }

    private void SetPrimaryFamilyXRef()
    {
        // Only the first FAMC under a person sets the primary family, because later ones see the
        // field already filled.
        if (Tag.EqualsIgnoreCase("FAMC") && Parent is GedElementPerson person &&
            string.IsNullOrEmpty(person.PrimaryFamilyXRef))
        {
            person.PrimaryFamilyXRef = this.GetPointerFromValue();
        }
    }

    private void MoveEventTagsUp()
    {
        if (Children == null)
        {
            return;
        }
        foreach (GedElement e in GetChildren(x => x is GedElementTag))
        {
            e.MoveUpToTagHost();
        }
    }

    private GedElement? xrefRecord = null;
    public override GedElement? XRefRecord
    {
        get => xrefRecord;
        set => xrefRecord = value;
    }

    public override void ResolveRecordPointer()
    {
        if (Level > 0 && ValueIsPointer())
        {
            XRefRecord = Root.FamilyIndex.GetRecord(this);
        }
    }
}
