using System;
using System.Collections.Generic;

namespace CalnoVia.Genealogy;

/// <summary>
/// Code responsible for assigning Primary Tags to Persons.
/// </summary>
public sealed class PrimaryAssignment
{
    private delegate bool PrimaryCompareMethod(Tag x, Tag y);

    /// <summary>
    /// Tag groups that have attribute names that are the same as the tag group,
    /// except for Baptism (AttributeBaptism).
    /// </summary>
    private static readonly HashSet<string> _highPriorityTags = GetHighPriorityTags();

    /// <summary>
    /// Primary comparison methods based on tag group.
    /// </summary>
    private static readonly Dictionary<TagGroup, PrimaryCompareMethod> PrimaryCompareMethods =
        GetPrimaryCompareMethods();

    /// <summary>
    /// Parents must come after tags because choosing parents relies on the primary flags of the
    /// child participants.
    /// </summary>
    public static void Assign(Person person)
    {
        // Do tags first...
        AssignPrimaryTags(person);

        // ...and parents second because we need parent-child tags for this to
        // work.
        AssignPrimaryParents(person);
    } // public static void Assign(Person)

    /// <summary>
    /// Tags already marked primary are loaded first, so new candidates cannot displace them.
    /// </summary>
    private static void AssignPrimaryTags(Person person)
    {
        List<Tag> tags = person.Tags;
        List<Tag> primaries = GetPrimaryTags(person);

        // First do the high-priority ones...
        foreach (Tag tag in tags)
        {
            if (!primaries.Contains(tag))
            {
                if (TagIsHighPriority(tag))
                    EvaluatePrimaryCandidate(person, tag, primaries);
            } // if
        } // foreach

        // ...then do the all-of-the-rest ones
        foreach (Tag tag in tags)
        {
            if (!primaries.Contains(tag))
                EvaluatePrimaryCandidate(person, tag, primaries);
        } // foreach
    } // private static void AssignPrimaryTags(Person)

    private static void AssignPrimaryParents(Person person)
    {
        // Takes the first family where the person is a child, then lets a later family override it
        // if the person is primary there.
        Participant? father = null;
        Participant? mother = null;
        Participant? fatherP = null;
        Participant? motherP = null;
        foreach (Family family in person.Families)
        {
            // The non-null assertion assumes every family listed for the person includes that
            // person as a participant.
            Participant subject = family.Participants.Get(person)!;
            if (subject.IsChild)
            {
                if ((father == null) || subject.IsPrimary)
                {
                    father = family.Participants.GetFirst(ParticipantCode.Father);
                    fatherP = subject;
                } // if

                if ((mother == null) || subject.IsPrimary)
                {
                    mother = family.Participants.GetFirst(ParticipantCode.Mother);
                    motherP = subject;
                } // if
            } // if
        } // foreach

        // Only save these if they were set.
        if (father != null)
        {
            person.Father = father.Person;
            // A "birth" label is cleared on the chosen primary child link only, since birth
            // parents are treated as the default.
            if (string.Equals(fatherP!.LabelFather, "birth"))
                fatherP.LabelFather = string.Empty;
        } // if

        if (mother != null)
        {
            person.Mother = mother.Person;
            if (string.Equals(motherP!.LabelMother, "birth"))
                motherP.LabelMother = string.Empty;
        } // if
    } // private static void AssignPrimaryParents(Person)

    /// <summary>
    /// Only principals can become primary; the first existing primary that the group's compare
    /// method matches blocks this tag.
    /// </summary>
    private static void EvaluatePrimaryCandidate(Person person, Tag tag, List<Tag> primaries)
    {
        Participant? participant = tag.Participants.Get(person);
        if (participant is { IsPrincipal: true })
        {
            for (int index = 0; index < primaries.Count; index++)
            {
                // Throws KeyNotFoundException if the tag's group has no entry in
                // PrimaryCompareMethods.
                if (PrimaryCompareMethods[tag.TagType.Group](tag, primaries[index]))
                    return;
            } // for

            participant.IsPrimary = true;
            if (tag is TagName tn)
            {
                person.Name = tn;
            } // if - TagType.Name
            else if (tag.TagType.Group == TagGroup.Birth)
            {
                // Birth and Death group tags are cast to TagEvent, so every tag in these groups
                // must be a TagEvent.
                person.Birth = (TagEvent)tag;
            } // if - TagGroup.Birth
            else if (tag.TagType.Group == TagGroup.Death)
            {
                person.Death = (TagEvent)tag;
                // A primary death event also marks the person deceased.
                person.SetDeceased(DeceasedTrigger.DeathEvent);
            } // if - TagGroup.Death

            primaries.Add(tag);
        } // if
    } // private static void EvaluatePrimaryCandidate(Person, Tag, List<Tag>)

    /// <summary>
    /// Gets a list of primary tags for <paramref name="person" />.
    /// </summary>
    private static List<Tag> GetPrimaryTags(Person person)
    {
        List<Tag> tags = person.Tags;
        var primaries = new List<Tag>(tags.Count);
        foreach (Tag tag in tags)
        {
            Participant? participant = tag.Participants.Get(person);
            if ((participant != null) && participant.IsPrimary)
            {
                primaries.Add(tag);
                // When several name tags are already primary, the last one in tag order becomes
                // person.Name.
                if (tag.TagType.Group == TagGroup.Name)
                    person.Name = (TagName)tag;
            } // if - primary
        } // foreach

        return primaries;
    } // private static List<Tag> GetPrimaryTags(Person)

    /// <summary>
    /// Labels are matched case-sensitively against TagType.Label.
    /// </summary>
    private static HashSet<string> GetHighPriorityTags() =>
        new HashSet<string>(8, StringComparer.Ordinal)
        {
            // This is the list of event types that are the same as the tag IDs.
            "Birth",
            "Marriage",
            "Divorce",
            "Death",
            "Burial"
        };

    private static bool TagIsHighPriority(Tag tag) => _highPriorityTags.Contains(tag.TagType.Label);

    /// <summary>
    /// Every TagGroup used by tags needs an entry here or EvaluatePrimaryCandidate throws.
    /// </summary>
    private static Dictionary<TagGroup, PrimaryCompareMethod> GetPrimaryCompareMethods() =>
        new Dictionary<TagGroup, PrimaryCompareMethod>
        {
            [TagGroup.None] = PrimaryCompareMethodA,
            [TagGroup.Name] = PrimaryCompareMethodA,
            [TagGroup.Birth] = PrimaryCompareMethodA,
            [TagGroup.Baptism] = PrimaryCompareMethodA,
            [TagGroup.Marriage] = PrimaryCompareMethodB,
            [TagGroup.Divorce] = PrimaryCompareMethodB,
            [TagGroup.Death] = PrimaryCompareMethodA,
            [TagGroup.Burial] = PrimaryCompareMethodA,
            [TagGroup.Other] = PrimaryCompareMethodC,
            [TagGroup.Internal] = PrimaryCompareMethodB
        }; // GetPrimaryCompareMethods()

    /// <summary>
    /// Single-participant compare.  These tagGroups are those that can have only
    /// one independent principal.
    /// </summary>
    private static bool PrimaryCompareMethodA(Tag x, Tag y) => x.TagType.Group == y.TagType.Group;

    /// <summary>
    /// Multiple-participant compare where participant set is the same.  These
    /// tagGroups are those that multiple independent principals (matching sets):
    /// one marriage = multiple principals each marriage.
    /// </summary>
    private static bool PrimaryCompareMethodB(Tag x, Tag y)
    {
        // Same group and the same set of principal IDs, so each distinct couple can have its own
        // primary marriage.
        if (x.TagType.Group == y.TagType.Group)
        {
            SortedSet<int> px = x.Participants.GetIDsByCode(ParticipantCode.Principal);
            SortedSet<int> py = y.Participants.GetIDsByCode(ParticipantCode.Principal);
            return px.SetEquals(py);
        } // if

        return false;
    } // private static bool PrimaryCompareMethodB(Tag, Tag)

    /// <summary>
    /// Multiple-participant compare where participant set is the same.  These
    /// tagGroups are those that multiple independent principals (matching sets),
    /// and also compares the Label property.  Used for the Other tag group.
    /// </summary>
    private static bool PrimaryCompareMethodC(Tag x, Tag y)
    {
        // Also requires equal labels, so differently labelled Other tags each keep their own
        // primary.
        if ((x.TagType.Group == y.TagType.Group) && (x.TagType.Label == y.TagType.Label))
        {
            SortedSet<int> px = x.Participants.GetIDsByCode(ParticipantCode.Principal);
            SortedSet<int> py = y.Participants.GetIDsByCode(ParticipantCode.Principal);
            return px.SetEquals(py);
        } // if

        return false;
    } // private static bool PrimaryCompareMethodC(Tag, Tag)
} // public sealed class PrimaryAssignment
