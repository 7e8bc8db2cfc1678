/*
 * Each test starts from a small family tree built in the constructor through Tree, which clears
 * and refills the static Database. Finish then runs primary assignment, which gives people a
 * primary name, birth, death and parents. The tests cover burial dates, the name picklist,
 * deciding who may be living, person filters and sorting. They also cover relationship calculation
 * and wording, ancestor and descendant sets, ethnicity estimates and the JSON index entry.
 */
using System.Globalization;
using CalnoVia.Genealogy;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using Xunit;

namespace CalnoVia.Tests.Genealogy;

/// <summary>
/// Three generations: William and Sarah, their children Thomas and Alice; Thomas's son James and
/// Alice's daughter Rose.
/// </summary>
[Collection("Genealogy database")]
public class PeopleTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own freshly built tree.
    /// </summary>
    private readonly Tree _tree = new();
    private readonly Person _william, _sarah, _thomas, _alice, _james, _rose, _emma;

    public PeopleTests()
    {
        // William has an exact death date. James and Emma have no dates, and Emma belongs to no
        // family.
        _william = _tree.Person(1, 'M', "William", "Brown", "1820", "3 MAY 1890");
        _sarah = _tree.Person(2, 'F', "Sarah", "Green", "1825");
        _thomas = _tree.Person(3, 'M', "Thomas", "Brown", "1850");
        _alice = _tree.Person(4, 'F', "Alice", "Brown", "1852");
        _james = _tree.Person(5, 'M', "James", "Brown");
        _rose = _tree.Person(6, 'F', "Rose", "Hill", "2001");
        _emma = _tree.Person(7, 'F', "Emma", "Hill");
        // A burial dated only to the month, used by the burial test below.
        _tree.Event(_william, _tree.BurialType, "MAY 1890");
        _tree.Family(_william, _sarah, _thomas, _alice);
        // One-parent families: James has no mother and Rose no father.
        _tree.Family(_thomas, null, _james);
        _tree.Family(null, _alice, _rose);
        // Must follow the last family, because parents are taken from family participants.
        _tree.Finish();
    }

    [Fact]
    public void PrimaryAssignment_SetsNameEventsAndParents()
    {
        Assert.Equal("Brown", _william.Name.Parts["Surname"]);
        Assert.Equal(1820, _william.Birth!.Date.Year);
        Assert.Same(_william, _thomas.Father);
        Assert.Same(_sarah, _thomas.Mother);
        Assert.Null(_rose.Father);

        // An exact death date gives a burial with no day of its own the day after death.
        TagEvent burial = _william.Tags.OfType<TagEvent>().Single(t => t.TagType.Group == TagGroup.Burial);
        // Clearing SortDate lets SetBurialDate fill it, and it returns true when it has done so.
        burial.SortDate = GenDateRange.Unassigned;
        Assert.True(_william.SetBurialDate());
        Assert.Equal("4 May 1890", burial.SortDate.Format());
    }

    [Fact]
    public void Picklist_ListsTheNamesBySortKey()
    {
        // Setting Picklist to null makes the next read rebuild it from Database.People, sorted by
        // "Surname, Given".
        Database.Picklist = null!;
        Assert.Equal(["Brown, Alice", "Brown, James", "Brown, Thomas", "Brown, William", "Green, Sarah", "Hill, Emma", "Hill, Rose"],
            Database.Picklist.Select(e => e.Name));
        // Index 3 is William, with years taken from his birth and death events.
        Assert.Equal((1820, 1890), (Database.Picklist[3].BirthYear, Database.Picklist[3].DeathYear));
    }

    [Fact]
    public void Living_IsDecidedFromEventsSpousesAndDescendants()
    {
        Assert.False(_william.Living);   // death event
        // The assertions show AnalyzeNotLiving returning false for people judged dead and true for
        // those who may still be living.
        Assert.False(_sarah.AnalyzeNotLiving());   // born long ago
        Assert.False(_james.AnalyzeNotLiving());   // no dates, but his father was born in 1850
        Assert.True(_rose.AnalyzeNotLiving());     // born 2001
        Assert.True(_emma.AnalyzeNotLiving());     // nothing known
    }

    [Fact]
    public void PersonFilter_ShowsTagsByGroupAndArea()
    {
        var filter = new PersonFilter(null!);
        // Only the PrincipalBDB area is enabled, so Thomas's birth shows, while the residence tag,
        // in the Other group, does not.
        filter.SetFilter(PersonFilterGroup.IncludedUnlimited, PersonFilterArea.PrincipalBDB, true);
        Participant principal = _thomas.Birth!.Participants[0];
        Assert.True(filter.ShowTag(principal, _thomas.Birth));
        TagEvent residence = _tree.Event(_thomas, _tree.ResidenceType, "1880");
        Assert.False(filter.ShowTag(residence.Participants[0], residence));

        // A witness is shown only while a principal of the tag may show it.
        filter.SetFilter(PersonFilterGroup.IncludedUnlimited, PersonFilterArea.Witness, true);
        var witness = new Participant(_sarah, ParticipantCode.Witness, false, "Witness");
        _thomas.Birth.Participants.Add(witness);
        Assert.True(filter.ShowTag(witness, _thomas.Birth));
        // Limited takes Thomas out of the IncludedUnlimited group, so his principal role no longer
        // lets the witness show.
        _thomas.Limited = PersonLimited.Limited;
        Assert.False(filter.ShowTag(witness, _thomas.Birth));
        Assert.False(filter.ShowPersonByArea(_thomas, PersonFilterArea.PrincipalBDB));
        // A filter key joins short forms of the group and area with dashes.
        Assert.Equal("inc-lim-witness", filter.GetFilterKey(PersonFilterGroup.IncludedLimited, PersonFilterArea.Witness));
    }

    [Fact]
    public void Sort_OrdersPeopleByBirthIdAndName()
    {
        List<Person> people = [_alice, _james, _william, _thomas];
        Person.Sort(people, "by-birth", CultureInfo.InvariantCulture);
        // James has no birth date and sorts first, followed by the years 1820, 1850 and 1852.
        Assert.Equal([5, 1, 3, 4], people.Select(p => p.ID));
        Person.Sort(people, "by-id", CultureInfo.InvariantCulture);
        Assert.Equal([1, 3, 4, 5], people.Select(p => p.ID));
        Person.Sort(people, "by-name", CultureInfo.InvariantCulture);
        // All four share the surname Brown, so the given name decides the order.
        Assert.Equal(["Alice", "James", "Thomas", "William"], people.Select(p => p.Name.Parts["Given"]));
    }

    [Fact]
    public void Relationships_AreCalculatedAndWordedFromTheTemplates()
    {
        // The calculator has James as the subject. Rose is two generations below William on each
        // side: James, Thomas, William and Rose, Alice, William.
        var calculator = new RelationshipCalculator(Database.People, _james);
        Relationship cousin = calculator.FindRelationship(_rose)!;
        Assert.Equal((2, 2), (cousin.GenerationsToTarget, cousin.GenerationsToSubject));
        Assert.Same(_william, calculator.CommonAncestor);
        // A second lookup reads the cached record and still names the common ancestor.
        calculator.FindRelationship(_rose);
        Assert.Same(_william, calculator.CommonAncestor);

        string path = Path.Combine(AppContext.BaseDirectory, "Languages", "en-relationships.xml");
        // DistantRelationship is the template that GetTemplate gives when no template in the file
        // fits, as the later assertion checks.
        var templates = new RelationshipTemplates(path) { DistantRelationship = new RelationshipTemplate("relative", null, null) };
        var parser = new Parser();
        var text = new RelationshipText(parser, Database.People) { RelationshipTemplates = templates };
        text.AddTarget(_james);
        // Words formats the first template chosen for the subject, which describes that subject's
        // relation to James.
        string Words(Person subject) => new Formatter().Format(new PartsOnlyDispatcher(), text.GetTemplates(subject)[0].Template, new StringBuilder()).ToString();
        Assert.Equal("first cousin", Words(_rose));
        Assert.Equal("grandmother", Words(_sarah));
        Assert.Equal("aunt", Words(_alice));
        Assert.Equal("father", Words(_thomas));
        Assert.Same(templates.DistantRelationship, templates.GetTemplate(new Relationship(0, 1, 100, 0)));

        // The subject and spouses are excluded, leaving William, Sarah and Thomas.
        var ancestors = new Ancestors(_james.ID, -1, includeSpouses: false, includeSubject: false, Database.People);
        Assert.Equal([1, 2, 3], Database.People.Cast<Person>().Where(ancestors.IsAncestor).Select(p => p.ID));
        var descendants = new Descendants(_william);
        descendants.AddDescendants();
        // The start person William is included, while Sarah (2) and Emma (7) are not.
        Assert.Equal([1, 3, 4, 5, 6], descendants.Select(n => n.Person!.ID).OrderBy(id => id));
    }

    [Fact]
    public void Ethnicity_IsEstimatedFromTheAncestors()
    {
        var ethnicityType = new GenTagType("Ethnicity", TagGroup.Other);
        // Only William and Sarah carry an ethnicity.
        foreach (var (person, value) in new[] { (_william, "English"), (_sarah, "Irish") })
        {
            var tag = new TagEvent(ethnicityType);
            tag.Memo["Text"] = value;
            person.AddTag(tag);
        }
        var ethnicities = new Ethnicities(new EthnicityReader(ethnicityType.Key), "Unknown");
        // Thomas takes half from each parent. Rose takes Alice's half, split 25 and 25, and her
        // unknown father's half goes to "Unknown". Emma has no known ancestry, so her list is
        // empty.
        Assert.Equal([("English", 50f), ("Irish", 50f)], ethnicities.GetEthnicityAsList(_thomas.ID).Select(e => (e.Name, e.Percentage)).OrderBy(e => e.Name));
        Assert.Equal([("English", 25f), ("Irish", 25f), ("Unknown", 50f)], ethnicities.GetEthnicityAsList(_rose.ID).Select(e => (e.Name, e.Percentage)).OrderBy(e => e.Name));
        Assert.Empty(ethnicities.GetEthnicityAsList(_emma.ID));
    }

    [Fact]
    public void JsonBuilder_WritesTheIndexEntry()
    {
        var strings = new JsonStringCollection();
        var json = new JsonBuilder { NameStrings = strings, MissingGiven = "?", MissingSurname = "?" };
        var sb = new StringBuilder();
        json.AppendNames(sb, _thomas, [_alice.Name]).Append(',');
        // With Thomas's birth in 1850, 2100 minus 1850 gives 250; he has no death, so one year is
        // written.
        json.AppendIdentity(sb, _thomas, new PersonGroupAndPage(60, 50)).Append(',');
        json.AppendGender(sb, _thomas);
        // Surname and given name numbers from the shared table ("Brown" = 1 is reused), then
        // group, page (ID 60 at 50 a page), ID and the years as 2100 minus the year.
        Assert.Equal("n:[[1,2],[1,3]],u:[1,2,3,250],g:\"m\"", sb.ToString());
        // A string already in the table returns its existing number instead of being added again.
        Assert.Equal(1, strings.AddString("Brown"));
    }
}
