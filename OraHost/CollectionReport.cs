/*
 * Handles a command by turning the message's JSON data into an HTML report of collections and
 * their templates, then opens that report with the shell. Execute first loads repository
 * prefix-to-name mappings from serviceMetaData.js while none are held. CreateReport then copies
 * the stylesheet, calls Load to parse the data and link parents to children, and calls
 * WriteHtmlPage to group the collections by repository and fill an HTML template file. The
 * dictionaries that Load fills are shared state that ShowParents and ShowProperties read
 * afterwards, so Load must run before the page is written. Failures while creating or opening the
 * report are logged, kept in LastError, and make Execute return false.
 */
using CalnoVia.Html;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Web;

namespace OraHost;

sealed class CollectionReport : ICommandHandler
{
    public CollectionReport(IOraHost oraHost)
    {
        _oraHost = oraHost;
        _oraLog = oraHost.OraLog;
        _reportAssetsDirectory = Path.Combine(_oraHost.ProgramDirectory, "Reports");
        _reportDirectory = Path.Combine(_oraHost.ApplicationFolder, "Reports");
        LastError = string.Empty;
        _collectionByID = [];
        _collectionNames = [];
        _parents = [];
        _repositoryNames = [];
    }

    public bool Execute(OraMessage message)
    {
        // The names load only while the map is empty, so a metadata file that yields no valid
        // pairs is read again on every command.
        if (_repositoryNames.Count == 0)
        {
            AddRepositoryNames();
        }

        // The file name is fixed, so each run overwrites the previous report.
        var filePath = Path.Combine(_reportDirectory, "collection_report.html");

        if (!CreateReport(filePath, message.Data))
        {
            return false;
        }

        return OpenReport(filePath);
    }

    public string LastError { get; private set; }

    /// <summary>
    ///     Adds repository names that are read from the ORA serviceMetaData.js file.
    /// </summary>
    /// <remarks>
    ///     This is useful as metadata repositories are identified by a number,
    ///     so the number can be replaced with the more informative name.
    /// </remarks>
    private Dictionary<string, string> AddRepositoryNames()
    {
        // Errors are logged and rethrown rather than stored in LastError, so they escape Execute
        // to its caller.
        try
        {
            _oraLog.Info("Repository prefixes and names:");

            var metaDataPath = Path.Combine(GetProgramDirectory(), "serviceMetaData.js");

            if (File.Exists(metaDataPath))
            {
                var metaData = GetJson(metaDataPath);

                // These options let the extracted JavaScript text pass the JSON parser even when
                // it contains comments or trailing commas.
                using (var document = JsonDocument.Parse(metaData, new JsonDocumentOptions{ CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true  }))
                {
                    // Each top-level property is one repository, and entries that lack either
                    // storagePrefix or name are skipped. A repeated prefix makes Add throw, which
                    // the catch below logs and rethrows.
                    foreach (var element in document.RootElement.EnumerateObject())
                    {
                        var prefix = "";
                        var name = "";

                        if (element.Value.TryGetProperty("storagePrefix", out var elemPrefix))
                        {
                            prefix = elemPrefix.GetString() ?? "";
                        }

                        if (element.Value.TryGetProperty("name", out var elemName))
                        {
                            name = elemName.GetString() ?? "";
                        }

                        if (prefix.Length > 0 && name.Length > 0)
                        {
                            _oraLog.Info($"{prefix}, {name}");
                            _repositoryNames.Add(prefix, name);
                        }
                    }
                }
            }

            return _repositoryNames;
        }
        catch (Exception x)
        {
            _oraLog.Error($"Error loading serviceMetaData.js: {x.Message}");
            throw;
        }
    }

    /// <summary>
    ///     Extracts the JSON object from the text in the file at <paramref name="filePath"/>.
    /// </summary>
    /// <param name="filePath">The of the file containing the JSON text.</param>
    /// <returns>
    ///     A string containing JSON text.
    /// </returns>
    /// <remarks>
    ///     The serviceMetaData.js file contains an object constant that is assigned the JSON object's value.
    ///     All that is required, is to extract the text of the object, excluding the constant name and assignment.
    /// </remarks>
    private static string GetJson(string filePath)
    {
        // Only the lines between a "// Start " marker and the next "// End " marker are kept,
        // without the markers, and they are wrapped in braces. For example, the lines "const m =
        // {", "// Start", "\"r1\": {...},", "// End", "}" yield "{\"r1\": {...},\n}", which parses
        // because trailing commas are allowed. If there are several Start/End blocks, their lines
        // are concatenated.
        var json = new StringBuilder();
        var lines = File.ReadAllLines(filePath);
        var append = false;

        json.Append('{');

        foreach (var line in lines)
        {
            if (line.ContainsIgnoreCase("// Start "))
            {
                append = true;
            }
            else if (line.ContainsIgnoreCase("// End "))
            {
                append = false;
            }
            else if (append)
            {
                json.AppendLine(line);
            }
        }

        json.Append('}');

        return json.ToString();
    }

    private bool CreateReport(string filePath, string data)
    {
        try
        {
            // the filePath is build when this class is initialised
            // need to ensure it exists
            _oraLog.Info($"writing report to '{filePath}'.");
            // CreateDirectory does nothing when the folder already exists. The copy overwrites any
            // earlier report.css so that the page next to it uses the asset version.
            Directory.CreateDirectory(_reportDirectory);
            var cssAssetFile = Path.Combine(_reportAssetsDirectory, "report.css");
            var cssFile = Path.Combine(_reportDirectory, "report.css");

            File.Copy(cssAssetFile, cssFile, true);

            // Load must run before WriteHtmlPage because it refills the dictionaries that the
            // page-writing methods read.
            var collections = Load(data);

            WriteHtmlPage(filePath, collections);
        }
        catch (Exception x)
        {
            Failure($"Error creating report: '{x.Message}'");
            return false;
        }

        return true;
    }

    private string GetProgramDirectory()
    {
        // RelativeSearchPath is used when it is set; otherwise BaseDirectory is used.
        string programDirectory = AppDomain.CurrentDomain.RelativeSearchPath ?? AppDomain.CurrentDomain.BaseDirectory;

        // A program directory inside the development source tree is replaced with a fixed release
        // build folder, so serviceMetaData.js is read from there.
        if (programDirectory.ContainsIgnoreCase(@"c:\Dev\vsProjects\ORA"))
        {
            programDirectory = @"C:\Dev\vsProjects\ORA\HostWindows\OraHost\bin\Release\net8.0-windows";
        }

        return programDirectory;
    }

    private void Failure(string message)
    {
        _oraLog.Error(message);
        LastError = message;
    }

    private string GetRepositoryFromPropertyName(string propertyName)
    {
        // The repository is the text before the first dot, mapped to its display name when one is
        // known. For example, with 3→"Local", "3.x" gives "Local", "9.x" gives "9", and "x" with
        // no dot gives "Unknown".
        var parts = propertyName.Split('.');

        if (parts.Length > 1 && _repositoryNames.TryGetValue(parts[0], out var repositoryName))
        {
            return repositoryName;
        }

        return parts.Length > 1 ? parts[0] : "Unknown";
    }

    private static void AddCollectionIndex(HtmlBuilder html, IGrouping<string, CollectionProperty> repository)
    {
        // Each link targets the "c" + Index id that AddCollections writes on the matching heading.
        html.TagOpen("ol", HtmlUtility.GetClassAttribute("compact"));

        foreach (var collection in repository)
        {
            html.TagOpen("li");
            html.TagOpen("a", HtmlUtility.GetHRefAttribute("#c" + collection.Index));
            html.Append(HttpUtility.HtmlEncode(collection.Name));
            html.TagClose().TagClose();
        }

        html.TagClose();
    }

    private static void AddRepositoryIndex(HtmlBuilder html, IEnumerable<IGrouping<string, CollectionProperty>> repositories)
    {
        html.TagOpen("ul", HtmlUtility.GetClassAttribute("two-column clearfix"));
        // Repositories are numbered from 1 in enumeration order. AddRepositories counts the same
        // grouping the same way, so the "#r" links match its "r" ids.
        int index = 0;

        foreach (var repository in repositories)
        {
            index++;
            html.TagOpen("li");
            html.TagOpen("a", HtmlUtility.GetHRefAttribute("#r" + index));
            html.Append(repository.Key);
            html.TagClose();
            html.TagClose();
        }

        html.TagClose();
    }

    private void AddCollections(HtmlBuilder html, IGrouping<string, CollectionProperty> repository)
    {
        foreach (var collection in repository)
        {
            // This id is the anchor that the collection index, the parent list and the child links
            // all point to.
            html.Tag("h3", collection.Name, HtmlUtility.GetIdAttribute("c" + collection.Index), HtmlUtility.GetTitleAttribute(collection.Repository + " - " + collection.Name));
            ShowProperties(html, collection);
            ShowTemplates(html, "Text Templates", collection, collection.TextTemplates);
            ShowTemplates(html, "Auto Type Templates", collection, collection.AutoTypeTemplates);
        }
    }

    private void AddRepositories(HtmlBuilder html, IEnumerable<IGrouping<string, CollectionProperty>> repositories)
    {
        int index = 0;

        foreach (var repository in repositories)
        {
            index++;
            html.Tag("h2", repository.Key, HtmlUtility.GetIdAttribute("r" + index));
            var count = repository.Count();

            // For example, 1 gives "1 collection", 3 gives "3 collections", and 0 gives "0
            // collections".
            html.Tag("div", count.ToString() + " collection" + Plural(count, "", "s"), HtmlUtility.GetClassAttribute("repository_count"));

            // A per-repository index is written only when the repository holds more than one
            // collection.
            if (repository.Count() > 1)
            {
                AddCollectionIndex(html, repository);
            }

            AddCollections(html, repository);
        }
    }

    private List<CollectionProperty> Load(string data)
    {
        using var document = JsonDocument.Parse(data, new());

        // These are cleared so that repeated commands on the same instance start fresh;
        // _repositoryNames is kept across calls.
        _collectionByID.Clear();
        _collectionNames.Clear();
        _parents.Clear();

        int index = 0;

        if (document.RootElement.TryGetProperty("collections", out var collections))
        {
            foreach (var property in collections.EnumerateObject())
            {
                // The pre-increment numbers collections from 1 in the order the "collections"
                // object lists them. A repeated key makes Add throw, and CreateReport turns that
                // into a failure.
                _collectionNames.Add(property.Name, new KeyValuePair<int, string>(++index, property.Value.GetString() ?? ""));
            }
        }

        var propertyGroups = new List<CollectionProperty>();

        // Only root properties named in "collections" become collections. Every match is
        // registered by ID, even one with no templates or parent, so that it can still be found as
        // a parent.
        foreach (var element in document.RootElement.EnumerateObject())
        {
            if (_collectionNames.TryGetValue(element.Name, out var collection))
            {
                var repository = GetRepositoryFromPropertyName(element.Name);
                // The constructor enumerates the property value as an array, so a non-array value
                // throws here.
                var properties = new CollectionProperty(element.Name, collection, repository, element);

                if (properties.HasProperties)
                {
                    propertyGroups.Add(properties);
                }

                _collectionByID.Add(properties.ID, properties);
            }
        }

        // Linking happens in a second pass so that a parent listed after its child in the data is
        // still found.
        foreach (var property in propertyGroups)
        {
            if (!property.Parent.IsNullOrEmpty())
            {
                if (_collectionByID.TryGetValue(property.Parent, out var parent))
                {
                    parent.Children.Add(property);
                }

                // parent is null when the lookup failed. Each parent is recorded once, however
                // many children name it.
                if (parent != null && !_parents.TryGetValue(property.Parent, out _))
                {
                    _parents.Add(property.Parent, parent);
                }
            }
        }

        // The sort uses CompareTo, which orders by repository and then by name; GroupBy later
        // keeps that order for the groups.
        propertyGroups.Sort();

        return propertyGroups;
    }

    internal static string Plural(int count, string one, string many)
    {
        return Plural(count, one, many, many);
    }

    /// <summary>
    /// A count of zero or less returns the zero form.
    /// </summary>
    private static string Plural(int count, string one, string many, string zero)
    {
        if (count > 1)
        {
            return many;
        }

        if (count == 1)
        {
            return one;
        }

        return zero;
    }

    private bool OpenReport(string filePath)
    {
        try
        {
            _oraLog.Info($"opening report '{filePath}'.");
            // Only an existing file is started. A missing one becomes a FileNotFoundException, so
            // it goes through the same failure path.
            if (File.Exists(filePath))
            {
                var psi = Utility.GetShellStartInfo(filePath);
                Utility.StartDiscardingOutput(psi);

                return true;
            }

            throw new FileNotFoundException("report not found", filePath);
        }
        catch (Exception x)
        {
            Failure($"Error opening report: '{x.Message}'");
            return false;
        }
    }

    private void ShowParents(HtmlBuilder html)
    {
        if (_parents.Count > 0)
        {
            html.Tag("h2", "Parent Collections");
            html.TagOpen("ul", HtmlUtility.GetClassAttribute("compact"));

            // The sort key joins repository and name, so parents are ordered by repository first
            // and then by name.
            var parents = _parents.ToList().ConvertAll(kp => new SortableParent(kp.Value.Repository + " - " + kp.Value.Name, kp.Value));

            parents.Sort((a, b) => a.Name.CompareTo(b.Name));

            foreach (var collection in parents)
            {
                html.TagOpen("li");
                html.Append(collection.Collection.Repository).Append(" - ");
                html.Tag("a", collection.Collection.Name, HtmlUtility.GetHRefAttribute("#c" + collection.Collection.Index));
                html.TagClose();
            }

            html.TagClose();
        }
    }

    private void ShowProperties(HtmlBuilder html, CollectionProperty collection)
    {
        if (!collection.Parent.IsNullOrEmpty() || collection.Children.Count > 0)
        {
            html.Tag("h4", "Properties");
            html.TagOpen("ul", HtmlUtility.GetClassAttribute("compact"));

            // An empty or unknown parent ID finds nothing, so no Parent item is written, even
            // though the heading may already be written for the children.
            if (_collectionByID.TryGetValue(collection.Parent, out var parent))
            {
                html.TagOpen("li");
                html.Append("Parent: ");
                html.Tag("a", parent.Name, HtmlUtility.GetHRefAttribute("#c" + parent.Index));
                html.TagClose();
            }

            if (collection.Children.Count > 0)
            {
                // The copy is sorted so that the stored Children list keeps its insertion order.
                var children = collection.Children.ToList();

                children.Sort((a, b) => a.Name.CompareTo(b.Name));

                html.TagOpen("li");
                html.Append("Child" + (children.Count == 1 ? "" : "ren"));

                html.TagOpen("ul", HtmlUtility.GetClassAttribute("compact"));

                foreach (var child in children)
                {
                    html.TagOpen("li");
                    html.Tag("a", child.Name, HtmlUtility.GetHRefAttribute("#c" + child.Index));
                    html.TagClose();
                }

                html.TagClose();
                html.TagClose();
            }

            html.TagClose();
        }
    }

    private static void ShowTemplates(HtmlBuilder html, string heading, CollectionProperty collection, IReadOnlyList<CollectionTemplate> templates)
    {
        // An empty list writes no heading at all.
        if (templates.Count > 0)
        {
            html.Tag("h4", $"{heading} - {collection.Repository} - {collection.Name}");

            AddTemplateList(html, templates);
        }
    }

    /// <summary>
    /// Writes the templates as an ordered list; the template library report uses it too.
    /// </summary>
    internal static void AddTemplateList(HtmlBuilder html, IEnumerable<CollectionTemplate> templates)
    {
        html.TagOpen("ol", HtmlUtility.GetClassAttribute("template-list"));

        foreach (var template in templates)
        {
            html.TagOpen("li");
            html.Tag("span", HttpUtility.HtmlEncode(template.Name), HtmlUtility.GetClassAttribute("template_name"));

            // A template with empty text is listed by name only.
            if (!string.IsNullOrEmpty(template.Template))
            {
                html.TagOpen("pre");
                html.Tag("code", HttpUtility.HtmlEncode(template.Template), HtmlUtility.GetAttribute("data-language", "ora"));
                html.TagClose();
            }

            html.TagClose();
        }

        html.TagClose();
    }

    private void WriteHtmlPage(string path, List<CollectionProperty> collections)
    {
        var html = new HtmlBuilder();

        var repositories = collections.GroupBy(collection => collection.Repository);

        // The grouping is deferred, so Count and each later loop re-run it over the same sorted
        // list, which gives the same order every time.
        if (repositories.Count() > 1)
        {
            html.Tag("h2", "Repositories");
            AddRepositoryIndex(html, repositories);
        }

        ShowParents(html);
        AddRepositories(html, repositories);

        var content = html.ToString();
        var template = File.ReadAllText(Path.Combine(_reportAssetsDirectory, "collection-report-template.html"));

        // The date stamp uses local time, and the content is inserted wherever the template holds
        // the placeholder.
        template = template.Replace("%date-stamp%", DateTime.Now.ToString("d MMMM yyyy - HH:mm:ss"));
        template = template.Replace("%content%", content);

        File.WriteAllText(path, template, Encoding.UTF8);
    }

    private readonly IOraHost _oraHost;
    private readonly OraLog _oraLog;
    private readonly string _reportAssetsDirectory;
    private readonly string _reportDirectory;
    /// <summary>
    /// Maps a data property name to its 1-based report index and display name.
    /// </summary>
    private readonly Dictionary<string, KeyValuePair<int, string>> _collectionNames;
    /// <summary>
    /// Holds every loaded collection by ID, including ones left out of the report.
    /// </summary>
    private readonly Dictionary<string, CollectionProperty> _collectionByID;
    /// <summary>
    /// Maps a storage prefix to a repository display name; it is filled once and kept across
    /// commands.
    /// </summary>
    private readonly Dictionary<string, string> _repositoryNames;
    /// <summary>
    /// Holds the collections that at least one loaded collection names as its parent, keyed by that
    /// parent ID.
    /// </summary>
    private readonly Dictionary<string, CollectionProperty> _parents;

    /// <summary>
    /// Pairs a combined "repository - name" sort key with its collection.
    /// </summary>
    sealed record SortableParent(string Name, CollectionProperty Collection);
}
