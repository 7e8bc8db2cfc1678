using System.Xml;
using CalnoVia.Genealogy;
using CalnoVia.Genealogy.Criteria;
using CalnoVia.Properties;
using CalnoVia.Xml;
using Xunit;

namespace CalnoVia.Tests.Genealogy;

/// <summary>
/// Runs in the "Genealogy database" collection, so xUnit never runs these tests in parallel with
/// other tests that use the static Database.
/// </summary>
[Collection("Genealogy database")]
public class CriteriaTests
{
    /// <summary>
    /// Builds a context whose only definition is "page.filter". TreeExplainer takes its heading
    /// from that definition's name. ParentElement is the file's root element.
    /// </summary>
    private static PropertiesContext Context(out PropertyDefinitions definitions)
    {
        var document = new XmlDocument();
        document.LoadXml("<definitions><p k='page.filter' name='People shown' type='text'/></definitions>");
        definitions = new PropertyDefinitions();
        definitions.Load(document, new XmlResolveInclude());
        var file = new PropertyFile(definitions);
        return new PropertiesContext(definitions, file) { ParentElement = file.DocumentElement };
    }

    /// <summary>
    /// Returns the root element of the parsed markup. Each call gets its own XmlDocument.
    /// </summary>
    private static XmlElement Criteria(string xml)
    {
        var document = new XmlDocument();
        document.LoadXml(xml);
        return document.DocumentElement!;
    }

    // Women, except person 3, who have a birth or a death on record.
    private const string PeopleCriteria = """
        <p k="criteria-tree">
          <p k="criteria-person-gender"><p k="criteria.gender" v="female"/></p>
          <p k="criteria-not">
            <p k="criteria-person-id"><p k="criteria.subject" v="3"/><p k="criteria-person-id.operator" v="equal-to"/></p>
          </p>
          <p k="criteria-and-or">
            <p k="criteria.operator-boolean" v="or"/>
            <p k="criteria-primary-birth"><p k="criteria-tree-events"/></p>
            <p k="criteria-primary-death"><p k="criteria-tree-events"/></p>
          </p>
        </p>
        """;

    [Fact]
    public void DnaXDescendant_WithSpouses_WalksASpouseWhoIsAlsoADescendant()
    {
        PropertiesContext pc = Context(out _);
        var tree = new Tree();
        Person subject = tree.Person(1, 'F', "Ann", "Smith");
        Person daughter1 = tree.Person(2, 'F', "Mary", "Smith");
        Person daughter2 = tree.Person(3, 'F', "Jane", "Smith");
        Person grandson = tree.Person(4, 'M', "John", "Brown");
        Person granddaughter = tree.Person(5, 'F', "Lucy", "Green");
        Person son = tree.Person(6, 'M', "Tom", "Brown");
        tree.Family(null, subject, daughter1, daughter2);
        tree.Family(null, daughter1, grandson);
        tree.Family(null, daughter2, granddaughter);
        // Cousins who married: the granddaughter passes her X line on to her son.
        tree.Family(grandson, granddaughter, son);

        // Spouses are included, and the grandson is both a descendant of person 1 and the
        // granddaughter's husband. The walk must still carry the X line on to the son.
        // include-subject 0 keeps person 1 out.
        CriteriaTerm xLine = CriteriaTree.GetFilter(pc, Criteria("""
            <p k="criteria-tree">
              <p k="criteria-dna-desc">
                <p k="criteria.dna-type" v="x"/><p k="criteria.subject" v="1"/><p k="criteria.max-generations" v="5"/>
                <p k="criteria.include-spouses" v="1"/><p k="criteria.include-subject" v="0"/>
              </p>
            </p>
            """));
        Assert.True(xLine.Evaluate(son));
    }

    [Fact]
    public void CriteriaTree_FiltersPeopleTagsAndCitations()
    {
        PropertiesContext pc = Context(out _);
        var tree = new Tree();
        Person mary = tree.Person(1, 'F', "Mary", "Smith", born: "1850");
        Person john = tree.Person(2, 'M', "John", "Smith", born: "1848");
        Person ann = tree.Person(3, 'F', "Ann", "Smith", born: "1875");
        Person jane = tree.Person(4, 'F', "Jane", "Smith");
        tree.Finish();

        CriteriaTerm people = CriteriaTree.GetFilter(pc, Criteria(PeopleCriteria));
        // Only Mary passes. John is male, Ann is person 3, and Jane has neither a birth nor a
        // death.
        Assert.Equal([1], Database.People.Cast<Person>().Where(people.Evaluate).Select(p => p.ID));
        // With no criteria element the filter passes everyone, even Jane, who fails
        // PeopleCriteria.
        Assert.True(CriteriaTree.GetFilter(pc, null).Evaluate(jane));

        // Age at death over 40, from exact dates only.
        Person old = tree.Person(5, 'M', "Old", "Smith", born: "12 MAR 1820", died: "1 JAN 1890");
        Person young = tree.Person(6, 'M', "Young", "Smith", born: "1 JAN 1850", died: "1 JAN 1880");
        Person guess = tree.Person(7, 'M', "Guess", "Smith", born: "ABT 1800", died: "1890");
        tree.Finish();
        CriteriaTerm olderThan40 = CriteriaTree.GetFilter(pc, Criteria("""
            <p k="criteria-tree">
              <p k="criteria-person-age">
                <p k="criteria-person-age.age-type" v="at-death"/><p k="criteria.operator-numeric" v="greater-than"/>
                <p k="criteria.count-years" v="40"/><p k="criteria.allow-approximate" v="0"/>
              </p>
            </p>
            """));
        // Old lived from 12 Mar 1820 to 1 Jan 1890, 69 years. Young lived 30 years. Guess would be
        // about 90, but allow-approximate 0 rejects his "ABT" birth.
        Assert.Equal([true, false, false], new[] { old, young, guess }.Select(olderThan40.Evaluate));

        CriteriaTerm births = CriteriaTree.GetFilter(pc, Criteria("""
            <p k="criteria-tree-events">
              <p k="criteria-event-group"><p k="criteria-event-group.operator" v="equals"/><p k="criteria-event-group.group" v="Birth"/></p>
            </p>
            """));
        // Of Mary's tags, only the birth is in the Birth group.
        Assert.Equal([TagGroup.Birth], mary.Tags.Where(t => births.Evaluate(mary, t)).Select(t => t.TagType.Group));

        // Exact ("unmodified") year dates only: an "after" date or a text date does not pass.
        CriteriaTerm exactYears = CriteriaTree.GetFilter(pc, Criteria("""
            <p k="criteria-tree-events">
              <p k="criteria-tag-date-restriction">
                <p k="criteria-tag-date-restriction.regular" v="1"/><p k="criteria-tag-date-restriction.year" v="1"/>
                <p k="criteria-tag-date-restriction.unmodified" v="1"/>
              </p>
            </p>
            """));
        TagEvent after = tree.Event(jane, tree.DeathType, "AFT 1900");
        TagEvent text = tree.Event(jane, tree.ResidenceType, "in the spring");
        // Mary's birth is the plain year "1850", with no qualifier.
        Assert.True(exactYears.Evaluate(mary, mary.Birth!));
        Assert.False(exactYears.Evaluate(jane, after));
        Assert.False(exactYears.Evaluate(jane, text));

        CriteriaTerm citations = CriteriaTree.GetFilter(pc, Criteria("""
            <p k="criteria-tree-citations">
              <p k="criteria-citation-part">
                <p k="criteria-citation-part.part" v="Title"/><p k="criteria-citation-part.from" v="citation-or-source"/>
                <p k="criteria-citation-part.operator" v="contains"/><p k="criteria-citation-part.comparand" v="Census"/>
              </p>
            </p>
            """));
        var census = new Source(1);
        census.Parts["Title"] = "1851 Census";
        // The part is read from the citation or its source, so the source title "1851 Census"
        // matches "Census". Source 2 has no title and fails.
        Assert.True(citations.Evaluate(new Citation(census)));
        Assert.False(citations.Evaluate(new Citation(new Source(2))));
    }

    [Fact]
    public void DescendantGenerations_ReportsAPersonAddedLaterAsUnrelated()
    {
        PropertiesContext pc = Context(out _);
        var tree = new Tree();
        Person john = tree.Person(1, 'M', "John", "Smith");
        Person ann = tree.Person(2, 'F', "Ann", "Smith");
        tree.Family(john, null, ann);

        CriteriaTerm children = CriteriaTree.GetFilter(pc, Criteria("""
            <p k="criteria-tree">
              <p k="criteria-descendant-generations">
                <p k="criteria.subject" v="1"/><p k="criteria.include-spouses" v="0"/>
                <p k="criteria.generations-min" v="1"/><p k="criteria.generations-max" v="1"/>
              </p>
            </p>
            """));
        // Person 3 is created after the filter is built. The filter must still evaluate him, and
        // treat him as unrelated.
        Person later = tree.Person(3, 'M', "Tom", "Brown");
        // John is generation 0, below the minimum of 1. Ann, his child, is generation 1.
        Assert.Equal([false, true, false], new[] { john, ann, later }.Select(children.Evaluate));
    }

    [Fact]
    public void TreeExplainer_DescribesTheTerms()
    {
        PropertiesContext pc = Context(out PropertyDefinitions definitions);
        string text = new TreeExplainer().Explain(pc, definitions["page.filter"]!, Criteria(PeopleCriteria));
        string[] lines = text.Split(["\r\n", "\n"], StringSplitOptions.None);
        // The heading is the definition's name, followed by one blank line.
        Assert.Equal("People shown", lines[0]);
        Assert.Equal("", lines[1]);
        Assert.Contains("Genders: F=True, M=False, U=False", lines);
        // Tabs follow the nesting: the person-id operator sits two levels down, under
        // criteria-not. Primary Birth sits one level down, under criteria-and-or.
        Assert.Contains("\t\tOperator: equal-to", lines);
        Assert.Contains("At least one must pass (OR)", lines);
        Assert.Contains("\tPrimary Birth: ", lines);
    }

    [Fact]
    public void DescendantOf_SelectsWithinTheLimitAPersonFirstReachedByALongerPath()
    {
        PropertiesContext pc = Context(out _);
        var tree = new Tree();
        Person subject = tree.Person(1, 'M', "John", "Smith");
        Person son1 = tree.Person(2, 'M', "Henry", "Smith");
        Person son2 = tree.Person(3, 'M', "Tom", "Smith");
        Person granddaughter = tree.Person(4, 'F', "Ann", "Smith");
        Person child = tree.Person(5, 'M', "Will", "Smith");
        Person grandchild = tree.Person(6, 'F', "Lucy", "Smith");
        tree.Family(subject, null, son1, son2);
        tree.Family(son1, null, granddaughter);
        // An uncle marries his niece: their child is generation 2 through him, 3 through her.
        tree.Family(son2, granddaughter, child);
        tree.Family(child, null, grandchild);

        // With a maximum of 3, the grandchild passes only if her shortest depth is kept: 3 through
        // Tom, 4 through Ann. The depth of whichever path reaches her first must not be used.
        CriteriaTerm descendants = CriteriaTree.GetFilter(pc, Criteria("""
            <p k="criteria-tree">
              <p k="criteria-descendant-of">
                <p k="criteria.subject" v="1"/><p k="criteria.max-generations" v="3"/>
                <p k="criteria.include-spouses" v="0"/><p k="criteria.include-subject" v="0"/>
              </p>
            </p>
            """));
        Assert.True(descendants.Evaluate(grandchild));
    }
}
