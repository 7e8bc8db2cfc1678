/*
 * Covers splitting text that holds script blocks into typed items, and compiling script code into
 * a type through a C# template. The compile fact writes a template file whose %SCRIPT-CONTENTS%
 * line marks where the script code goes. It compiles one good and one bad script with it, then
 * deletes the folder.
 */
using CalnoVia.Scripting;
using Xunit;

namespace CalnoVia.Tests.Lib001;

public class ScriptingTests
{
    [Fact]
    public void MixedContentSplitsScriptBlocks()
    {
        // <%[Name]%> gives a Variable, <%= %> an EqualScript and <% %> a Script. A backslash
        // before <% keeps the whole rest as literal text, backslash included.
        var items = new MixedContent(@"Hi <%[Name]%>, <%= 1 + 2 %><% x++; %> \<% end", "t").ToList();
        Assert.Equal(
            new[] { "Literal:Hi ", "Variable:Name", "Literal:, ", "EqualScript: 1 + 2 ", "Script: x++; ", @"Literal: \<% end" },
            items.Select(i => $"{i.ItemType}:{i}"));
    }

    [Fact]
    public void ScriptCompileBuildsTheTypeAndReportsRawLines()
    {
        var folder = Path.Combine(Path.GetTempPath(), "cv001s-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            File.WriteAllText(Path.Combine(folder, "template.cs"),
                "namespace S {\npublic static class Script {\n%SCRIPT-CONTENTS%\n}\n}\n");
            var preparer = new PrepareWithTemplate(new FolderSet(folder), "template.cs");

            // The unused local does not stop the compile, and Twice(7) returns 14 through
            // reflection.
            var good = new ScriptTextReference("public static int Twice(int x) { int unused; return 2 * x; }", preparer, "good") { ScriptClass = "S.Script" };
            ScriptCompile.Compile(good, good.GetScript());
            Assert.True(good.IsCompiled);
            Assert.Equal(14, good.TheType.GetMethod("Twice")!.Invoke(null, [7]));

            var bad = new ScriptTextReference("public static int A() { return 1; }\npublic static int B() { return x; }", preparer, "bad") { ScriptClass = "S.Script" };
            var ex = Assert.Throws<ArgumentException>(() => ScriptCompile.Compile(bad, bad.GetScript()));
            Assert.Contains("at line 2,", ex.Message);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
