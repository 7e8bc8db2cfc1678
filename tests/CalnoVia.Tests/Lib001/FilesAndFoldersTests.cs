/*
 * Tests the file and folder helpers against real files under a fresh temporary root. Covered are a
 * folder set that searches several folders in turn, a line reader, a block reader, an
 * alternate-file lookup and runtime configuration paths. xUnit builds a new instance for each
 * fact, so the constructor gives every fact its own root and Dispose deletes it with its contents.
 * MakeFile writes each file with its own full path as content.
 */
using Xunit;

namespace CalnoVia.Tests.Lib001;

public sealed class FilesAndFoldersTests : IDisposable
{
    /// <summary>
    /// A GUID in N format keeps the folder name unique across runs and across facts running in
    /// parallel.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), "cv001-" + Guid.NewGuid().ToString("N"));

    public FilesAndFoldersTests() => Directory.CreateDirectory(_root);

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// Creates any missing parent folders before writing, and returns the full path so facts can
    /// compare it with lookup results.
    /// </summary>
    private string MakeFile(params string[] parts)
    {
        var path = Path.Combine([_root, .. parts]);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, path);
        return path;
    }

    [Fact]
    public void FolderSetSearchesFoldersInOrder()
    {
        var user = MakeFile("user", "a.txt");
        var stock = MakeFile("stock", "a.txt");
        MakeFile("stock", "b.xml");
        MakeFile("stock", "Languages", "en.xml");
        MakeFile("user", "Themes", "Dark", "x.css");

        // Stock is given first and user is added later, yet a.txt is found in user first.
        // GetFilePaths therefore lists user before stock. The folder that does not exist is not
        // counted, so Count is 2.
        var set = new FolderSet(Path.Combine(_root, "stock"));
        set.AddFolder(Path.Combine(_root, "user"));
        set.AddFolder(Path.Combine(_root, "missing"));
        Assert.Equal(2, set.Count);
        Assert.Equal(user, set.GetFilePath("a.txt"));
        Assert.Equal(new[] { user, stock }, set.GetFilePaths("a.txt"));
        // Only stock/b.xml matches; en.xml inside the Languages subfolder is not included. The
        // extension works both with a leading dot and without one.
        Assert.Single(set.GetFilePathsByExtension(".xml"));
        // A name found in no folder gives an empty string rather than null.
        Assert.Equal(string.Empty, set.GetFilePath("none.txt"));

        // With true, the new set holds only stock/Languages, the one folder that has this
        // subfolder.
        var languages = set.NewFolderSetForSubFolder("Languages", true);
        Assert.Equal(new[] { Path.Combine(_root, "stock", "Languages") }, languages.Folders);
        // A folder without the subfolder adds no files (as a file-set row lists them).
        Assert.Equal(new[] { Path.Combine(_root, "stock", "Languages", "en.xml") }, set.NewFolderSetForSubFolder("Languages", false).GetFilePathsByExtension("xml"));
        // Within the Themes subfolders, only user/Themes exists, and its single subfolder is Dark.
        Assert.Equal(new[] { Path.Combine(_root, "user", "Themes", "Dark") }, set.NewFolderSetForSubFolder("Themes", false).GetSubFolders(true, ""));
        // Returns the full path of Themes, which exists only under user.
        Assert.Equal(Path.Combine(_root, "user", "Themes"), set.GetSubFolder("Themes"));
    }

    [Fact]
    public void TextBlockReaderReadsLinesOfTheFirstBlock()
    {
        var path = Path.Combine(_root, "lines.txt");
        File.WriteAllText(path, "ab\ncd");
        // After each successful ReadLine, StartOfLine marks where the line begins and Substring
        // returns it without the line end. The last line, which has no newline, is still returned.
        using var reader = new TextBlockReader(path);
        Assert.True(reader.ReadLine());
        Assert.Equal("ab", reader.Substring(reader.StartOfLine));
        Assert.True(reader.ReadLine());
        Assert.Equal("cd", reader.Substring(reader.StartOfLine));
        // This is the two-step form: construct, set UseAsyncBuffers, then Open. Reading then works
        // as with the path constructor.
        using var asyncReader = new TextBlockReader { UseAsyncBuffers = true };
        asyncReader.Open(path);
        Assert.True(asyncReader.ReadLine());
    }

    [Fact]
    public void AlternateFileReplacesFromTheAlternateFolder()
    {
        MakeFile("site", "logo.png");
        MakeFile("site", "img", "notes.txt");
        MakeFile("site", "plain.txt");
        var altLogo = MakeFile("alt", "logo.jpg");
        var altNotes = MakeFile("alt", "img", "notes.txt");

        // The alternate folder comes first and the site folder second. An alternate file wins even
        // with another extension (logo.jpg for logo.png), and subfolder paths are kept. A file
        // only in site comes back with false, and a file in neither gives an empty path and false.
        var alternate = new AlternateFile(Path.Combine(_root, "alt"), Path.Combine(_root, "site"));
        Assert.Equal((altLogo, true), alternate.GetFilePathAndSource("logo.png"));
        Assert.Equal((altNotes, true), alternate.GetFilePathAndSource(Path.Combine("img", "notes.txt")));
        Assert.Equal((Path.Combine(_root, "site", "plain.txt"), false), alternate.GetFilePathAndSource("plain.txt"));
        Assert.Equal((string.Empty, false), alternate.GetFilePathAndSource("missing.txt"));
    }

    [Fact]
    public void RuntimeConfigurationPathAndApplicationInformation()
    {
        // A rooted path becomes the base directory with a trailing separator added, and GetPath
        // joins relative names onto it.
        var rooted = new RuntimeConfigurationPath(_root);
        Assert.Equal(_root + Path.DirectorySeparatorChar, rooted.BaseDirectory);
        Assert.Equal(Path.Combine(_root, "x.txt"), rooted.GetPath("x.txt"));

        // The relative Runtime folder is resolved under the application base directory and
        // qualified by DirectoryUtility.QualifyPath. The location reports as public.
        var rt = new RuntimeConfigurationPath("dev", "Runtime");
        Assert.True(rt.IsPublicLocation);
        Assert.Equal(DirectoryUtility.QualifyPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Runtime")), rt.BaseDirectory);

        // Assigning null throws InitializationException, and a real value is stored and read back
        // as the same instance. RtPath is static, so the assignment outlives this fact in the test
        // process.
        Assert.Throws<InitializationException>(() => ApplicationInformation.RtPath = null!);
        ApplicationInformation.RtPath = rooted;
        Assert.Same(rooted, ApplicationInformation.RtPath);
    }

    [Fact]
    public void CharBlockReaderDeliversALastLineWithoutLineEnd()
    {
        var path = Path.Combine(_root, "block.txt");
        File.WriteAllText(path, "ab\ncd");
        // The first ReadBlock returns "ab" and the second "cd", even though the file does not end
        // with a line break. Text, StartOfBlock and Length locate the block in the character
        // buffer, and a third call returns false at the end of the file.
        using var reader = new CharBlockReader();
        reader.Open(path, System.Text.Encoding.ASCII, 4096);
        Assert.True(reader.ReadBlock());
        Assert.True(reader.ReadBlock());
        Assert.Equal("cd", new string(reader.Text, reader.StartOfBlock, reader.Length));
        Assert.False(reader.ReadBlock());
    }
}
