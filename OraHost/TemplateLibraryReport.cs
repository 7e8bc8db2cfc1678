using CalnoVia.Html;
using System.Diagnostics;
using System.Text.Json;

namespace OraHost;

/// <summary>
/// Builds an HTML report of the template library from the message data, a JSON array of
/// templates read as CollectionTemplate reads them ("u" kind, "r" name, "t" text), writes it under
/// the application folder and opens it with the shell.
/// </summary>
sealed class TemplateLibraryReport : ICommandHandler
{
    public TemplateLibraryReport(IOraHost oraHost)
    {
        _oraLog = oraHost.OraLog;
        _reportAssetsDirectory = Path.Combine(oraHost.ProgramDirectory, "Reports");
        _reportDirectory = Path.Combine(oraHost.ApplicationFolder, "Reports");
        LastError = string.Empty;
    }

    public bool Execute(OraMessage message)
    {
        // The file name is fixed, so each run overwrites the previous report.
        var filePath = Path.Combine(_reportDirectory, "template_library_report.html");

        // The shell is started only after the report has been written; a failed write returns
        // false and opens nothing.
        if (!CreateReport(filePath, message.Data))
        {
            return false;
        }

        return OpenReport(filePath);
    }

    public string LastError { get; private set; }

    private bool CreateReport(string filePath, string data)
    {
        try
        {
            _oraLog.Info($"writing report to '{filePath}'.");
            // Does nothing when the folder exists; on a first run the copy and the write below
            // need it.
            Directory.CreateDirectory(_reportDirectory);
            // The stylesheet is copied next to the report so the page finds it by relative path.
            File.Copy(Path.Combine(_reportAssetsDirectory, "report.css"), Path.Combine(_reportDirectory, "report.css"), true);

            var textTemplates = new List<CollectionTemplate>();
            var autoTypeTemplates = new List<CollectionTemplate>();
            // Invalid JSON, a root that is not an array or an element without "u" throws into the
            // catch, so one bad element means no report at all.
            using (var document = JsonDocument.Parse(data))
            {
                foreach (var templateElement in document.RootElement.EnumerateArray())
                {
                    // Elements of any other kind are ignored, as in a collection.
                    var templateType = (OraTemplateType)templateElement.GetProperty("u").GetInt32();
                    if (templateType is OraTemplateType.Text or OraTemplateType.AutoType)
                    {
                        var templates = templateType == OraTemplateType.Text ? textTemplates : autoTypeTemplates;
                        // Each list numbers its own templates from 0 in array order; for example,
                        // the third text template gets 2 whatever auto-type templates come
                        // between.
                        templates.Add(new CollectionTemplate(templateElement, templateType, templates.Count));
                    }
                }
            }

            WriteHtmlPage(filePath, textTemplates, autoTypeTemplates);
        }
        catch (Exception x)
        {
            Failure($"Error creating report: '{x.Message}'");
            return false;
        }

        return true;
    }

    private void Failure(string message)
    {
        _oraLog.Error(message);
        LastError = message;
    }

    private bool OpenReport(string filePath)
    {
        try
        {
            _oraLog.Info($"opening report '{filePath}'.");
            var psi = Utility.GetShellStartInfo(filePath);
            Utility.StartDiscardingOutput(psi);
        }
        catch (Exception x)
        {
            Failure($"Error opening report: '{x.Message}'");
            return false;
        }

        return true;
    }

    /// <summary>
    /// An empty list writes neither a heading nor a list.
    /// </summary>
    private static void ShowTemplates(HtmlBuilder html, string heading, List<CollectionTemplate> templates)
    {
        if (templates.Count > 0)
        {
            html.Tag("h2", heading);
            CollectionReport.AddTemplateList(html, templates);
        }
    }

    private void WriteHtmlPage(string path, List<CollectionTemplate> textTemplates, List<CollectionTemplate> autoTypeTemplates)
    {
        var html = new HtmlBuilder();
        // Counts both lists together; for example, 3 text and 2 auto-type templates give 5.
        var count = textTemplates.Count + autoTypeTemplates.Count;
        html.Tag("div", count.ToString() + CollectionReport.Plural(count, " template", " templates"), HtmlUtility.GetClassAttribute("repository_count"));
        ShowTemplates(html, "Text Templates", textTemplates);
        ShowTemplates(html, "Auto Type Templates", autoTypeTemplates);

        var template = File.ReadAllText(Path.Combine(_reportAssetsDirectory, "template-library-report-template.html"));
        // Local time, with the month name taken from the current culture; Replace substitutes
        // every occurrence.
        template = template.Replace("%date-stamp%", DateTime.Now.ToString("d MMMM yyyy - HH:mm:ss"));
        // The content goes in after the date, so a "%date-stamp%" in a template's own text stays
        // as written.
        template = template.Replace("%content%", html.ToString());

        // Encoding.UTF8 writes a byte order mark at the start of the file.
        File.WriteAllText(path, template, Encoding.UTF8);
    }

    private readonly OraLog _oraLog;
    private readonly string _reportAssetsDirectory;
    private readonly string _reportDirectory;
}
