/*
 * Constructing a Tree clears the static Database and installs fresh indexes for people, sources
 * and repositories, plus six tag types, so earlier tests' data is gone. The tests must therefore
 * not run in parallel, which the collection definition below makes sure of. Person, Event and
 * Family add tags, participants and family links directly. Finish must come after the last family
 * so that primary assignment sees every link. Date is static and can be used without a tree.
 */
using CalnoVia.Genealogy;
using CalnoVia.Utility;
using Xunit;

namespace CalnoVia.Tests.Genealogy;

/// <summary>Tests that fill the static Database run one at a time.</summary>
[CollectionDefinition("Genealogy database", DisableParallelization = true)]
public sealed class DatabaseCollection;

/// <summary>
/// Builds a small family tree in the static Database, the way the GEDCOM conversion does:
/// people with name and event tags, families with parent and child participants.
/// </summary>
internal sealed class Tree
{
    /// <summary>
    /// Instance fields that the constructor registers in the global TagTypes; a later Tree replaces
    /// them.
    /// </summary>
    public readonly GenTagType NameType = new("Name", TagGroup.Name);
    public readonly GenTagType BirthType = new("Birth", TagGroup.Birth);
    public readonly GenTagType DeathType = new("Death", TagGroup.Death);
    public readonly GenTagType BurialType = new("Burial", TagGroup.Burial);
    public readonly GenTagType MarriageType = new("Marriage", TagGroup.Marriage);
    public readonly GenTagType ResidenceType = new("Residence", TagGroup.Other);
    /// <summary>
    /// Family IDs count up from 1 in each Tree.
    /// </summary>
    private int _familyId;

    public Tree()
    {
        Database.Clear();
        Database.People = new IndexById<Person>(16);
        Database.Sources = new IndexById<Source>(4);
        Database.Repositories = new IndexById<Repository>(4);
        Database.TagTypes = new GenTagTypes();
        foreach (var t in new[] { NameType, BirthType, DeathType, BurialType, MarriageType, ResidenceType })
            Database.TagTypes.AddTagType(t);
    }

    public static GenDateRange Date(string text)
    {
        var range = new GenDateRange();
        // Parse fills the range it is given; text it cannot read still returns a range, marked
        // irregular.
        GenDate.genDateParser.Parse(range, text);
        return range;
    }

    public Person Person(int id, char gender, string given, string surname, string? born = null, string? died = null)
    {
        var person = new Person(id) { Gender = gender };
        // Each person gets one name tag with Given and Surname parts, with the person as
        // principal.
        var name = new TagName(NameType, person);
        name.Parts["Given"] = given;
        name.Parts["Surname"] = surname;
        name.Participants.Add(new Participant(person, ParticipantCode.Principal, false, "Principal"));
        person.AddTag(name);
        // Added after the name, so a person's tags are in the order name, birth, death.
        if (born != null) Event(person, BirthType, born);
        if (died != null) Event(person, DeathType, died);
        Database.People.AddItem(person, id);
        return person;
    }

    public TagEvent Event(Person person, GenTagType type, string date, string? place = null)
    {
        // Date is called twice, giving two separate ranges, so resetting SortDate leaves Date
        // untouched.
        var tag = new TagEvent(type) { Date = Date(date), SortDate = Date(date) };
        if (place != null)
        {
            // Place ID is the person ID times ten plus the tag count: person 3 with two tags gives
            // 32.
            var p = new Place(person.ID * 10 + person.Tags.Count, 1);
            p.Parts["@Full"] = place;
            tag.AddPlace(p);
        }
        tag.Participants.Add(new Participant(person, ParticipantCode.Principal, false, "Principal"));
        person.AddTag(tag);
        return tag;
    }

    public Family Family(Person? father, Person? mother, params Person[] children)
    {
        var family = new Family(++_familyId);
        if (father != null) { family.Participants.Add(new Participant(father, ParticipantCode.Father, true)); father.Families.Add(family); }
        if (mother != null) { family.Participants.Add(new Participant(mother, ParticipantCode.Mother, true)); mother.Families.Add(family); }
        foreach (var child in children)
        {
            // Any gender other than 'F' makes the child a Son.
            family.Participants.Add(new Participant(child, child.Gender == 'F' ? ParticipantCode.Daughter : ParticipantCode.Son, true));
            child.Families.Add(family);
        }
        return family;
    }

    /// <summary>Primary name, birth, death and parents, as after a conversion.</summary>
    public void Finish()
    {
        // Runs over every person in the Database, including people created before this Tree's
        // families.
        foreach (Person person in Database.People)
            PrimaryAssignment.Assign(person);
    }
}
