/*
 * Every test runs the same steps through the shared helpers. It writes bytes to a uniquely named
 * temp file, loads them with Load, and asserts on the document's ID-keyed indexes (PersonIndex,
 * FamilyIndex, SourceIndex, NoteIndex, RepositoryIndex) or on text written by GedcomOutputStream.
 * Sample, WriteFile and Load are internal static so that GedcomConvertTests can reuse them; that
 * class then converts the loaded document into the static Database. The cases cover header
 * encoding detection, records split across a small read buffer, value splitting and at-sign
 * escaping on output, Family Historian note markup, and source templates from two applications.
 */
using CalnoVia.GEDCOM;
using CalnoVia.Genealogy;
using CalnoVia.Genealogy.FamilyHistorian;
using CalnoVia.Genealogy.FamilyHistorian.FTF;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using Xunit;

namespace CalnoVia.Tests.GEDCOM;

/// <summary>
/// Each test writes a small GEDCOM file and reads it as a caller does: preview, the shipped
/// loader rules (DEFAULT, then the set of the file's HEAD.SOUR), GedDocument, GedFile.
/// </summary>
public class GedcomTests
{
    /// <summary>
    /// The rules file is looked up beside the test assembly; Load reads both rule sets from it.
    /// </summary>
    private static readonly string RulesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gedcom-rules.xml");

    /// <summary>
    /// People, a family, a source with a repository, a note; it ends without TRLR.
    /// </summary>
    internal const string Sample =
        "0 HEAD\n1 SOUR Other\n1 GEDC\n2 VERS 5.5.1\n2 FORM LINEAGE-LINKED\n1 CHAR UTF-8\n" +
        "0 @I1@ INDI\n1 NAME John /Smith/ Jr\n1 SEX m\n1 BIRT\n2 DATE 12 MAR 1850\n2 PLAC Leeds, Yorkshire\n2 SOUR @S1@\n3 PAGE p. 4\n" +
        "1 NOTE @N1@\n1 FAMS @F1@\n" +
        "0 @I2@ INDI\n1 NAME Mary /Jones/\n1 SEX F\n1 FAMS @F1@\n1 SOUR @S1@\n" +
        "0 @F1@ FAM\n1 HUSB @I1@\n1 WIFE @I2@\n1 MARR\n2 DATE ABT 1875\n" +
        "0 @S1@ SOUR\n1 TITL Parish register\n1 AUTH Church of England\n1 REPO @R1@\n" +
        "0 @N1@ NOTE A long\n1 CONC  note\n1 CONT second line\n" +
        "0 @R1@ REPO\n1 NAME County Archives\n1 ADDR\n2 CITY Leeds\n2 CTRY England\n";

    /// <summary>
    /// A GUID in the name keeps files from tests that run in parallel apart.
    /// </summary>
    internal static string WriteFile(byte[] bytes)
    {
        string path = Path.Combine(Path.GetTempPath(), "gedcom-" + Guid.NewGuid().ToString("N") + ".ged");
        File.WriteAllBytes(path, bytes);
        return path;
    }

    /// <summary>
    /// Encoding.UTF8.GetBytes writes no byte order mark, unlike the UTF-8 file built by hand in the
    /// preview test.
    /// </summary>
    internal static string WriteFile(string text) => WriteFile(Encoding.UTF8.GetBytes(text));

    /// <summary>
    /// bufferSize goes straight to GedFile.Load; the linking test lowers it to 16 to force lines
    /// across buffer ends.
    /// </summary>
    internal static GedDocument Load(string path, ISourceTemplateMaker? templateMaker = null, int bufferSize = 32768)
    {
        var preview = new GedcomPreviewLoader(path);
        var rules = new GedcomLoaderRules();
        rules.LoadRuleTagSet(RulesPath, "DEFAULT");
        // The second set is chosen by the header's SOUR and VERS values; rules.Application then
        // names the application, which the RootsMagic test reads back as SourceApplication.
        rules.LoadRuleTagSet(RulesPath, preview.SourRecordValue, preview.VersRecordValue);

        var doc = new GedDocument(preview.FileEncoding)
        {
            SourceApplication = rules.Application,
            SourceApplicationVersion = preview.VersRecordValue,
            SourceTemplateMaker = templateMaker
        };
        // When VERS is missing or its major part is not a number, TryParse fails and major stays
        // 0.
        int.TryParse(rules.GetMajorVersion(preview.VersRecordValue.AsSpan()), out int major);
        doc.SourceApplicationMajorVersion = major;
        // The factory tags, tag types and source keywords are all set on the document before
        // GedFile.Load reads the body.
        rules.AddTagsToFactory(doc.ElementFactory);
        rules.AddTagTypesToDocument(doc);
        rules.AddSourceKeywordsToDocument(doc);
        new GedFile(doc).Load(path, preview.FileEncoding, bufferSize);
        return doc;
    }

    [Fact]
    public void Preview_ReadsEncodingAndSourceOfUtf8AnselAndCodePageHeaders()
    {
        // UTF-8 with a byte order mark and CRLF lines.
        byte[] utf8 = [0xEF, 0xBB, 0xBF, .. Encoding.ASCII.GetBytes("0 HEAD\r\n1 SOUR RootsMagic\r\n2 VERS 9.1\r\n1 CHAR UTF-8\r\n0 TRLR\r\n")];
        var preview = new GedcomPreviewLoader(WriteFile(utf8));
        // 65001 is the UTF-8 code page.
        Assert.Equal(65001, preview.FileEncoding.CodePage);
        Assert.True(preview.UnicodeDetected);
        Assert.Equal(("RootsMagic", "9.1", "UTF-8"), (preview.SourRecordValue, preview.VersRecordValue, preview.CharRecordValue));

        // ANSEL with LF lines; the body is then read through the ANSEL decoder.
        string ansel = WriteFile(Encoding.GetEncoding(28591).GetBytes("0 HEAD\n1 SOUR FAMILY_HISTORIAN\n2 VERS 6.2\n1 CHAR ANSEL\n0 @I1@ INDI\n1 NAME Jos\u00E2e /Martinez/\n"));
        preview = new GedcomPreviewLoader(ansel);
        Assert.IsType<AnselEncoding>(preview.FileEncoding);
        Assert.Equal(("FAMILY_HISTORIAN", "6.2"), (preview.SourRecordValue, preview.VersRecordValue));
        var doc = Load(ansel);
        Assert.Equal("José", ((GedElementName)doc.PersonIndex["I1"].GetSingleChild("NAME")).NameParts["Given"]);

        // A code page named by CHAR, with CR lines.
        preview = new GedcomPreviewLoader(WriteFile(Encoding.ASCII.GetBytes("0 HEAD\r1 SOUR Other\r1 CHAR IBMPC\r0 TRLR\r")));
        // 437 is the IBM PC code page named by CHAR IBMPC.
        Assert.Equal(437, preview.FileEncoding.CodePage);
        Assert.False(preview.IsUnknownEncoding);

        // Two malformed lines before HEAD are within the preview's error tolerance.
        preview = new GedcomPreviewLoader(WriteFile("x\ny\n0 HEAD\n1 SOUR Other\n1 CHAR UTF-8\n0 TRLR\n"));
        Assert.Equal(("Other", "UTF-8"), (preview.SourRecordValue, preview.CharRecordValue));

        // A file whose first record is not HEAD is rejected.
        Assert.Throws<InvalidDataException>(() => new GedcomPreviewLoader(WriteFile("0 @I1@ INDI\n0 TRLR\n")));
    }

    [Fact]
    public void Load_WithShippedRules_IndexesAndLinksRecordsSplitsNamesAndParsesDates()
    {
        // The file ends without TRLR: the last record (R1) must still be finished and indexed.
        // A 16-byte read buffer makes lines and CR LF pairs straddle the buffer's end.
        var doc = Load(WriteFile(Sample.Replace("/ Jr\n", "/ Jr\n2 SPFX van\n").Replace("\n", "\r\n")), bufferSize: 16);

        GedElementPerson john = doc.PersonIndex["I1"];
        // The ID comes from the number in @I1@, and SEX m is stored as upper-case M.
        Assert.Equal((1, 'M'), (john.ID, john.Gender));
        var name = (GedElementName)john.GetSingleChild("NAME");
        // The inserted SPFX line fills PreSurname, and the text after the closing slash fills
        // Suffix.
        Assert.Equal(("John", "van", "Smith", "Jr"), (name.NameParts["Given"], name.NameParts["PreSurname"], name.NameParts["Surname"], name.NameParts["Suffix"]));

        var birth = (GedElementEvent)john.GetSingleChild("BIRT");
        Assert.Equal((TagGroup.Birth, 1850), (birth.TagType.Group, (int)birth.Date.Date1.Year));
        // The whole PLAC value is kept under the @Full part.
        Assert.Equal("Leeds, Yorkshire", ((GedElementPlace)birth.GetSingleChild("PLAC")).Parts["@Full"]);
        var citation = (GedElementCitation)birth.GetSingleChild("SOUR");
        // Assert.Same shows that the pointer @S1@ was resolved to the very record held in the
        // index.
        Assert.Same(doc.SourceIndex["S1"], citation.XRefRecord);
        Assert.Equal("p. 4", citation.Parts["Page"]);

        var note = (GedElementEvent)john.GetSingleChild("NOTE");
        // The CONC value " note" keeps its leading space, so "A long" + " note" gives "A long
        // note"; CONT starts a new line with Environment.NewLine.
        Assert.Equal("A long note" + Environment.NewLine + "second line", doc.NoteIndex["N1"].Value);
        // The note record itself joins the note event.
        Assert.Same(doc.NoteIndex["N1"], note.GetSingleChild("NOTE"));

        GedElementFamily family = doc.FamilyIndex["F1"];
        var husband = (GedElementFamilyMember)family.GetSingleChild("HUSB");
        // HUSB is read as the Father participant and points at John's record object.
        Assert.Equal((ParticipantCode.Father, (GedElement)john), (husband.Code, husband.XRefRecord));
        Assert.Equal(TagGroup.Marriage, ((GedElementEvent)family.GetSingleChild("MARR")).TagType.Group);

        GedElementSource source = doc.SourceIndex["S1"];
        Assert.Equal(("Parish register", "Church of England"), (source.Parts["Title"], source.Parts["Author"]));
        Assert.Same(doc.RepositoryIndex["R1"], source.GetSingleChild("REPO").XRefRecord);
        // The ADDR sub-lines CITY and CTRY are joined as "Leeds, England" in the Address part.
        Assert.Equal(("County Archives", "Leeds, England"), (doc.RepositoryIndex["R1"].Parts["Name"], doc.RepositoryIndex["R1"].Parts["Address"]));

        // A date that is only an unsupported calendar marker loses the marker and loads as text.
        doc = Load(WriteFile(Sample.Replace("2 DATE ABT 1875", "2 DATE @#DJULIAN@")));
        Assert.Equal("", ((GedElementEvent)doc.FamilyIndex["F1"].GetSingleChild("MARR")).Date.Text);
    }

    [Fact]
    public void OutputStream_SplitsLongAndMultilineValuesEscapesAtSigns_AndReadsBack()
    {
        // The path is built here rather than by WriteFile, because GedcomOutputStream creates the
        // file itself.
        string path = Path.Combine(Path.GetTempPath(), "gedcom-" + Guid.NewGuid().ToString("N") + ".ged");
        string text = "Mail me at a@b.org about the family of John Smith" + Environment.NewLine + "Second line";
        using (var stream = File.Create(path))
        {
            var output = new GedcomOutputStream(stream) { MaxValueLength = 20 };
            output.WritePreamble();
            output.WriteSourceInformation(new GedcomSourceInformation("5.5.1") { Source = "CalnoVia" });
            // The prefix letter and the number together give the pointer @I1@.
            output.WriteRecordTag(0, 'I', "1", "INDI");
            output.WriteTag(1, "NAME", "John /Smith/");
            output.WriteTag(1, "NOTE", text);
            output.WriteTag(0, "TRLR");
        }

        // With a@b doubled to a@@b, a 20-character first piece would end on the space after org. A
        // 19-character piece would leave the next piece starting with that space, so the first
        // piece stops at b.or (18 characters). The next piece, "g about the family o", is exactly
        // 20.
        string written = File.ReadAllText(path);
        Assert.Contains("0 @I1@ INDI\r\n", written);
        // Values are cut into 20-character CONC pieces that neither start nor end with a space.
        Assert.Contains("1 NOTE Mail me at a@@b.or\r\n2 CONC g about the family o\r\n2 CONC f John Smith\r\n2 CONT Second line\r\n", written);

        // Reading back rejoins the CONC pieces, undoes the doubled at-sign and turns CONT into a
        // line break, giving the original text.
        var doc = Load(path);
        Assert.Equal(text, doc.PersonIndex["I1"].GetSingleChild("NOTE").Value);

        // GEDCOM 7 doubles only a leading at-sign, in short values too; a long line of CJK text
        // is written whole.
        var v7 = new MemoryStream();
        string cjk = new string('\u4E2D', 400);
        var output7 = new GedcomOutputStream(v7) { GedcomVersion = "7.0", MaxValueLength = 1000 };
        // Under version 7.0 only the leading @ of "@home" is doubled; the inner a@b stays single,
        // unlike the 5.5.1 output above.
        output7.WriteTag(1, "NOTE", "@home a@b");
        // The 400 characters are 1200 bytes in UTF-8, yet the expected output has no CONC, so the
        // 1000 limit is met by counting characters here.
        output7.WriteTag(1, "NOTE", cjk);
        Assert.Equal("1 NOTE @@home a@b\r\n1 NOTE " + cjk + "\r\n", Encoding.UTF8.GetString(v7.ToArray()));

        // Levels past 9 are written in full.
        var deep = new MemoryStream();
        // Default settings are used; level 10 keeps both digits.
        new GedcomOutputStream(deep).WriteTag(10, "_X");
        Assert.Equal("10 _X\r\n", Encoding.UTF8.GetString(deep.ToArray()));
    }

    [Fact]
    public void FamilyHistorianNotes_FtfBecomesHtml_PrivateTextIsRemoved()
    {
        // Replace turns CRLF into LF so that the comparison does not depend on the converter's
        // line breaks.
        Assert.Equal("<div class=\"gs-rt rt-ftf\">\n<p>Hello <b>bold</b>\u0002</p>\u0001\n\u0002</div>\u0001\n",
            new FtfConverter(new RtClasses()).Convert("Hello <b>bold</b>", false).Replace("\r\n", "\n"));
        string html = new FtfConverter(new RtClasses()).Convert("<font=\"swiss\">A</font>\n*x <web=http://a.b/c,site>", false).Replace("\r\n", "\n");
        // The font name swiss comes out as the class rt-ff-Arial.
        Assert.Contains("<p><span class=\"rt-ff-Arial\">A</span>", html);
        // A line starting with * becomes a list item, and the web tag's text after the comma
        // becomes the link text.
        Assert.Contains("<ul class=\"fh\">\n<li><p>x <a href=\"http://a.b/c\">site</a>", html);
        // An empty tag is reported as unsupported, not a crash.
        Assert.Contains("<p>a ** Unsupported tag  ** b", new FtfConverter(new RtClasses()).Convert("a <> b", false));

        // In a Family Historian file, notes marked _FMT 1 are converted while loading; an embedded
        // citation index outside the note's citations gives no text.
        var doc = Load(WriteFile("0 HEAD\n1 SOUR FAMILY_HISTORIAN\n1 CHAR UTF-8\n0 @N1@ NOTE Hello <b>bold</b><cit=0>\n1 _FMT 1\n0 @N2@ NOTE Plain <b>\n0 TRLR\n"));
        Assert.StartsWith("<div class=\"gs-rt rt-ftf\">\n<p>Hello <b>bold</b>", doc.NoteIndex["N1"].Value.Replace("\r\n", "\n"));
        // N2 has no _FMT 1 line, so its markup stays as raw text.
        Assert.Equal("Plain <b>", doc.NoteIndex["N2"].Value);

        // The bracketed text and the brackets are dropped, but the spaces on both sides stay,
        // which leaves two spaces.
        Assert.Equal("a  b", FhPrivateNotes.Remove("a [[secret]] b"));
    }

    [Fact]
    public void SourceTemplates_FormatThroughRootsMagicAndFamilyHistorianDispatchers()
    {
        var rmDispatcher = new CalnoVia.RootsMagic.SourceDispatcher(null!);
        // Handlers are registered before the dispatcher is passed to the template maker.
        rmDispatcher.RegisterHandlers();
        var rm = Load(WriteFile(
            "0 HEAD\n1 SOUR RootsMagic\n2 VERS 9.1\n1 CHAR UTF-8\n" +
            "0 _TMPLT\n1 TID 1\n1 NAME Register\n1 FIELD\n2 NAME Author\n2 TYPE Name\n1 FIELD\n2 NAME Title\n2 TYPE Text\n" +
            "1 FOOTNOTE [Author], [Title]<?[Page]|, page [Page]|, no page>\n1 SHORT [Author]\n" +
            "0 @S1@ SOUR\n1 _TMPLT\n2 TID 1\n2 FIELD\n3 NAME Author\n3 VALUE John Smith\n2 FIELD\n3 NAME Title\n3 VALUE Parish register\n" +
            "2 FIELD\n3 NAME Page\n3 VALUE 12\n0 TRLR\n"),
            new SourceTemplateMaker(new Parser { SwitchVariableParser = new CalnoVia.RootsMagic.RootsMagicSwitchParser() }, rmDispatcher));
        Assert.Equal("RootsMagic", rm.SourceApplication);
        // The value switch <?test|then|else> prints the second or the third alternative.
        Assert.Equal("John Smith, Parish register, page 12", rm.SourceFormatters["1"].Format(rm.SourceIndex["S1"].Parts));
        // Clearing Page makes the switch test fail, which selects the third alternative.
        rm.SourceIndex["S1"].Parts["Page"] = "";
        Assert.Equal("John Smith, Parish register, no page", rm.SourceFormatters["1"].Format(rm.SourceIndex["S1"].Parts));

        var fhDispatcher = new CalnoVia.FamilyHistorian.SourceDispatcher(null!);
        fhDispatcher.RegisterHandlers();
        var fh = Load(WriteFile(
            "0 HEAD\n1 SOUR FAMILY_HISTORIAN\n2 VERS 7.0\n1 CHAR UTF-8\n" +
            "0 @T1@ _SRCT\n1 NAME Register\n1 FDEF\n2 CODE AU\n2 TYPE NM\n1 FDEF\n2 CODE TI\n2 TYPE TX\n" +
            "1 FOOT [AU:REVERSE], [TI]\n1 SHRT [AU]\n" +
            "0 @S1@ SOUR\n1 _SRCT @T1@\n1 _FIELD NM:AU\n2 NAME John /Smith/\n1 _FIELD TX:TI\n2 TEXT Parish register\n" +
            "1 NOTE Publication: London, 1901\n2 CONT Copied by hand\n0 TRLR\n"),
            new SourceTemplateMaker(new Parser(), fhDispatcher));
        // Family Historian formatters are keyed by the template record's ID, T1, where RootsMagic
        // used the TID value 1; AU:REVERSE turns John /Smith/ into "Smith, John".
        Assert.Equal("Smith, John, Parish register", fh.SourceFormatters["T1"].Format(fh.SourceIndex["S1"].Parts));
        // Keyword lines of a Family Historian source note become parts of their own.
        Assert.Equal(("London, 1901", "Copied by hand"), (fh.SourceIndex["S1"].Parts["Publication"], fh.SourceIndex["S1"].Parts["Note"]));
    }

    [Fact]
    public void Load_RemovesARestrictedDeathEventOfAFamily()
    {
        // The restricted EVEN of type Death is inserted just after the marriage date, inside
        // family F1.
        var doc = Load(WriteFile(Sample.Replace("2 DATE ABT 1875\n", "2 DATE ABT 1875\n1 EVEN\n2 TYPE Death\n2 RESN privacy\n")));
        // GetSingleChild returns null here, because no EVEN child is left after loading.
        Assert.Null(doc.FamilyIndex["F1"].GetSingleChild("EVEN"));
    }
}

/// <summary>
/// The conversion fills the static Database, so it runs with the other tests that do.
/// </summary>
[Collection("Genealogy database")]
public class GedcomConvertTests
{
    [Fact]
    public void ConvertFromGedcom_FillsTheDatabaseWithPeopleFamiliesSourcesAndCitations()
    {
        // Sample is loaded with the default settings and no template maker.
        GedDocument doc = GedcomTests.Load(GedcomTests.WriteFile(GedcomTests.Sample));
        var definitions = new CalnoVia.Properties.PropertyDefinitions();
        var pc = new CalnoVia.Properties.PropertiesContext(definitions, new CalnoVia.Properties.PropertyFile(definitions));
        var dispatcher = new CalnoVia.RootsMagic.SourceDispatcher(null!);
        new ConvertFromGedcom(doc, pc).ConvertRecords(new RuntimeConfigurationPath(AppDomain.CurrentDomain.BaseDirectory), new Parser(), dispatcher);

        // GetItem(1) finds John by the number taken from @I1@.
        Person john = Database.People.GetItem(1);
        Assert.Equal(('M', "John", "Smith"), (john.Gender, john.Name.Parts["Given"], john.Name.Parts["Surname"]));
        TagEvent birth = john.Birth!;
        Assert.Equal(1850, (int)birth.Date.Date1.Year);
        Assert.Equal("Leeds, Yorkshire", birth.Place.Parts["@Full"]);
        Citation citation = birth.Citations[0];
        Assert.Equal(("Parish register", "p. 4"), (citation.Source.Parts["Title"], citation.Parts["Page"]));
        Assert.Equal("County Archives", citation.Source.Repository.Parts["Name"]);

        // Mary's own citation comes through the @SOUR element the person gathers it in.
        Person mary = Database.People.GetItem(2);
        // Mary's record-level SOUR reaches the database as a citation on a TagEvent named Sources,
        // and it shares John's birth citation's source.
        Assert.Same(citation.Source, mary.Tags.OfType<TagEvent>().Single(t => t.TagType.Name == "Sources").Citations[0].Source);

        Family family = john.Families.Single();
        Assert.Equal(TagGroup.Marriage, family.Marriage!.TagType.Group);
        // WIFE @I2@ makes Mary the Mother participant of the family.
        Assert.Contains(family.Participants, p => p.Person == Database.People.GetItem(2) && p.Code == ParticipantCode.Mother);
    }
}
