/*
 * Describes one person's part in a tag or family: a ParticipantCode, a role and display label, the
 * labels a child holds for its father and mother, age, sentence and sequence. The primary and
 * excluded flags are packed into one private status field. Gender 'F' selects mother or daughter
 * forms and 'M' father or son; for labels, any other gender is treated as the father side.
 * Participants compare by the person's birth order, then by Code. Update merges another
 * participant's values while keeping a code or primary flag already computed.
 */
using System;
using System.Diagnostics;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy;

[DebuggerDisplay("{Code}, {Person.ID}, {Name != null ? Name.Format() : Person.Name.Format() }")]
public sealed class Participant : IComparable<Participant>
{
    private ParticipantStatus _status;
    /// <summary>
    /// The role is also used as the label.
    /// </summary>
    public Participant(Person person, ParticipantCode code, bool isPrimary, string? role = null) : this(person, null, code, isPrimary, role, role) { }

    public Participant(Person person, ParticipantCode code, bool isPrimary, string? role, string? label) : this(person, null, code, isPrimary, role, label) { }

    public Participant(Person person, TagName? name, ParticipantCode code, bool isPrimary, string? role, string? label)
    {
        Person = person;
        Name = name;
        Code = code;
        IsPrimary = isPrimary;
        Role = role.GetInternedOrAdd();
        Label = label.GetInternedOrAdd();
        // Sequence starts at -1, and Excluded is cleared; the primary bit set just above is left
        // untouched.
        Sequence = -1;
        Excluded = false;
    }

    public string? Age { get; set; }

    /// <summary>
    /// Called on the parent. It reads the label stored on the child participant for mothers when
    /// this person is 'F', and the father label otherwise, including for unknown gender.
    /// </summary>
    public string? GetParentLabel(Participant childParticipant)
    {
        return Person.Gender == 'F' ? childParticipant.LabelMother : childParticipant.LabelFather;
    }

    public ParticipantCode Code { get; set; }

    public bool Excluded
    {
        // Both flags share _status, and each setter sets or clears only its own bit.
        get => (_status & ParticipantStatus.Excluded) != 0;
        set
        {
            if (value)
            {
                _status |= ParticipantStatus.Excluded;
            }

            else
            {
                _status &= ~ParticipantStatus.Excluded;
            }
        }
    }

    public bool IsPrimary
    {
        get => (_status & ParticipantStatus.Primary) != 0;
        set
        {
            if (value)
            {
                _status |= ParticipantStatus.Primary;
            }
            else
            {
                _status &= ~ParticipantStatus.Primary;
            }
        }
    }

    /// <summary>
    /// These are bit tests, so a Code counts as parent, principal or child when it shares any bit
    /// with that flag value.
    /// </summary>
    public bool IsParent => (Code & ParticipantCode.Parent) != 0;

    public bool IsPrincipal => (Code & ParticipantCode.Principal) != 0;

    public bool IsChild => (Code & ParticipantCode.Offspring) != 0;

    public string? Label { get; set; }

    public string? LabelFather { get; set; }

    public string? LabelMother { get; set; }

    public TagName? Name { get; set; }

    public Person Person { get; private set; }

    public string? Role { get; set; }

    public string? Sentence { get; set; }

    public short Sequence { get; set; }

    /// <summary>
    /// Copies everything but Sentence and Excluded, which the new participant starts without. The
    /// constructor interns Role and Label again.
    /// </summary>
    public Participant Clone(ParticipantCode code)
    {
        return new Participant(Person, Name, code, IsPrimary, Role, Label) { Age = Age, LabelFather = LabelFather, LabelMother = LabelMother, Sequence = Sequence };
    }

    public Participant Clone(ParticipantCode code, bool isPrimary)
    {
        return new Participant(Person, Name, code, isPrimary, Role, Label) { Age = Age, LabelFather = LabelFather, LabelMother = LabelMother, Sequence = Sequence };
    }

    public ParticipantCode CodeByGenderForChild()
    {
        return CodeByGenderForChild(Person);
    }

    /// <summary>
    /// 'F' gives Daughter, 'M' gives Son and any other value gives Child; the parent form below
    /// works the same way.
    /// </summary>
    public static ParticipantCode CodeByGenderForChild(Person person)
    {
        return person.Gender switch
        {
            'F' => ParticipantCode.Daughter,
            'M' => ParticipantCode.Son,
            _ => ParticipantCode.Child
        };
    }

    public ParticipantCode CodeByGenderForParent()
    {
        return CodeByGenderForParent(Person);
    }

    public static ParticipantCode CodeByGenderForParent(Person person)
    {
        return person.Gender switch
        {
            'F' => ParticipantCode.Mother,
            'M' => ParticipantCode.Father,
            _ => ParticipantCode.UnknownGenderParent
        };
    }

    /// <summary>
    /// A null other sorts before this one. When two people compare equal by birth, the
    /// ParticipantCode values break the tie.
    /// </summary>
    public int CompareTo(Participant? other)
    {
        if (other == null)
        {
            return ComparisonResult.XisGreaterThanY;
        }

        var compared = Person.CompareByBirth(Person, other.Person);

        if (compared == ComparisonResult.XisEqualToY)
        {
            compared = Code.CompareTo(other.Code);
        }

        return compared;
    }

    /// <summary>
    /// First checks the child's recorded father and mother by ID. Then it checks any family of the
    /// child in which the child is a child participant and this person is a parent participant.
    /// </summary>
    public bool IsParentOf(Person child)
    {
        if (child.Father?.ID == Person.ID)
        {
            return true;
        }

        if (child.Mother?.ID == Person.ID)
        {
            return true;
        }

        for (var i = 0; i < child.Families.Count; ++i)
        {
            var family = child.Families[i];

            if (family.Participants.IsChild(child) && family.Participants.IsParent(Person))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Called on the child. A female participant is matched against this person's Mother, and any
    /// other against Father.
    /// </summary>
    public bool IsPrimaryParent(Participant participant)
    {
        return participant.Person.Gender == 'F'
            ? Person.Mother == participant.Person
            : Person.Father == participant.Person;
    }

    public void SetLabel(Tag tag)
    {
        var role = tag.TagType.GetRoleByName(Role);
        
        // Uses the tag type's label for the role when it has a non-empty one, and the role name
        // itself otherwise.
        if (role != null && !string.IsNullOrEmpty(role.Label))
        {
            Label = role.Label;
        }
        else
        {
            Label = Role;
        }
    }

    internal void SetParentLabel(Person parent, string? label)
    {
        if (parent.Gender == 'F')
        {
            LabelMother = label;
        }
        else
        {
            LabelFather = label;
        }
    }
    
    public void Update(Participant participant)
    {
        // Code had been computed, preserve it.
        if (Code != ParticipantCode.Principal)
        {
            Code = participant.Code;
        }

        // Primary had been computed, preserve it.
        if (!IsPrimary)
        {
            IsPrimary = participant.IsPrimary;
        }

        // Role, Label and Sequence are always taken from the incoming participant. Sentence is
        // taken only when it is non-empty, so an empty update keeps the existing sentence.
        Role = participant.Role;

        Label = participant.Label;

        if (!string.IsNullOrEmpty(participant.Sentence))
        {
            Sentence = participant.Sentence;
        }

        Sequence = participant.Sequence;
    }

    public void Update(Person person)
    {
        // The display name follows the new person, replacing any name given at construction.
        Person = person;

        Name = person.Name;
    }

    public void Show(StringBuilder sb)
    {
        var initial = sb.Length;
        sb.AppendFormat(" {0}", Code.ToString());
        if (IsPrimary)
        {
            sb.Append('*');
        }

        // Pads the code and primary marker to 12 characters so names line up. For example, "
        // Father*" is 8 long and gets 4 spaces, and a longer code gets none.
        sb.Append(' ', Math.Max(0, 12 - (sb.Length - initial)));
        sb.AppendFormat("{0} (#{1})"
            , Person.Name.Format()
            , Person.ID);
        if (!string.IsNullOrEmpty(Role))
        {
            sb.AppendFormat(" Role={0}", Role);
        }

        if (!string.IsNullOrEmpty(Label))
        {
            sb.AppendFormat(" Label={0}", Label);
        }

        if (!string.IsNullOrEmpty(LabelFather))
        {
            sb.AppendFormat(" LabelFather={0}", LabelFather);
        }

        if (!string.IsNullOrEmpty(LabelMother))
        {
            sb.AppendFormat(" LabelMother={0}", LabelMother);
        }

        if (!string.IsNullOrEmpty(Age))
        {
            sb.AppendFormat(" Age={0}", Age);
        }

        if (!string.IsNullOrEmpty(Sentence))
        {
            sb.AppendLine().AppendFormat("  Sentence='{0}'", Sentence);
        }

        sb.AppendLine();
    }

    /// <summary>
    /// Bits stored in _status.
    /// </summary>
    [Flags]
    private enum ParticipantStatus : ushort
    {
        None = 0,
        Primary = 1 << 0,
        Excluded = 1 << 1
    }
}
