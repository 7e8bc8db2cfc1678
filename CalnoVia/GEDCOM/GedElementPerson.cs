/*
 * Individual record. On load, a restricted child removes the whole person from its parent and
 * stops processing. Otherwise, after the base load, it reads gender from SEX and takes the change
 * date from a CHAN child, then removes that child. It then parses a numeric ID from the XRef,
 * registers the person in the person index, and gathers SOUR children under one new element built
 * from a fixed path. The listing prints a full header only at depth 0 and lists children only at
 * depth 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM;

[DebuggerDisplay("GedElementPerson {Tag,nq}")]
public class GedElementPerson : GedElementRecord, IIsEventHost, IHasNamedParts
{
    #region Constants (1) 

    /// <summary>
    /// Parsed IDs above this, or at zero or below, flag persons for reassignment.
    /// </summary>
    public const int
        kMaximumPersonIdNumber = 9_999_999;

    #endregion Constants 

    #region Constructors (1) 

    public GedElementPerson()
    { }

    #endregion Constructors 

    #region Fields (5) 

    /// <summary>
    /// The path node is built once and shared by every person, and the element factory uses it to
    /// create the source container.
    /// </summary>
    static readonly AncestorPathNode
        indiSour = MakeIndiSour();
    string primaryFamilyXRef = string.Empty;
    private NamedParts? parts;
    char gender;
    DateTimeDepth changeDate;
    bool hasEmptyDeathTag = false;

    #endregion Fields 

    #region Methods (8) 

    // Public Methods (1) 

    public override void Loaded()
    {
        if (GetSingleChild(RestrictedTag) is not null)
        {
            // Returning here skips indexing, so restricted persons never reach the person index.
            Parent.RemoveChild(this, true);
            return;
        }
        base.Loaded();
        Gender = GetSex();
        ChangeDate = GetChangeDate();
        AddToPersonIndex();
        ConvertPersonSources();
    }

    // Private Methods (5) 

    static AncestorPathNode MakeIndiSour() => new(new AncestorPathNode(null!, PersonElement), "@SOUR");

    private void ConvertPersonSources()
    {
        List<GedElement> sources = GetChildren(SourceElement);
        if (sources.Count > 0)
        {
            // The container is added before sources are moved into it, and it is loaded only after
            // all of them are in place.
            GedElement n = Root.ElementFactory.NewElement(this, indiSour);
            AddChild(n);
            foreach (GedElement s in sources)
            {
                MoveChild(s, this, n);
            }
            n.Loaded();
        }

    }

    private void AddToPersonIndex()
    {
        // Once any person's ID is out of range the root flag is set, and later persons skip
        // parsing. Every person is still indexed.
        if ((XRef.Length > 0) && !Root.AssignmentsNeeded[PersonElement])
        {
            ID = ParseIdFromXRef(XRef, "IiPp");
            if ((ID <= 0) || (ID > kMaximumPersonIdNumber))
            {
                Root.AssignmentsNeeded[PersonElement] = true;
            }
        }
        Root.PersonIndex.AddRecord(this);
    }

    private char GetSex()
    {
        // 'U' is used when SEX is missing or empty, and otherwise the first character is taken as
        // is, so "Male" gives 'M'.
        char
            sx = 'U';
        string
            ss = GetSingleChildValue("SEX");
        if (ss.Length > 0)
        {
            sx = ss[0];
        }
        return sx;
    }

    private DateTimeDepth GetChangeDate()
    {
        DateTimeDepth? md = null;
        GedElementChangeDate? ged = GetSingleChild("CHAN") as GedElementChangeDate;
        if (ged is not null)
        {
            md = ged.Date;
            _ = RemoveChild(ged, false);
        }
        // Without a CHAN child, or when its date is null, the change date is DateTime.MinValue
        // with DateDepth.None.
        md ??= new DateTimeDepth(DateTime.MinValue, DateDepth.None);
        return md;
    }

    // Protected Methods (2) 

    /// <summary>
    /// Write a list with one entry for each line in the element
    /// </summary>
    /// <param name="sb"></param>
    protected override void WriteListingEntry(StringBuilder sb, int depth)
    {
        // Depth 0 prints the header plus ID, gender and change date, while deeper references print
        // one indented line of XRef and tag.
        if (depth == 0)
        {
            base.WriteListingEntry(sb, depth);
            _ = sb.Append($"  #{ID} {Gender} {ChangeDate}");
        }
        else
        {
            _ = sb.Append($"{' '.Repeat(depth * 2)}{XRef} {tag}").AppendLine();
        }

    }
    protected override void WriteChildrenListing(StringBuilder sb, int depth)
    {
        // Children are listed only at depth 1, which keeps nested person references from
        // expanding.
        if (depth == 1)
        {
            base.WriteChildrenListing(sb, depth);
        }
    }
    #endregion Methods 

    #region Properties (6) 

    public char Gender { get => gender; protected set => gender = value; }
    public DateTimeDepth ChangeDate { get => changeDate; protected set => changeDate = value; }
    public bool HasEmptyDeathTag { get => hasEmptyDeathTag; set => hasEmptyDeathTag = value; }
    /// <summary>
    /// The parts collection is created on first access.
    /// </summary>
    public INamedParts Parts => parts ??= new NamedParts();
    public string PrimaryFamilyXRef { get => primaryFamilyXRef; set => primaryFamilyXRef = value; }

    #endregion Properties 
}
