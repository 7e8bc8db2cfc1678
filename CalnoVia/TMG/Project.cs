/*
 * Reads a TMG genealogy project from dBase table files and turns its rows into genealogy model
 * objects. The constructor derives a base path from the project file, resolves the site and
 * sentence languages, reads the `_.PJC` settings and rejects any major version other than 11. It
 * then reads export options from the properties file. Callers run LoadTables, which fills one
 * index per table, then Convert, which runs a fixed chain of converter steps. Each step clears the
 * tables it has consumed, and each load or convert step advances a shared percentage reported
 * through ProgressChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using CalnoVia.Genealogy;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.VariableFormatter;
using CalnoVia.Xml;
using XBaseReader;
using Timer = CalnoVia.Utility.Timer;

namespace CalnoVia.TMG;

public sealed partial class Project
{
    /// <summary>
    /// Searched for in a user Languages folder by GetCustomSentenceCodes, and in the user then the
    /// stock Languages folder by GetTmgLanguage.
    /// </summary>
    private const string kTmgLanguagesFileName = "tmg-languages.xml";

    /// <summary>
    /// 1-based FieldIndex of the place part whose raw text is always kept, matching "LatLong" in
    /// the ninth slot of GetStandardPlacePartNames.
    /// </summary>
    private const int kPlacePartLatLong = 9;

    public const string kElementSeparator = "$!&";

    public const string kPartSeparator = "||";

    /// <summary>
    /// One logger shared by all instances, named after the declaring type.
    /// </summary>
    static readonly ILogger log
        = LogManager.GetLogger(MethodBase.GetCurrentMethod());
    /// <summary>
    /// Both step lists are built once in the constructor, and their combined length fixes
    /// stepsTotal at 21 load steps plus 14 convert steps, that is 35.
    /// </summary>
    readonly List<Action> loadTableMethods;
    readonly List<Action> convertTableMethods;
    /// <summary>
    /// Ten flags indexed by place FieldIndex minus one, read from tmg.place-l1 to tmg.place-l10; a
    /// false flag keeps that part's value out of Place.Parts.
    /// </summary>
    readonly bool[] _loadablePlaceParts;
    readonly int stepsTotal;
    /// <summary>
    /// Last percentage sent to ProgressChanged, used to suppress repeated reports of the same
    /// value.
    /// </summary>
    int progressReported;
    /// <summary>
    /// Advanced only while a ProgressChanged handler is attached, so steps run before subscribing
    /// are not counted.
    /// </summary>
    int stepsComplete;
    /// <summary>
    /// Reset to 0 by LoadTables; GetNextFamilyID pre-increments, so the first ID handed out is 1.
    /// </summary>
    int familyID;

    public const string kTmgPrincipalRole = "00001";

    /// <summary>
    /// Each table index is filled by its Load_ method and set to null by the convert step or part
    /// loader that consumes it, so later readers must allow for null.
    /// </summary>
    public IIndexById<TmgEventWitnessRow> WitnessTable;
    public IIndexById<TmgExhibitRow> ExhibitTable;
    public IIndexById<TmgRelationshipRow> RelationshipTable;
    public IIndexById<TmgPartDictionaryRow> NameDictionaryTable;
    public IIndexById<TmgPartTypeRow> NamePartTypeTable;
    public IIndexById<TmgPartValueRow> NamePartValueTable;
    public IIndexById<TmgNameRow> NameTable;
    public IIndexById<TmgPersonRow> PersonTable;
    public IIndexById<TmgPartDictionaryRow> PlaceDictionaryTable;
    public IIndexById<TmgPartTypeRow> PlacePartTypeTable;
    public IIndexById<TmgPartValueRow> PlacePartValueTable;
    public IIndexById<TmgPlaceRow> PlaceTable;
    public IIndexById<TmgRepositoryLinkRow> RepositoryLinkTable;
    public IIndexById<TmgRepositoryRow> RepositoryTable;
    public IIndexById<TmgCitationRow> CitationTable;
    public IIndexById<TmgSourceElementsRow> SourceElementTable;
    internal IIndexById<TmgSourceTypesRow> SourceTypeTable;
    public IIndexById<TmgSourceRow> SourceTable;
    public IIndexById<TmgStylesRow> StyleTable;
    public IIndexById<TmgEventRow> EventTable { get; private set; }
    internal IIndexById<TmgTagTypeRow> TagTypeTable { get; private set; }

    /// <summary>
    /// Built by ConvertTagTypes, the first convert step, from TagTypeTable.
    /// </summary>
    public TmgTagTypes TagTypes { get; private set; }

    /// <summary>
    /// Project file path with a trailing "_.PJC" removed; each table path is this prefix plus a
    /// suffix, so "C:\x\Fam_.PJC" gives "C:\x\Fam" and events come from "C:\x\FamG.dbf".
    /// </summary>
    public string BasePath { get; set; } = string.Empty;

    public string StandardNameTag { get; internal set; }
                                    = string.Empty;

    public string SiteLanguage { get; private set; }
    public string SiteCultureCode { get; private set; }

    public string SentenceLanguage { get; private set; }
    public string SentenceCultureCode { get; private set; }

    public RuleSet SourceRule { get; private set; }

    /// <summary>
    /// Set to true in the constructor whatever the properties file says.
    /// </summary>
    public bool IgnoreExcludedCitations { get; set; }
    public bool IgnoreExcludedTags { get; set; }
    public bool ExcludeDoubleExcludedText { get; set; }
    public bool ExcludeSingleExcludedText { get; set; }
    public bool ExcludeSingleExcludedPlaceText { get; set; }

    public IParser Parser { get; private set; }
    public IPrinterCodes PrinterCodes { get; private set; }
    public DateFormatterContext DateFormatterContext { get; }

    public bool RemoveNewLinesInHtml { get; set; }

    public TmgDispatcher SourceDispatcher { get; private set; }
    public bool ShortFootnoteSurnamesOnly { get; set; }

    public TextHandlerForSources TextHandlerForSources { get; private set; }

    /// <summary>
    /// These three are assigned only in the constructor from the properties file.
    /// </summary>
    public bool SuppressPrimaryNameMemo { get; }
    public bool SuppressMemo { get; }
    public bool UsePlaceStyle { get; }

    /// <summary>
    /// Text of Stamp.PjcVersion from the `_.PJC` file, or "0" when absent.
    /// </summary>
    public string Version { get; private set; }
    public int DSID { get; private set; }

    public event System.ComponentModel.ProgressChangedEventHandler ProgressChanged;

    /// <summary>
    /// The converters stay alive after Convert so their lookups can still be used, until Loaded
    /// releases them.
    /// </summary>
    internal CitationConverter CitationConverter { get; private set; }
    internal EventConverter EventConverter { get; private set; }
    internal NameConverter NameConverter { get; private set; }
    public PersonConverter PersonConverter { get; private set; }
    public PlaceConverter PlaceConverter { get; private set; }
    public RepositoryConverter RepositoryConverter { get; private set; }
    public SourceConverter SourceConverter { get; private set; }

    /// <summary>
    /// The order matters here: languages must be set before TextHandlerForSources reads
    /// SentenceCultureCode, both step lists must exist before stepsTotal is computed, and
    /// LoadPjcProperties must run before VerifyVersion because it sets Version.
    /// </summary>
    public Project(string filePath, int dsid,
        string siteCurltureCode, string sentenceCultureCode,
        IPrinterCodes printerCodes, PropertiesContext propertiesContext,
        DateFormatterContext dateFormatterContext)
    {
        BasePath = ParseBasePath(filePath);
        DSID = dsid;
        GetTmgLanguages(siteCurltureCode, sentenceCultureCode);
        Parser = new Parser();
        PrinterCodes = printerCodes;
        DateFormatterContext = dateFormatterContext;
        var sourceDispatcher = new TmgDispatcher {
            UnknownFormat = "unknown {0}"
        };
        sourceDispatcher.RegisterHandlers();
        TextHandlerForSources = new TextHandlerForSources(SentenceCultureCode);
        TextHandlerForSources.Initialize(null);
        RemoveNewLinesInHtml = true;
        sourceDispatcher.TextHandler = TextHandlerForSources;
        SourceDispatcher = sourceDispatcher;
        loadTableMethods = GetLoadTableMethods();
        convertTableMethods = GetConvertTableMethods();
        // 21 load steps plus 14 convert steps gives 35, the denominator for every progress
        // percentage.
        stepsTotal = loadTableMethods.Count + convertTableMethods.Count;
        LoadPjcProperties();
        TextHandlerForSources.Dispatcher = null;
        // An unreadable or missing stamp becomes "0" and fails this check, so the constructor
        // throws IOException rather than building a project.
        if (!VerifyVersion())
        {
            throw new IOException(
                $"Invalid or unsupported TMG project version '{Version}'");
        }
        var propertyFile = propertiesContext.File;
        IgnoreExcludedTags = true;
        // These properties are read with the opposite sense: left unset (false), excluded text,
        // templates and citations are excluded; setting one to true keeps that material.
        ExcludeSingleExcludedText = !propertyFile.GetValueBoolean("tmg.single-excluded", false);
        ExcludeDoubleExcludedText = !propertyFile.GetValueBoolean("tmg.double-excluded", false);
        IgnoreExcludedCitations = !propertyFile.GetValueBoolean("tmg.excluded-citations", false);
        // One flag per entry of GetStandardPlacePartNames; each defaults to false, so by default
        // no place part value is stored unless its tmg.place-lN property is true.
        _loadablePlaceParts = new bool[10];
        for(int i = 0; i < _loadablePlaceParts.Length; ++i)
            _loadablePlaceParts[i] = propertyFile.GetValueBoolean("tmg.place-l" + (i + 1), false);
        UsePlaceStyle = propertyFile.GetValueBoolean("tmg.use-place-style", false);
        SuppressMemo = propertyFile.GetValueBoolean("tmg.suppress-memo", false);
        SuppressPrimaryNameMemo = propertyFile.GetValueBoolean("tmg.suppress-primary-name-memo", false);
        // Suppressing all memos implies suppressing the primary name memo too, whatever its own
        // property says.
        if (SuppressMemo) SuppressPrimaryNameMemo = true;
        ShortFootnoteSurnamesOnly
            = propertyFile.GetValueBoolean("tmg.short-footnote-surname-only", false);
    }

    /// <summary>
    /// Call this method to remove the conversion hash tables that are not needed
    /// after conversion is complete for a given model type.
    /// </summary>
    public void Loaded(bool retainSourceConverter)
    {
        // Releasing these makes ConvertRepositoryPeople, ConvertSourcePeople, SortTags and
        // SortFamilies unusable, so this belongs after Convert has finished.
        CitationConverter = null!;
        EventConverter = null!;
        NameConverter = null!;
        PersonConverter = null!;
        PlaceConverter = null!;
        RepositoryConverter = null!;
        if (!retainSourceConverter)
            SourceConverter = null!;
    }

    /// <summary>
    /// Case-insensitive suffix match: "Fam_.pjc" becomes "Fam", while a path without the suffix is
    /// returned unchanged and used directly as the table prefix.
    /// </summary>
    static string ParseBasePath(string filePath)
    {
        if (filePath.EndsWithIgnoreCase(@"_.PJC"))
            filePath = filePath.Remove(filePath.Length - @"_.PJC".Length);
        return filePath;
    }

    [MemberNotNull(nameof(Version), nameof(SourceRule))]
    void LoadPjcProperties()
    {
        // The `_.PJC` file is read as an INI file, with ';' passed to the reader.
        IniFile iniFile = new IniFile(';');
        iniFile.Load(GetPath(@"_.PJC"));
        Version = iniFile.GetString("Stamp.PjcVersion", "0");
        int rule = iniFile.GetInteger("Advanced.SourceRule", 0);
        // An unknown integer maps to RuleSet.None, which is logged and replaced by Custom so
        // SourceRule is never left as None.
        SourceRule = rule.ToRuleSet();
        if (SourceRule == RuleSet.None)
        {
            log.Error("Project file {0} is invalid: {1}",
                "Advanced.SourceRule", rule);
            SourceRule = RuleSet.Custom;
        }
    }

    /// <summary>
    /// Only the first part returned by splitting Version at '.' is compared, by exact string
    /// equality with "11"; the default "0" always fails.
    /// </summary>
    bool VerifyVersion()
    {
        (string part1, _, _) = Version.SplitAt('.');
        return part1.Equals("11");
    }

    /// <summary>
    /// The site language is the language in which this site is presented to end-users.
    /// The sentence language is the language in which generated sentences are to be spoken.
    /// An English-speaking German historian who has many German records to present
    /// will probably want the site language set to English and the sentence language set to German.
    /// </summary>
    [MemberNotNull(nameof(SentenceCultureCode), nameof(SentenceLanguage), nameof(SiteCultureCode), nameof(SiteLanguage))]
    void GetTmgLanguages(string siteCurltureCode, string sentenceCultureCode)
    {
        SiteCultureCode = siteCurltureCode;
        SentenceCultureCode = sentenceCultureCode;
        SiteLanguage = GetTmgLanguage(siteCurltureCode);
        if (siteCurltureCode.Equals(sentenceCultureCode))
            SentenceLanguage = SiteLanguage;
        else
            SentenceLanguage = GetTmgLanguage(sentenceCultureCode);
    }

    /// <summary>
    /// Reads the custom tmg-languages.xml file and
    /// returns a list of culture codes and names.
    /// </summary>
    public static List<KeyValuePair<string, string>> GetCustomSentenceCodes()
    {
        // Only the user Languages folder is read; a missing file or missing root yields an empty
        // list, and entries lacking either a code or a name are dropped. Load errors are not
        // caught here.
        List<KeyValuePair<string, string>> result = [];
        string path = Path.Combine(RuntimeConfigurationPath.GetUserApplicationFolder(),
            "Languages", kTmgLanguagesFileName);
        if (!File.Exists(path))
            return result;
        var xmlDocument = new XmlDocument();
        xmlDocument.Load(path);
        if (xmlDocument.DocumentElement is null)
            return result;
        foreach (var node in xmlDocument.DocumentElement.GetNodeList("culture"))
        {
            var element = (XmlElement)node;
            string code = element.GetAttributeValue("code", "");
            string name = element.GetAttributeValue("name", "");
            if (!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(name))
                result.Add(new KeyValuePair<string, string>(code, name));
        }
        return result;
    }

    /// <summary>
    /// Look for a tmg-languages.xml file in the user folder
    /// and if not found, take it from the stock folder.
    /// </summary>
    static string GetTmgLanguage(string cultureCode)
    {
        var set = new FolderSet(Path.Combine(
            RuntimeConfigurationPath.GetUserApplicationFolder(), "Languages"));
        set.AddFolderAtBottom(Path.Combine(
            ApplicationInformation.RtPath.BaseDirectory,
            @"Languages"));
        foreach (var path in set.GetFilePaths(kTmgLanguagesFileName))
        {
            string value = GetTmgLanguageFromXml(path, cultureCode);
            if (!string.IsNullOrEmpty(value))
                return value;
        }
        return @"ENGLISH";
    }

    static string GetTmgLanguageFromXml(string path, string cultureCode)
    {
        // The code is spliced into the XPath text, so the attribute must match exactly, including
        // case.
        string query = "culture[@code='" + cultureCode + "']";
        try
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(path);
            if (xmlDocument.DocumentElement is not null)
            {
                if (xmlDocument.DocumentElement.SelectSingleNode(query)
                    is XmlElement xmlElement)
                {
                    return xmlElement.GetAttributeValue("name", "");
                }
            }
        }
        catch (System.Exception)
        {
        }
        return string.Empty;
    }

    /// <summary>
    /// In async mode every loader runs on its own task; each writes a different field, and
    /// Task.WaitAll surfaces any failure, which is rewrapped below. LogCounts runs only when
    /// loading succeeds, while the timer is logged either way.
    /// </summary>
    public void LoadTables(bool async)
    {
        familyID = 0;
        Timer timer = new Timer();
        timer.Start("{{0}}ms to load table(s)");
        try
        {
            if (async)
            {
                var tasks = new List<Task>();
                foreach (var method in loadTableMethods)
                    tasks.Add(Task.Factory.StartNew(method));
                Task.WaitAll([.. tasks]);
            }
            else
            {
                foreach (var method in loadTableMethods)
                    method();
            }
        }
        catch(Exception error)
        {
            throw new Exception(@"Exception in LoadTables()", error);
        }
        finally
        {
            timer.Stop();
            log.Info(timer.Message);
        }
        LogCounts();
    }

    /// <summary>
    /// Only the synchronous path follows this order; in async mode the loaders run concurrently, so
    /// none may depend on another's table.
    /// </summary>
    List<Action> GetLoadTableMethods()
    {
        return
        [
            Load_people,
            Load_names,
            Load_events,
            Load_witnesses,
            Load_exhibits,
            Load_fatherMother,
            Load_nameDictionary,
            Load_namePartType,
            Load_namePartValue,
            Load_placeDictionary,
            Load_placePartType,
            Load_placePartValue,
            Load_places,
            Load_repositoryLink,
            Load_repositories,
            Load_citations,
            Load_sourceElements,
            Load_sourceTypes,
            Load_sources,
            Load_styles,
            Load_tagTypes,
        ];
    }

    void Load_events()
    {
        // Every loader follows this pattern: read one dBase file named by its suffix, keep the
        // index in its field, then count one progress step.
        EventTable = TableLoader.Load<TmgEventRow>(
            GetPath(@"G.dbf"), this);
        ReportProgress();
    }

    void Load_witnesses()
    {
        WitnessTable = TableLoader.Load<TmgEventWitnessRow>(
            GetPath(@"E.dbf"), this);
        ReportProgress();
    }

    void Load_exhibits()
    {
        ExhibitTable = TableLoader.Load<TmgExhibitRow>(
            GetPath(@"I.dbf"), this);
        ReportProgress();
    }

    void Load_fatherMother()
    { 
        RelationshipTable = TableLoader.Load<TmgRelationshipRow>(
            GetPath(@"F.dbf"), this);
        ReportProgress();
    }

    void Load_nameDictionary()
    {
        NameDictionaryTable = TableLoader.Load<TmgPartDictionaryRow>(
            GetPath(@"ND.dbf"), this);
        ReportProgress();
    }

    void Load_namePartType()
    {
        NamePartTypeTable = TableLoader.Load<TmgPartTypeRow>(
            GetPath(@"NPT.dbf"), this);
        ReportProgress();
    }

    void Load_namePartValue()
    {
        NamePartValueTable = TableLoader.Load<TmgPartValueRow>(
            GetPath(@"NPV.dbf"), this);
        ReportProgress();
    }

    void Load_names()
    {
        NameTable = TableLoader.Load<TmgNameRow>(
            GetPath(@"N.dbf"), this);
        ReportProgress();
    }

    void Load_people()
    {
        // The custom flags in C.dbf become extra columns, added
        // after the standard number of columns in TmgPersonRow.
        List<ClassColumn>? extendedClasses = null;
        IIndexById<TmgCustomFlagsRow> customFlags =
            TableLoader.Load<TmgCustomFlagsRow>(GetPath(@"C.dbf"), this);
        // With no custom flags, extendedClasses stays null and the person table is loaded with
        // only its standard columns.
        if (customFlags.Count > 0)
        {
            extendedClasses = new List<ClassColumn>(customFlags.Count);
            // New columns are numbered on from the standard count: with FieldCount N, the first
            // flag is column N, the second N+1.
            int index = TmgPersonRow.FieldCount;
            foreach (var f in customFlags)
                extendedClasses.Add(new ClassColumn(f.FieldName, index++, f.Label, true));
        }
        PersonTable = TableLoader.Load<TmgPersonRow>(GetPath(@"$.dbf"), this, extendedClasses);
        ReportProgress();
    }

    void Load_placeDictionary()
    {
        PlaceDictionaryTable = TableLoader.Load<TmgPartDictionaryRow>(
            GetPath(@"PD.dbf"), this);
        ReportProgress();
    }

    void Load_placePartType()
    {
        PlacePartTypeTable = TableLoader.Load<TmgPartTypeRow>(
            GetPath(@"PPT.dbf"), this);
        ReportProgress();
    }

    void Load_placePartValue()
    {
        PlacePartValueTable = TableLoader.Load<TmgPartValueRow>(
            GetPath(@"PPV.dbf"), this);
        ReportProgress();
    }

    void Load_places()
    {
        PlaceTable = TableLoader.Load<TmgPlaceRow>(
            GetPath(@"P.dbf"), this);
        ReportProgress();
    }

    void Load_repositoryLink()
    {
        RepositoryLinkTable = TableLoader.Load<TmgRepositoryLinkRow>(
            GetPath(@"W.dbf"), this);
        ReportProgress();
    }

    void Load_repositories()
    {
        RepositoryTable = TableLoader.Load<TmgRepositoryRow>(
            GetPath(@"R.dbf"), this);
        ReportProgress();
    }

    void Load_citations()
    {
        CitationTable = TableLoader.Load<TmgCitationRow>(
            GetPath(@"S.dbf"), this);
        ReportProgress();
    }

    void Load_sourceElements()
    {
        SourceElementTable = TableLoader.Load<TmgSourceElementsRow>(
            GetPath(@"U.dbf"), this);
        ReportProgress();
    }

    void Load_sourceTypes()
    {
        SourceTypeTable = TableLoader.Load<TmgSourceTypesRow>(
            GetPath(@"A.dbf"), this);
        ReportProgress();
    }

    void Load_sources()
    {
        SourceTable = TableLoader.Load<TmgSourceRow>(
            GetPath(@"M.dbf"), this);
        ReportProgress();
    }

    void Load_styles()
    {
        StyleTable = TableLoader.Load<TmgStylesRow>(
            GetPath(@"ST.dbf"), this);
        ReportProgress();
    }

    void Load_tagTypes()
    {
        TagTypeTable = TableLoader.Load<TmgTagTypeRow>(
            GetPath(@"T.dbf"), this);
        ReportProgress();
    }

    /// <summary>
    /// Plain string concatenation with no separator, so the suffix joins the project name directly.
    /// </summary>
    public string GetPath(string tableNameAndExtension)
        => GetPath(BasePath, tableNameAndExtension);

    public static string GetPath(string basePath, string tableNameAndExtension)
        => basePath + tableNameAndExtension;

    /// <summary>
    /// Static so the datasets table can be read before a Project exists; the path may end with or
    /// without "_.PJC". It throws FileNotFoundException when D.dbf is absent, and passes no project
    /// to the loader.
    /// </summary>
    public static IIndexById<TmgDatasetsRow> GetDatasets(string basePath)
    {
        basePath = ParseBasePath(basePath);
        string path = GetPath(basePath, @"D.dbf");
        if (!File.Exists(path))
            throw new FileNotFoundException("Datasets table not found", path);
        return TableLoader.Load<TmgDatasetsRow>(path, (Project?)null);
    }

    void ConvertTagTypes()
    {
        // Tag types take the same exclusion settings as text, so templates are filtered the same
        // way.
        TagTypes = new TmgTagTypes(this)
        {
            ExcludeSingleExcludedTemplates = ExcludeSingleExcludedText,
            ExcludeDoubleExcludedTemplates = ExcludeDoubleExcludedText
        };
        TagTypes.Convert();
        TagTypeTable = null!;
    }

    void SortFamilies()
    {
        // Each family gets its sort date even when there is only one, though sorting is skipped
        // for lists of one.
        foreach(var person in PersonConverter.People)
        {
            for (int i = 0; i < person.Families.Count; ++i)
                person.Families[i].AssignSortDate();
            if (person.Families.Count > 1)
                person.Families.Sort(Family.CompareSortDate);
        }
    }

    void SortTags()
    {
        // Relies on PersonConverter.People from ConvertPeople, which is why both sort steps come
        // last in the convert list.
        foreach (var person in PersonConverter.People)
        {
            person.Tags.Sort(TagSort.CompareSortDateAndGroup);
            // The participants and citations are sorted by their sequence numbers.
            for (int i = 0; i < person.Tags.Count; ++i)
            {
                person.Tags[i].Participants.SortBySequence();
                person.Tags[i].Citations.SortBySequence();
            }
        }
    }

    void ConvertPeople()
    {
        PersonConverter = new PersonConverter(this);
        PersonConverter.Convert();
        // The raw person rows are dropped here, but PersonConverter is kept because later steps
        // walk its People.
        PersonTable = null!;
    }

    void ConvertPlaces()
    {
        PlaceConverter = new PlaceConverter(this);
        PlaceConverter.Convert();
        // PlaceDictionaryTable is not cleared here; LoadPlacePartValues clears it. That method
        // also needs PlacePartValueTable, so it must have run before this method clears it.
        PlaceTable = null!;
        PlacePartTypeTable = null!;
        PlacePartValueTable = null!;
    }

    void ConvertNames()
    {
        NameConverter = new NameConverter(this);
        NameConverter.Convert();
        NameTable = null!;
        NamePartTypeTable = null!;
        NamePartValueTable = null!;
        // StyleTable is cleared along with the name tables, so anything reading styles must run
        // before or during NameConverter.Convert.
        StyleTable = null!;
    }

    void ConvertExhibits()
    {
        ExhibitConverter exhibitConverter = new ExhibitConverter(this);
        exhibitConverter.Convert();
        ExhibitTable = null!;
    }

    void ConvertCitations()
    {
        CitationConverter = new CitationConverter(this);
        CitationConverter.Convert();
        // The count is formatted with group separators in the current culture, such as "12,345".
        log.Info("Converted {0} citations",
            CitationConverter.Converted.ToString("N0"));
        CitationTable = null!;
    }

    void ConvertEvents()
    {
        EventConverter = new EventConverter(this);
        EventConverter.Convert();
        log.Info("Converted {0} events",
            EventConverter.Converted.ToString("N0"));
        EventTable = null!;
        WitnessTable = null!;
    }

    void ConvertRelationships()
    {
        RelationshipConverter relationshipConverter = new RelationshipConverter(this);
        relationshipConverter.Convert();
        RelationshipTable = null!;
    }

    void ConvertRepositories()
    {
        RepositoryConverter = new RepositoryConverter(this);
        // RepositoryTable is kept after this step; ConvertSourcePeople releases it later.
        RepositoryConverter.Convert();
    }

    void ConvertRepositoryPeople()
    {
        // Needs the converter from ConvertRepositories and runs after ConvertNames in the step
        // list.
        RepositoryConverter.ConvertRepositoryPeople();
    }

    void ConvertSources()
    {
        SourceConverter = new SourceConverter(this);
        SourceConverter.Convert();
        SourceElementTable = null!;
    }

    void ConvertSourcePeople()
    {
        // Needs SourceConverter from ConvertSources; this step then releases the source, source
        // type, repository and repository link tables.
        SourceConverter.ConvertPersonElements();
        SourceConverter.AddRepositoryLinks();
        SourceTable = null;
        SourceTypeTable = null;
        RepositoryTable = null;
        RepositoryLinkTable = null;
    }

    List<Action> GetConvertTableMethods()
    {
        // The order is a dependency chain: converters must exist before their follow-up steps run,
        // tables must be cleared only after every user of them, and sorting needs all people, tags
        // and families in place.
        return
        [
            ConvertTagTypes,
            ConvertPlaces,
            ConvertPeople,
            ConvertRepositories,
            ConvertSources,
            ConvertNames,
            ConvertRepositoryPeople,
            ConvertSourcePeople,
            ConvertEvents,
            ConvertRelationships,
            ConvertCitations,
            ConvertExhibits,
            SortTags,
            SortFamilies
        ];
    }

    /// <summary>
    /// Called straight after loading, before any convert step clears a table; a null table is
    /// logged as "0".
    /// </summary>
    void LogCounts()
    {
        log.Info("Loaded {0} citations",
            CitationTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} events",
            EventTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} exhibits",
            ExhibitTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} name dictionary entries",
            NameDictionaryTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} name part types",
            NamePartTypeTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} name parts",
            NamePartValueTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} names",
            NameTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} people",
            PersonTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} place dictionary entries",
            PlaceDictionaryTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} place part types",
            PlacePartTypeTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} place parts",
            PlacePartValueTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} places",
            PlaceTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} relationships",
            RelationshipTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} repositories",
            RepositoryTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} repository links",
            RepositoryLinkTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} source element types",
            SourceElementTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} source types",
            SourceTypeTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} sources",
            SourceTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} styles",
            StyleTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} tag types",
            TagTypeTable?.Count.ToString("N0") ?? "0");
        log.Info("Loaded {0} witnesses",
            WitnessTable?.Count.ToString("N0") ?? "0");
    }

    public void Convert()
    {
        // Writes a blank line to the console before conversion starts.
        System.Console.WriteLine();
        Timer timer = new Timer();
        timer.Start("{{0}}ms to convert table(s)");
        try
        {
            int counter = 0;
            // Steps run one at a time in list order, each followed by a progress report. An
            // exception stops the chain, and the timer is still logged by the finally block.
            foreach(var method in convertTableMethods)
            {
                method.Invoke();
                ++counter;
                ReportProgress();
            }
        }
        finally
        {
            timer.Stop();
            log.Info(timer.Message);
        }
    }

    /// <summary>
    /// Name parts are always stored, with no per-part flag. Part rows whose RecordID has no
    /// matching name are skipped. Because the dictionary table is released at the end, this can run
    /// only once per project.
    /// </summary>
    public void LoadNamePartValues(IIndexById<Genealogy.TagName> names)
    {
        string[] standardNames = GetStandardNamePartNames();
        var values = GetValuesDictionary(NameDictionaryTable);
        foreach (var partValues in NamePartValueTable)
        {
            var name = names.GetItemOrNull(partValues.RecordID);
            if (name is not null)
                LoadPartValue(partValues, name, standardNames, values, true);
        }
        // Printer-code part handling is switched off once all parts are in place.
        PrinterCodes.UsePartHandler = false;
        NameDictionaryTable = null;
    }

    public void LoadPlacePartValues(IndexById<CalnoVia.Genealogy.Place> places)
    {
        string[] standardNames = GetStandardPlacePartNames();
        var partValues = GetValuesDictionary(PlaceDictionaryTable);
        // FieldIndex is 1-based and must lie in 1 to 10 to index both the flag array and the ten
        // place part names.
        foreach (var row in PlacePartValueTable)
        {
            // Get the Place to which this part value refers.
            var place = places.GetItemOrNull(row.RecordID);
            if (place is not null)
                LoadPartValue(row, place, standardNames, partValues,
                    _loadablePlaceParts[row.FieldIndex - 1]);
        }
        PrinterCodes.UsePartHandler = false;
        PlaceDictionaryTable = null;
    }

    /// <summary>
    /// Each value is built in stages: the dictionary ID is turned into text, printer codes are
    /// replaced with PrinterCodes pointed at this record's parts, numeric entities are decoded, and
    /// the exclusion markers are applied. A missing dictionary ID gives an empty string.
    /// </summary>
    void LoadPartValue(TmgPartValueRow row, IHasNamedParts record,
        string[] partNames, Dictionary<int, string> values, bool loadablePart)
    {
        string partName = partNames[row.FieldIndex - 1];
        // Slots with an empty standard name are ignored; for names these are FieldIndex 8 and 9.
        if (string.IsNullOrEmpty(partName))
            return;
        PrinterCodes.SetParts(record.Parts);
        var value = GetPartValueFromId(values, row.UID);
        value = PrinterCodes.Replace(value);
        value = ReplaceHtmlEntities(value);
        var stringValue = new TmgStringValue(
            value, ExcludeSingleExcludedText, ExcludeDoubleExcludedText);
        if (loadablePart)
            record.Parts[partName] = stringValue.Value;
        // The raw text is kept even when the part itself is not loadable, under the part name
        // prefixed with "Raw", for example "RawLatLong" for FieldIndex 9.
        if (stringValue.SingleExcluded || row.FieldIndex == kPlacePartLatLong)
            record.Parts[@"Raw" + partName] = stringValue.RawValue;
    }

    /// <summary>
    /// Only a lowercase x is matched for hex entities, so "&amp;#X41;" is left as it is.
    /// </summary>
    private static readonly Regex entityRe = new(@"&(?:#\d+|#x[a-fA-F0-9]+);", RegexOptions.Compiled);
    private static Regex _entityRe() => entityRe;

    /// <summary>
    /// For example, "&amp;#233;" gives Substring(2, 3), which is "233", and the result is 'é'. Text
    /// with no '&amp;' is returned without running the regex.
    /// </summary>
    static string ReplaceHtmlEntities(string value)
    {
        if (value.IndexOf('&') == -1)
            return value;
        // Only numeric entities are matched, such as &#233; or &#xE9;. Named entities like &amp;
        // are left as they are.
        value = _entityRe().Replace(value, m =>
            {
                long num = 0;
                string s;
                try
                {
                    if (m.Value[2] == 'x')
                    {
                        s = m.Value;
                        // The Substring drops the prefix and the trailing ';'. For "&#x41;" the
                        // digits are "41", giving 65 ('A').
                        num = System.Convert.ToInt32(
                            s.Substring(3, s.Length - 1 - 3), 16);
                    }
                    else
                    {
                        s = m.Value;
                        num = System.Convert.ToInt32(
                            s.Substring(2, s.Length - 1 - 2));
                    }
                }
                catch (Exception)
                {
                    // Digits too large for an int cause a parse failure, and the entity text is
                    // kept unchanged.
                    return m.Value;
                }
                // Zero is never turned into a character, so "&#0;" stays as written. The char cast
                // keeps only the low 16 bits, so code points above 0xFFFF come out as a different
                // character.
                if (num != 0L)
                    return ((char)num).ToString();
                return m.Value;
            });
        return value;
    }

    /// <summary>
    /// An ID with no dictionary entry yields an empty string rather than an error.
    /// </summary>
    static string GetPartValueFromId(Dictionary<int, string> values, int pdid)
    {
        if (values.TryGetValue(pdid, out string? value))
            return value;
        return string.Empty;
    }

    static Dictionary<int, string> GetValuesDictionary(
        IIndexById<TmgPartDictionaryRow> partDictionary)
    {
        // Dictionary.Add throws on a repeated UID, so the part dictionary must have unique IDs.
        var partValues = new Dictionary<int, string>(partDictionary.Count);
        foreach (var row in partDictionary)
            partValues.Add(row.UID, row.VALUE);
        return partValues;
    }

    /// <summary>
    /// Labels are matched to standard names by position, so label i maps to standardNames[i]. Empty
    /// or duplicate labels are warned about but still use up their position: ",Given" maps "Given"
    /// to standardNames[1]. More labels than standard names would index past the array.
    /// </summary>
    public static NameAlias GetPartMap(string styleName, string labels, string[] standardNames)
    {
        // Create a map of style labels (e.g. "Given,Surname")
        // to standard names (e.g. "GIVEN,SURNAME").
        NameAlias partMap = new NameAlias();
        string[] label = labels.Split(',');
        for (int i = 0; i < label.Length; ++i)
        {
            string styleLabel = label[i].Trim();
            if (string.IsNullOrEmpty(styleLabel))
                log.Warn($"Style '{styleName}': Empty style label in '{labels}'");
            else if (partMap.ContainsKey(styleLabel))
                log.Warn($"Style '{styleName}': Duplicate style label '{styleLabel}' in '{labels}'");
            else
                partMap.AddName(styleLabel, standardNames[i]);
        }
        return partMap;
    }

    /// <summary>
    /// A new array is returned on each call; the two empty trailing slots make LoadPartValue ignore
    /// name parts 8 and 9.
    /// </summary>
    public string[] GetStandardNamePartNames()
    {
        // These are the standard TMG label names associated with PART TYPE entries,
        // in the order of the PART TYPE table.
        return ["Title", "Prefix", "Given", "PreSurname", "Surname",
                "Suffix", "Other", "", ""];
    }

    /// <summary>
    /// Ten names, matching the ten loadable-place flags; "LatLong" is ninth, matching
    /// kPlacePartLatLong.
    /// </summary>
    public string[] GetStandardPlacePartNames()
    {
        // These are the standard TMG label names associated with PART TYPE entries,
        // in the order of the PART TYPE table.
        return ["Addressee", "Detail", "City", "County", "State",
                "Country", "Postal", "Phone", "LatLong", "Temple"];
    }

    void ReportProgress()
    {
        if (ProgressChanged is not null) {
            // With 35 steps, step 1 gives (int)(100/35) = 2 and step 35 gives 100. Each step moves
            // the value, since 100/35 is more than 1.
            int percentComplete = (int) ((++stepsComplete * 100.0) / stepsTotal);
            if (percentComplete != progressReported)
            {
                ProgressChanged.Invoke(this, new System.ComponentModel.ProgressChangedEventArgs(percentComplete, null));
                progressReported = percentComplete;
            }
        }

    }

    /// <summary>
    /// IDs are handed out in sequence from 1 after each LoadTables call.
    /// </summary>
    public int GetNextFamilyID() => ++familyID;
}
