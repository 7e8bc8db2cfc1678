using CalnoVia.GEDCOM;
using CalnoVia.Genealogy;
using CalnoVia.Logger;
using CalnoVia.Properties;
using CalnoVia.PropertyControls;
using CalnoVia.VariableFormatter;

namespace CalnoViaExample;

/// <summary>
/// A short example of a calling program:
///   CalnoViaExample.exe gedcom FILE.ged
///   CalnoViaExample.exe properties DEFINITIONS.xml VALUES.xml [GROUP-KEY]
/// Errors are the library's own messages, written to stderr (exit code 1).
/// </summary>
internal static class Program
{
    private static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// FormPropertyEditor is a Windows Forms dialog, which needs a single-threaded apartment.
    /// </summary>
    [STAThread]
    private static int Main(string[] args)
    {
        // gedcom needs at least two arguments and properties at least three; extra arguments after
        // the gedcom path are ignored. A usage error exits with 2, a runtime failure with 1.
        if (args.Length < 2 || (args[0] != "gedcom" && args[0] != "properties") || (args[0] == "properties" && args.Length < 3))
        {
            Console.Error.WriteLine("usage: CalnoViaExample.exe gedcom FILE.ged");
            Console.Error.WriteLine("       CalnoViaExample.exe properties DEFINITIONS.xml VALUES.xml [GROUP-KEY]");
            return 2;
        }

        // The settings a calling program makes before it uses the library.
        ApplicationInformation.ApplicationName = "CalnoVia Example";
        ApplicationInformation.ApplicationKey = "CalnoViaExample";
        // Set before Gedcom reads rule and conversion files through RtPath.
        ApplicationInformation.RtPath = new RuntimeConfigurationPath(BaseDirectory);
        var loggerFactory = new Log4NetFactory { ConfigFilePath = Path.Combine(BaseDirectory, "logger.xml") };
        // Set before the catch below asks LogManager for a logger.
        LogManager.LoggerFactory = loggerFactory;
        ApplicationInformation.LogsFolderPath = Path.Combine(loggerFactory.UserApplicationFolder, "Logs");

        try
        {
            // Without a fourth argument the editor opens at the root groups key.
            return args[0] == "gedcom"
                ? Gedcom(args[1])
                : EditProperties(args[1], args[2], args.Length > 3 ? args[3] : PropertiesContext.kRootGroupsKey);
        }
        catch (Exception ex)
        {
            // The full exception with its stack goes to the log; only the message goes to stderr.
            LogManager.GetLogger(typeof(Program)).Error(ex.ToString());
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }

    /// <summary>
    /// Preview, the shipped loader rules (DEFAULT, then the set of the file's HEAD.SOUR),
    /// GedDocument, ConvertFromGedcom into the Database; then people and families.
    /// </summary>
    private static int Gedcom(string path)
    {
        var preview = new GedcomPreviewLoader(path);
        Console.WriteLine(preview.ToString());

        string rulesPath = ApplicationInformation.RtPath.GetPath("gedcom-rules.xml");
        var rules = new GedcomLoaderRules();
        rules.LoadRuleTagSet(rulesPath, "DEFAULT");
        rules.LoadRuleTagSet(rulesPath, preview.SourRecordValue, preview.VersRecordValue);
        var doc = new GedDocument(preview.FileEncoding)
        {
            SourceApplication = rules.Application,
            SourceApplicationVersion = preview.VersRecordValue,
        };
        // A version that does not parse leaves major at 0 instead of throwing.
        int.TryParse(rules.GetMajorVersion(preview.VersRecordValue.AsSpan()), out int major);
        doc.SourceApplicationMajorVersion = major;
        // Tags, tag types and source keywords go into the document before the file is loaded into
        // it.
        rules.AddTagsToFactory(doc.ElementFactory);
        rules.AddTagTypesToDocument(doc);
        rules.AddSourceKeywordsToDocument(doc);
        new GedFile(doc).Load(path, preview.FileEncoding);

        var definitions = new PropertyDefinitions();
        var pc = new PropertiesContext(definitions, new PropertyFile(definitions))
        {
            FolderSet = new FolderSet(BaseDirectory),
        };
        // This one context formats dates both in the source dispatcher and in the marriage lines
        // below.
        var dateFormatterContext = new DateFormatterContext(new GenDateFormat("Aaaa d Mmm yyy"), new GenDateFormatInformationEnglish(), new GenDateFormatInformationEnglish(true));
        new ConvertFromGedcom(doc, pc).ConvertRecords(ApplicationInformation.RtPath, new Parser(), new CalnoVia.RootsMagic.SourceDispatcher(dateFormatterContext));

        var nameFormat = new FormatNameStandard();
        var lifespanFormat = new StandardLifespanFormat();
        string Name(Person person) => person.Name.Format(nameFormat);

        Console.WriteLine("People:");
        var families = new List<Family>();
        // Database.People is read only after ConvertRecords has run on the loaded document.
        foreach (Person person in Database.People)
        {
            var line = new StringBuilder($"  {person.ID} {Name(person)}");
            string lifespan = lifespanFormat.Format(person.Birth!, person.Death!);
            if (lifespan.Length > 0)
                line.Append(' ').Append(lifespan);
            string birthPlace = person.Birth?.Place?.Format() ?? "";
            if (birthPlace.Length > 0)
                line.Append(", born in ").Append(birthPlace);
            Console.WriteLine(line);
            // A family reached through several of its members is added only once.
            families.AddRange(person.Families.Where(f => !families.Contains(f)));
        }

        Console.WriteLine("Families:");
        // Sorted by ID so the output order does not depend on which person reached a family first.
        foreach (Family family in families.OrderBy(f => f.ID))
        {
            var parents = family.Participants.Where(p => p.IsParent).Select(p => Name(p.Person));
            var line = new StringBuilder($"  {string.Join(" + ", parents)}");
            if (family.Marriage is TagEvent marriage)
            {
                line.Append(", married ").Append(marriage.Date.Format(dateFormatterContext));
                string place = marriage.Place?.Format() ?? "";
                if (place.Length > 0)
                    line.Append(" in ").Append(place);
            }
            // A participant is listed as a child when any Offspring bit is set in its code.
            var children = family.Participants.Where(p => (p.Code & ParticipantCode.Offspring) != 0).Select(p => Name(p.Person)).ToList();
            if (children.Count > 0)
                line.Append("; children: ").Append(string.Join(", ", children));
            Console.WriteLine(line);
        }
        return 0;
    }

    /// <summary>
    /// FormPropertyEditor on the definitions and values; OK saves the values file.
    /// </summary>
    private static int EditProperties(string definitionsPath, string valuesPath, string groupKey)
    {
        var definitions = new PropertyDefinitions();
        // The definitions are loaded first because PropertyFile.Load needs them to read the
        // values.
        definitions.Load(definitionsPath);
        PropertyFile file = PropertyFile.Load(valuesPath, definitions);
        var pc = new PropertiesContext(definitions, file)
        {
            DefinitionsGroupKey = groupKey,
            ParentElement = file.DocumentElement,
            FolderSet = new FolderSet(Path.GetDirectoryName(Path.GetFullPath(valuesPath))),
        };

        // Must run before the first form is created.
        Application.EnableVisualStyles();
        using var form = new FormPropertyEditor();
        form.Initialize(pc);
        Messenger.CreateInstance(form, pc);
        TextEditor.EditorFolderPath = Path.Combine(BaseDirectory, "HtmlEditor");
        // Cancel leaves the values file untouched; the exit code is 0 either way.
        if (form.ShowDialog() == DialogResult.OK)
        {
            file.Save(valuesPath);
            Console.WriteLine("Saved " + valuesPath);
        }
        return 0;
    }
}
