/*
 * Tests merging and filtering of external property files, here tag-type records with a name and a
 * label. It also tests TagFilePreparer, which picks a language file and merges a user file into
 * it. Write wraps records in a tag-types container in the per-instance temporary folder. Labels
 * reads each record's label back, adding * when the record has a c attribute.
 */
using System.Xml;
using CalnoVia.Genealogy;
using CalnoVia.Properties;
using Xunit;

namespace CalnoVia.Tests.Properties;

public sealed class ExternalPropertyFileTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "props-ext-" + Guid.NewGuid().ToString("N"));

    public ExternalPropertyFileTests() => Directory.CreateDirectory(_folder);

    public void Dispose() => Directory.Delete(_folder, recursive: true);

    /// <summary>
    /// The values are written in double quotes, so names such as Children's can hold an apostrophe.
    /// </summary>
    private static string Record(string name, string label, string changed = "")
        => $"<p k='tag-type'{changed}><p k='tag-type.name' v=\"{name}\"/><p k='tag-type.label' v=\"{label}\"/></p>";

    private string Write(string name, params string[] records)
    {
        string path = Path.Combine(_folder, name);
        File.WriteAllText(path, "<p k='tag-types'><p k='tag-types.tag-types'>" + string.Concat(records) + "</p></p>");
        return path;
    }

    private static List<string> Labels(string path)
    {
        var document = new XmlDocument();
        document.Load(path);
        return document.SelectNodes("/p/p/p")!.Cast<XmlElement>()
            .Select(e => e.SelectSingleNode("p[@k='tag-type.label']/@v")!.Value + (e.HasAttribute("c") ? "*" : "")).ToList();
    }

    [Fact]
    public void Merger_ReplacesOrAppendsMarkedRecords_FilterRemovesOrUnmarksTheRest()
    {
        string master = Write("master.xml", Record("Birth", "Born"), Record("Children's", "Children"), Record("Death", "Died"));
        string changes = Write("changes.xml", Record("Death", "Passed away"), Record("Children's", "Kids"), Record("Burial", "Buried"));

        // Death and Children's from changes replace the master records in place and are marked.
        // The new Burial is appended at the end, and Birth, which changes does not hold, stays
        // unmarked.
        new ExternalPropertyFileMerger(master, changes, "tag-type").Merge();
        Assert.Equal(["Born", "Kids*", "Passed away*", "Buried*"], Labels(master));

        string copy = Path.Combine(_folder, "copy.xml");
        File.Copy(master, copy);
        // RemoveUnchanged drops the unmarked Born and keeps the marked records.
        new ExternalPropertyFileFilter(master).RemoveUnchanged();
        Assert.Equal(["Kids*", "Passed away*", "Buried*"], Labels(master));
        // SetAllUnchanged keeps every record and clears the marks.
        new ExternalPropertyFileFilter(copy).SetAllUnchanged();
        Assert.Equal(["Born", "Kids", "Passed away", "Buried"], Labels(copy));
    }

    [Fact]
    public void TagFilePreparer_PicksLanguageFile_MergesUserFileAndKeepsOnlyChanges()
    {
        string system = Path.Combine(_folder, "system");
        string local = Path.Combine(_folder, "local");
        Directory.CreateDirectory(system);
        Directory.CreateDirectory(local);
        string english = Write("system/en-tag-types.xml", Record("Birth", "Birth"));
        string german = Write("system/de-tag-types.xml", Record("Death", "Tod"), Record("Birth", "Geburt"));
        string user = Write("local/user-tag-types.xml", Record("Birth", "Geboren"));
        // The context is built with definitions only and no values file.
        var pc = new PropertiesContext(new PropertyDefinitions(), null);

        // No de-AT file: the German file is the most specific one.
        var preparer = new TagFilePreparer(pc, "de-AT", system, local);
        // System scope returns the German file itself, and CleanUp(true) leaves its records as
        // they were.
        Assert.Equal(german, preparer.GetFile(ExternalPropertyFileScope.System));
        preparer.CleanUp(true);
        Assert.Equal(["Tod", "Geburt"], Labels(german));

        preparer = new TagFilePreparer(pc, "de-AT", system, local);
        // User scope gives a separate edited file, with OriginalFilePath pointing at the user
        // file. The edited file lists Geboren, marked, before the unmarked Tod.
        string edited = preparer.GetFile(ExternalPropertyFileScope.User);
        Assert.Equal(user, preparer.OriginalFilePath);
        Assert.Equal(["Geboren*", "Tod"], Labels(edited));
        // CleanUp(true) deletes the edited file and leaves the user file holding only the changed
        // record, now marked. The English file is untouched.
        preparer.CleanUp(true);
        Assert.False(File.Exists(edited));
        Assert.Equal(["Geboren*"], Labels(user));
        Assert.Equal(["Birth"], Labels(english));
    }
}
