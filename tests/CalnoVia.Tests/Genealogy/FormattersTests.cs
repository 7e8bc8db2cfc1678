/*
 * Checks how names, places, sources and citations become text. Each formatter reads the same Parts
 * dictionary of a tag and lays it out in its own way. The template formatters take a Parser and
 * bracketed [Part] templates, and a source template maker builds one formatter per source type
 * from three templates. The last test builds a CitationContext from an in-memory property document
 * holding one repository rule. It checks that AddReference gives each distinct citation text one
 * number, ignoring case, and turns a matching record ID into a link.
 */
using CalnoVia.Genealogy;
using CalnoVia.Properties;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using Xunit;

namespace CalnoVia.Tests.Genealogy;

public class FormattersTests
{
    /// <summary>
    /// Sets all six parts, empty strings included, so each formatter's handling of empty parts is
    /// tested.
    /// </summary>
    private static TagName Name(string title, string given, string nickname, string preSurname, string surname, string suffix)
    {
        var name = new TagName(new GenTagType("Name", TagGroup.Name));
        name.Parts["Title"] = title;
        name.Parts["Given"] = given;
        name.Parts["Nickname"] = nickname;
        name.Parts["PreSurname"] = preSurname;
        name.Parts["Surname"] = surname;
        name.Parts["Suffix"] = suffix;
        return name;
    }

    [Fact]
    public void Names_FormatInEachLayout()
    {
        TagName name = Name("Dr.", "John Fitzgerald", "Jack", "van", "Smith", "Jr.");
        // Standard order: title, given names, nickname quoted in parentheses, pre-surname and
        // surname, then the suffix after a comma.
        Assert.Equal("Dr. John Fitzgerald (\"Jack\") van Smith, Jr.", name.Format(new FormatNameStandard()));
        // UseMiddleInitials keeps the first given name and shortens the rest, so "Fitzgerald"
        // becomes "F.".
        Assert.Equal("Dr. John F. (\"Jack\") van Smith, Jr.", name.Format(new FormatNameStandard { UseMiddleInitials = true }));
        // Surname-first moves the title behind the comma; the next line shows that an empty title
        // leaves no extra space.
        Assert.Equal("van Smith, Dr. John Fitzgerald (\"Jack\") Jr.", name.Format(new FormatNameSurnameFirst()));
        Assert.Equal("van Smith, John Fitzgerald (\"Jack\") Jr.", Name("", "John Fitzgerald", "Jack", "van", "Smith", "Jr.").Format(new FormatNameSurnameFirst()));
        Assert.Equal("van Smith", name.Format(new FormatNameSurnameOnly()));
        // The GEDCOM layout marks the surname with slashes, keeping the pre-surname outside them.
        Assert.Equal("Dr. John Fitzgerald (\"Jack\") van /Smith/, Jr.", name.Format(new FormatNameGedcom()));

        // The sort key puts the surname first; no leading separator when a part is missing.
        Assert.Equal("van Smith, John Fitzgerald, Jr. (\"Jack\") (Dr.)", name.FormatSort(new FormatNameStandard()));
        // A name with only a surname tests the texts FormatNameWithMissing puts in for empty
        // parts.
        TagName bare = Name("", "", "", "", "Smith", "");
        // The given name is empty, so the "?" passed in fills it, after the surname in the sort
        // key and before it in the display form.
        Assert.Equal("Smith, ?", bare.FormatSort(new FormatNameWithMissing("?", "?")));
        Assert.Equal("? Smith", bare.Format(new FormatNameWithMissing("?", "?")));
        Assert.Equal("?", bare.Format(new FormatNameWithMissing("?", "?"), PartsFormatType.Surname));

        // The second template is the sort layout; the assertions show each call using its own
        // template.
        var template = new FormatNameWithTemplate(new Parser(), null, "[Given] [Surname]", "[Surname], [Given]", "template");
        Assert.Equal("John Fitzgerald Smith", name.Format(template));
        Assert.Equal("Smith, John Fitzgerald", name.FormatSort(template));
        Assert.True(template.SurnameIsFirst);
    }

    [Fact]
    public void Places_FormatStandardReverseAndAddress()
    {
        var place = new Place(1, 1);
        place.Parts["Address1"] = "1 Main St";
        place.Parts["City"] = "Springfield";
        place.Parts["State"] = "Ohio";
        place.Parts["Country"] = "USA";
        var full = new Place(2, 1);
        // "@Full" holds the whole place as one string: the standard format uses it as is, and the
        // reverse format splits it at commas and reverses the order.
        full.Parts["@Full"] = "Springfield, Clark, Ohio";

        // GetCleanedPlace trims outer spaces and drops empty comma-separated items: " Leeds, ,UK "
        // gives "Leeds, UK".
        Assert.Equal("Leeds, UK", Place.GetCleanedPlace(" Leeds, ,UK ".AsSpan()));
        Assert.Equal("1 Main St, Springfield, Ohio, USA", place.Format());
        Assert.Equal("Springfield, Clark, Ohio", full.Format());
        // Reverse lists the named parts from the country down to the street.
        Assert.Equal("USA, Ohio, Springfield, 1 Main St", place.Format(new FormatPlaceReverse()));
        Assert.Equal("Ohio, Clark, Springfield", full.Format(new FormatPlaceReverse()));
        // The GEDCOM address puts the street line on its own line, then the city, state and
        // country joined by commas.
        Assert.Equal("1 Main St" + Environment.NewLine + "Springfield, Ohio, USA", place.Format(new FormatPlaceGedcomAddress()));
        // Detail is never set, so its group produces nothing, and the trailing ", " of the last
        // group is not kept.
        Assert.Equal("Springfield, USA", place.Format(new FormatPlaceTemplate(new Parser(), null, "<[Detail], ><[City], ><[Country], >", "template")));
    }

    [Fact]
    public void SourcesAndCitations_FormatFootnotesAndBibliography()
    {
        var source = new Source(3);
        source.Parts["Author"] = "Jane Doe";
        source.Parts["Title"] = "Smiths of Ohio";
        source.Parts["Publication"] = "Columbus, 1950";
        // The citation wraps the source and adds its own Page part.
        var citation = new Citation(source);
        citation.Parts["Page"] = "p. 12";

        // A full footnote is the source text plus ", p. 12". The short footnote drops the
        // publication in parentheses, and the bibliography matches the source's own format.
        Assert.Equal("Jane Doe, Smiths of Ohio (Columbus, 1950)", source.Format());
        Assert.Equal("Jane Doe, Smiths of Ohio (Columbus, 1950), p. 12", citation.Format());
        Assert.Equal("Jane Doe, Smiths of Ohio, p. 12", citation.Format(null, PartsFormatType.ShortFootnote));
        Assert.Equal("Jane Doe, Smiths of Ohio (Columbus, 1950)", source.Format(null, PartsFormatType.Bibliography));

        string nl = Environment.NewLine + "    ";
        // FormatSourceWithNames writes each part that is set as Name:[value], joined by a newline
        // and four spaces; Publication is absent from this short footnote.
        Assert.Equal($"Author:[Jane Doe]{nl}Title:[Smiths of Ohio]{nl}Page:[p. 12]", citation.Format(new FormatSourceWithNames(), PartsFormatType.ShortFootnote));

        var maker = new SourceTemplateMaker(new Parser(), new PartsOnlyDispatcher());
        // The three templates are full footnote, short footnote and bibliography, in that order.
        // HTML such as <i> passes through to the output.
        FormatSourceWithTemplate book = maker.GetFormatter(new NameAlias(), "[Author], <i>[Title]</i>, [Page].", "[Author], [Page].", "[Author]. [Title].", "Book");
        Assert.Equal("Jane Doe, <i>Smiths of Ohio</i>, p. 12.", citation.Format(book, PartsFormatType.FullFootnote));
        Assert.Equal("Jane Doe, p. 12.", citation.Format(book, PartsFormatType.ShortFootnote));
        Assert.Equal("Jane Doe. Smiths of Ohio.", source.Format(book, PartsFormatType.Bibliography));
    }

    [Fact]
    public void CitationNumbering_NumbersEachDistinctReferenceOnce()
    {
        // One online repository: a FamilySearch record ID in the RecordId part becomes a link.
        var values = new System.Xml.XmlDocument();
        // One repository rule. The record ID read from the RecordId part must match the regular
        // expression; %1% takes the captured ID, and %domain% becomes familysearch.org, the listed
        // domain found in the citation URL.
        values.LoadXml("""
            <p version="1">
              <p k="sources.repository-id-field" v="RecordId"/>
              <p k="citation-repositories">
                <p k="citation-repository">
                  <p k="item.enabled" v="1"/><p k="item.title" v="FamilySearch"/><p k="citation-repository.id-field" v="default"/>
                  <p k="citation-repository.pattern" v="^([A-Z0-9]{4}-[A-Z0-9]{3})$"/>
                  <p k="citation-repository.href" v="https://www.%domain%/ark:/61903/1:1:%1%"/>
                  <p k="citation-repository.domains" v="familysearch.org; ancestry.com"/>
                </p>
              </p>
            </p>
            """);
        var definitions = new PropertyDefinitions();
        var file = new PropertyFile(definitions, values);
        // ParentElement is set to the document root so that the context reads the keys loaded
        // above.
        var pc = new PropertiesContext(definitions, file) { ParentElement = file.DocumentElement };
        var context = new CitationContext();
        CitationReferences references = context.NewContext(pc);

        var source = new Source(3);
        // AddReference returns the 1-based number of the text. A repeat that differs only in case
        // gets the earlier number, and a new text gets the next one.
        Assert.Equal(1, references.AddReference(new Citation(source), "Doe, p. 12"));
        Assert.Equal(2, references.AddReference(new Citation(source), "Doe, p. 13"));
        Assert.Equal(1, references.AddReference(new Citation(source), "DOE, P. 12"));
        // A bare text reference is numbered in the same sequence as citations.
        Assert.Equal(3, references.AddReference("Family bible"));
        var online = new NamedParts();
        online["URL"] = "https://www.familysearch.org/search";
        online["RecordId"] = "MX3K-9QZ";
        Assert.Equal(4, references.AddReference(new Citation(source, online), "Census"));
        // Index 3 is the fourth reference, the online citation.
        Assert.Equal(["<a href=\"https://www.familysearch.org/ark:/61903/1:1:MX3K-9QZ\">FamilySearch</a>"], references.GetReferences()[3].ExternalLinks);
        // The source with ID 3 was cited, so it is recorded as present.
        Assert.True(references.ContainsSource(3));
        Assert.Equal(["Doe, p. 12", "Doe, p. 13", "Family bible", "Census"], references.GetReferences().Select(r => r.Text));

        // A nested context numbers from 1 again; releasing it returns to the outer one.
        Assert.Equal(1, context.NewContext(pc).AddReference("Other"));
        context.ReleaseContext();
        Assert.Same(references, context.CurrentContext());
    }
}
