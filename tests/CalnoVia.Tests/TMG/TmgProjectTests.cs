/*
 * Writes small TMG projects with TmgProjectWriter into a temporary folder per test, opens them
 * through Project and checks what comes back. The three checks cover the dataset list, the
 * sentence language chosen from the languages files, and a full load and conversion into people,
 * events, families, places, sources, citations and exhibits. Rows are given per table letter as
 * arrays of field values, so each test states exactly the records its project holds. The
 * constructor sets the static ApplicationInformation before each test, and Dispose removes the
 * folder.
 */
using CalnoVia.Genealogy;
using CalnoVia.Properties;
using CalnoVia.TMG;
using Xunit;

namespace CalnoVia.Tests.TMG;

public class TmgProjectTests : IDisposable
{
    /// <summary>
    /// The [LABELS:] block names role 00001 Principal and role 00002 Witness, and English sentences
    /// for both roles follow it. The Birth and Marriage tag types use this text.
    /// </summary>
    private const string kSentences = "[LABELS:][RL=00001][L=ENGLISH]Principal[RL=00002][L=ENGLISH]Witness[:LABELS]"
        + "[L=ENGLISH][R=00001][P] <[D]> <[L]>[R=00002][W] was there";
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own folder, which Dispose
    /// deletes.
    /// </summary>
    private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tmg-" + Guid.NewGuid().ToString("N"))).FullName;

    public TmgProjectTests()
    {
        // Both values are static and shared across the assembly. One test points RtPath at its own
        // folder, so each test resets both here.
        ApplicationInformation.ApplicationCode = "GS";
        ApplicationInformation.RtPath = new RuntimeConfigurationPath(Path.GetTempPath());
    }

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// Builds a 30-character date field: a leading 1, the eight date digits and 00, then zeros.
    /// Date("19000101") is "1" + "19000101" + "00" followed by 19 zeros. The marriage row writes
    /// its field by hand, with 06 in those two places and a second date after them.
    /// </summary>
    private static string Date(string yyyymmdd) => ("1" + yyyymmdd + "00").PadRight(30, '0');

    /// <summary>
    /// dsid selects the dataset to open, and sentenceCulture is the culture whose language name
    /// SentenceLanguage reports.
    /// </summary>
    private static Project OpenProject(string pjcPath, int dsid = 1, string sentenceCulture = "en")
    {
        var document = new XmlDocument();
        document.LoadXml("<p><p k='tmg.place-l3' v='1'/></p>");
        var definitions = new PropertyDefinitions();
        var english = new GenDateFormatInformationEnglish();
        return new Project(pjcPath, dsid, "en", sentenceCulture, new PrinterCodes(CalnoVia.VariableFormatter.PunctuationHandlerFactory.GetHandler("en")),
            new PropertiesContext(definitions, new PropertyFile(definitions, document)),
            new DateFormatterContext(new GenDateFormat("Aaaa d Mmm yyy"), english, english));
    }

    [Fact]
    public void GetDatasets_ListsTheDatasetTable()
    {
        var writer = new TmgProjectWriter(_dir);
        // The second row begins with DbfWriter.Deleted and is left out of the list, so the IDs
        // shown run 1 and 3.
        writer.Write(new() { ["D"] = [[1, "Main", "C:\\tmg", "", 1, 2], [DbfWriter.Deleted, 2, "Gone", "", "", 1, 2], [3, "Second", "", "note", 1, 2]] });

        var datasets = Project.GetDatasets(writer.PjcPath);

        Assert.Equal(["Main (#1)", "Second (#3)"], datasets.Select(d => $"{d.Name} (#{d.ID})").ToArray());
    }

    [Fact]
    public void SentenceLanguage_TheUsersLanguagesFileComesBeforeTheStockOne()
    {
        // This is the user's real application folder. The test saves any existing file first and
        // restores or deletes it in the finally block.
        string userFolder = Path.Combine(RuntimeConfigurationPath.GetUserApplicationFolder(), "Languages");
        string userFile = Path.Combine(Directory.CreateDirectory(userFolder).FullName, "tmg-languages.xml");
        string? usersOwn = File.Exists(userFile) ? File.ReadAllText(userFile) : null;
        Directory.CreateDirectory(Path.Combine(_dir, "Languages"));
        // The stock file maps cs to CZECH and de to GERMAN.
        File.WriteAllText(Path.Combine(_dir, "Languages", "tmg-languages.xml"), "<languages><culture code='cs' name='CZECH'/><culture code='de' name='GERMAN'/></languages>");
        // Pointing RtPath at the test folder makes the file just written the stock file.
        ApplicationInformation.RtPath = new RuntimeConfigurationPath(_dir);
        var writer = new TmgProjectWriter(_dir);
        writer.Write([]);
        try
        {
            // The file is written inside the try, so the finally block always restores it. It maps
            // cs to ENGLISH, overriding the stock CZECH.
            File.WriteAllText(userFile, "<languages><culture code='cs' name='ENGLISH'/></languages>");
            // A code the user's file lacks falls through to the stock file.
            Assert.Equal(("ENGLISH", "GERMAN"), (OpenProject(writer.PjcPath, sentenceCulture: "cs").SentenceLanguage, OpenProject(writer.PjcPath, sentenceCulture: "de").SentenceLanguage));
        }
        finally
        {
            // null means no file existed before the test, so the one it wrote is removed rather
            // than rewritten.
            if (usersOwn is null)
                File.Delete(userFile);
            else
                File.WriteAllText(userFile, usersOwn);
        }
    }

    [Fact]
    public void LoadAndConvert_BuildsPeopleEventsFamiliesPlaceSourceCitationExhibit()
    {
        var writer = new TmgProjectWriter(_dir);
        // In the F rows, person 4 gets person 1 through tag type 4 (Father-Biological) and person
        // 2 through type 5 (Mother-Biological). That makes person 4 a child in the family that the
        // marriage of persons 1 and 2 forms. The dataset 2 person in $ reuses the number 10 that
        // John has in dataset 1.
        writer.Write(new()
        {
            ["T"] = [
                [1, true, 1, 37, 1, "Name", "NAME", "", "", false, "", true, false, ""],
                [1, true, 2, 2, 4, "Birth", "BIRT", kSentences, "", false, "", true, false, ""],
                [1, true, 3, 3, 6, "Marriage", "MARR", kSentences, "", false, "", true, false, ""],
                [1, true, 4, 4, 2, "Father-Biological", "", "", "", false, "", true, false, ""],
                [1, true, 5, 5, 3, "Mother-Biological", "", "", "", false, "", true, false, ""]],
            ["C"] = [[1, "Checked", "FLAG1", "YN", 1, "", true]],
            ["$"] = [
                [1, 1, 10, "ref-a", 'M', 'N', "", ' ', ' ', '0', '0', new DateTime(2020, 1, 2), "Y"],
                [1, 2, 20, "", 'F', 'Y', "", ' ', ' ', '0', '0', null, "N"],
                [1, 4, 30, "", 'F', 'Y', "", ' ', ' ', '0', '0', null, "N"],
                [2, 3, 10, "other dataset", 'M', 'N', "", ' ', ' ', '0', '0', null, "N"]],
            ["ST"] = [
                [1, 1, "Standard name", "Title,Prefix,Given,PreSurname,Surname,Suffix,Other", "[Given] [Surname]", 'N'],
                [1, 2, "Standard place", "Addressee,Detail,City,County,State,Country,Postal,Phone,LatLong,Temple", "[City]", 'P']],
            ["N"] = [
                [1, 1, 1, "", "", true, "", 1, 1, "", false, false],
                [1, 2, 1, "", "", true, "", 1, 2, "", false, false],
                [1, 4, 1, "", "", true, "", 1, 3, "", false, false]],
            ["ND"] = [[1, "John"], [2, "Smith"], [3, "Mary"], [4, "Jones"]],
            ["NPV"] = [[1, 1, 3, 0, 1], [1, 2, 5, 0, 1], [1, 3, 3, 0, 2], [1, 4, 5, 0, 2]],
            ["I"] = [[1, '_', 1, "pictures/john.jpg", "At [BOLD:]home[:BOLD]", true, 1, "John", 1]],
            ["F"] = [[1, 4, 1, 4, "", 1, true], [1, 4, 2, 5, "", 2, true]],
            ["P"] = [[1, 2, 2, "", ""]],
            ["PD"] = [[5, "Springfield"]],
            ["PPV"] = [[1, 5, 3, 0, 2]],
            ["G"] = [
                [1, 2, 1, 0, Date("19000101"), Date("19000101"), 2, "Born at home||-private", 1, ""],
                [1, 3, 1, 2, "1192506150619260000", Date("19250615"), 0, "", 2, ""],
                [1, 2, 99, 0, Date("19100101"), Date("19100101"), 0, "Nobody's note", 3, ""]], // person #99 doesn't exist
            ["E"] = [[1, 1, 1, "00001", true, 1, "", "", 0], [1, 1, 2, "00001", true, 1, "", "", 0], [1, 2, 2, "00001", true, 2, "", "", 0]],
            ["A"] = [[1, 3, 1, 0, "Book", "[AUTHOR], [TITLE], [EDITOR]<, [VOLUME]>", "[TITLE]", "[TITLE][IF:EDITOR;; (no editor);]", "", "", "", true]],
            ["U"] = [[1, "[AUTHOR]", 6], [1, "[TITLE]", 1]],
            ["M"] = [[1, 1, 7, "Parish register", 0, "", "$!&$!&$!&$!&$!&J. Clerk" + string.Concat(Enumerable.Repeat("$!&", 27)) + "x", "", "", "", 0, 0, 0, 0, 0, 0, ""]],
            ["S"] = [[1, 'E', 1, 1, "page 12", 1, "", false, 1, ""]],
        });

        var project = OpenProject(writer.PjcPath);
        // Convert builds its objects from the tables that LoadTables reads, so this call comes
        // first.
        project.LoadTables(async: true);
        project.Convert();

        var people = project.PersonConverter.People;
        Assert.Equal(3, people.Count); // the person of dataset 2 is left out
        // People is keyed by the third value of each $ row (10, 20, 30) rather than by person ID;
        // Mary is person 2 and the child is person 4.
        var (john, mary) = (people[10], people[20]);
        // Names are shown through their TMG name style.
        Assert.Equal(("John Smith", 'M', "Y"), (john.Name.FormatN(), john.Gender, john.Attributes["Checked"]));
        Assert.Equal("Mary Jones", mary.Name.FormatN());

        var picture = Assert.Single(john.Exhibits);
        Assert.Equal((ExhibitType.Image, "john.jpg", "John"), (picture.ExhibitType, picture.FileName, picture.Title));
        var birth = Assert.IsType<TagEvent>(john.Birth);
        // The birth's place is place 2, whose City part gets Springfield from the PD and PPV rows.
        Assert.Equal((1900, "Springfield"), (birth.Date.Year, birth.Place.Parts["City"]));
        // The memo splits at "||": Note gets "Born at home" and Note2 the text after the bars.
        Assert.Equal("Born at home", birth.Memo["Note"]);
        Assert.Equal("", birth.Memo["Note2"]); // "-private" is excluded text

        var family = Assert.Single(john.Families);
        // Both spouses hold the same family object, not two separate copies.
        Assert.Same(family, Assert.Single(mary.Families));
        Assert.Equal("Marriage", family.Marriage.TagType.Name);
        // TMG date: modifier 6 (between) with a second date.
        Assert.Equal((GenDateRangeType.BetweenAnd, 1925, 6, 1926), (family.Marriage.Date.RangeType, (int)family.Marriage.Date.Date1.Year, (int)family.Marriage.Date.Date1.Month, (int)family.Marriage.Date.Date2.Year));
        // The child of both joins their marriage family.
        Assert.True(family.Participants.Get(people[30]).IsChild);

        var source = Assert.Single(project.SourceConverter.Sources);
        // The source type's footnote template; a missing element outside a conditional is named.
        Assert.Equal("J. Clerk, Parish register, unknown editor.", source.Formatter.Format(source.Parts, PartsFormatType.FullFootnote));
        // A comparison sees a missing element as empty, not as its "unknown" text.
        Assert.Equal("Parish register (no editor).", source.Formatter.Format(source.Parts, PartsFormatType.Bibliography));
        // One separator more than the 32 groups stays in the last group's text.
        Assert.Equal("$!&x", source.Parts["RM"]);
        // The single S row cites source 1 for event 1, the birth, and its detail "page 12" becomes
        // the citation's CD part.
        var citation = Assert.Single(birth.Citations);
        Assert.Same(source, citation.Source);
        Assert.Equal("page 12", citation.Parts["CD"]);
    }
}
