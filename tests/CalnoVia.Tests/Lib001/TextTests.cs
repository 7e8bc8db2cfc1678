/*
 * Checks each text helper by its output alone. Each test builds a small input in memory, or a
 * temporary INI file, calls one helper and compares exact strings, numbers or bytes. The INI test
 * deletes its file in a finally block, so the file goes even when an assertion fails.
 */
using Xunit;

namespace CalnoVia.Tests.Lib001;

public class TextTests
{
    [Fact]
    public void TextCodesSplitsNamedPartsFromText()
    {
        var parts = new NamedParts();
        // Only names listed in the array are taken out, and the match ignores case, so [page:12]
        // fills Page. [Other:x] and the escaped \[y] stay in the text.
        TextCodes.GetNamedParts(parts, ["Page"], @"See [page:12] and [Other:x] \[y]");
        Assert.Equal("12", parts["Page"]);
        // Removing [page:12] keeps the spaces on both sides of it, which is where the double space
        // comes from.
        Assert.Equal(@"See  and [Other:x] \[y]", parts["Note"]);
    }

    [Fact]
    public void IniFileReadsSectionsAndFirstDuplicateWins()
    {
        var path = Path.GetTempFileName();
        try
        {
            // The key before any section goes to the unnamed section, read back as ".top". The
            // padded Port line is trimmed, the later Port=9 is ignored, and only the first '='
            // splits, so Name keeps "a=b".
            File.WriteAllText(path, "top=1\n; comment\n[Db]\n  Port = 5432 \nPort=9\nName=a=b\n");
            var ini = new IniFile();
            ini.Load(path);
            Assert.Equal("1", ini[".top"]);
            // Section and key lookups ignore case, so [Db] and Port are found as "db.port".
            Assert.Equal(5432, ini.GetInteger("db.port"));
            Assert.Equal("a=b", ini["Db.Name"]);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void TextDecoderUsesBomThenUtf8ThenAnsi()
    {
        // FF FE is the UTF-16 little-endian byte order mark and EF BB BF is the UTF-8 one. Without
        // a mark, bytes that are valid UTF-8 decode as UTF-8. A lone E9 is not valid UTF-8, so
        // that case falls back to the ANSI decoding.
        Assert.Equal("é", TextDecoder.DetectAndDecode(new byte[] { 0xFF, 0xFE, 0xE9, 0x00 }));
        Assert.Equal("é", TextDecoder.DetectAndDecode(new byte[] { 0xEF, 0xBB, 0xBF, 0xC3, 0xA9 }));
        Assert.Equal("aé", TextDecoder.DetectAndDecode(new byte[] { 0x61, 0xC3, 0xA9 }));
        Assert.Equal("aé", TextDecoder.DetectAndDecode(new byte[] { 0x61, 0xE9 }));
    }

    [Fact]
    public void AnselRoundTripsCombiningAccents()
    {
        var ansel = new AnselEncoding();
        // "Müller Æ" in ANSEL: the combining umlaut comes before its letter.
        var bytes = new byte[] { 0x4D, 0xE8, 0x75, 0x6C, 0x6C, 0x65, 0x72, 0x20, 0xA5 };
        var text = ansel.GetString(bytes);
        // The result is compared after Normalize(), so GetString may return the mark as a separate
        // combining character after its letter.
        Assert.Equal("Müller Æ", text.Normalize());
        // Encoding must put the combining mark back in front of its letter and give the original
        // nine bytes, from the string and from the char array alike.
        Assert.Equal(bytes, ansel.GetBytes(text));
        Assert.Equal(bytes, ansel.GetBytes(text.ToCharArray()));
        // A combining acute before the non-ASCII base o-slash keeps its mark: "ǿr".
        Assert.Equal("\u01FFr", ansel.GetString(new byte[] { 0xE2, 0xB2, 0x72 }).Normalize());
    }

    [Fact]
    public void StringTransforms()
    {
        // Each letter after a non-letter starts upper case and the rest go lower case; that holds
        // after a hyphen, a space and an apostrophe alike.
        Assert.Equal("Smith-Jones O'Neil", new TransformLcfl().Transform("SMITH-JONES O'NEIL"));
        // Parts are split on the comma, trimmed, and empty parts are dropped, so "b,, c" leaves no
        // blank part. They are then joined in reverse with " / ".
        Assert.Equal("c / b / a", new TransformReverseParts(',', " / ").Transform("a, b,, c"));
        Assert.Equal("Hello world", new TransformCapitalizeFirstLetter().Transform("hello world"));
        Assert.Equal("John Smith", new TransformCapitalize("en-US").Transform("john smith"));
        // Accents are stripped and the space becomes a hyphen, while the underscore and the
        // extension stay as they are.
        Assert.Equal("Ecole_d-ete.html", WebSafeFileName.SafeName("École_d été.html"));
    }

    [Fact]
    public void LowerCaseFollowingLetterKeepsListedSpellings()
    {
        // The shipped surname list: Mc and Mac also fix the start of a longer surname, while the
        // particles (van, de, du, le) match whole words only.
        var lcfl = new LowerCaseFollowingLetter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "surnames.txt"), true);
        string[] names = ["MCDONALD", "MACLEOD", "MCDOWELL", "VAN DYKE", "DUNCAN", "LEE", "VANCE", "DELANEY", "DUPONT"];
        Assert.Equal(["McDonald", "MacLeod", "McDowell", "van Dyke", "Duncan", "Lee", "Vance", "Delaney", "Dupont"], names.Select(lcfl.ChangeCase));
        // With IgnoreMixedCase set, a name already in mixed case comes back unchanged, even though
        // no surname list is given.
        Assert.Equal("MacLeod", new LowerCaseFollowingLetter("", false) { IgnoreMixedCase = true }.ChangeCase("MacLeod"));
        // ChangeCase counts every name it alters; all nine inputs are all capitals and all change,
        // so Changes equals names.Length.
        Assert.Equal(names.Length, lcfl.Changes);
    }

    [Fact]
    public void StringTableAndTextPredicate()
    {
        var table = new StringTable(maxStringLength: 3);
        // new string makes separate instances, so Assert.Same shows the second call returns the
        // instance stored by the first.
        var first = table.GetOrAdd(new string('a', 2));
        Assert.Same(first, table.GetOrAdd(new string('a', 2)));
        Assert.Equal(1, table.Count);
        // "long" has four characters, more than maxStringLength 3, so it is not stored and Count
        // stays 1.
        table.GetOrAdd("long");
        Assert.Equal(1, table.Count);

        // StartsWith ignores case here: "ABC" starts with "ab".
        Assert.True(new TextPredicate(TextPredicate.kOperatorStartsWith, "ab").Filter("ABC"));
        Assert.False(new TextPredicate(TextPredicate.kOperatorNotContains, "b").Filter("abc"));
        // kOperatorMatches takes its value as a regular expression.
        Assert.True(new TextPredicate(TextPredicate.kOperatorMatches, "^a.c$").Filter("abc"));
        Assert.True(new TextPredicate(TextPredicate.kOperatorEmpty, "").Filter(""));
    }

    [Fact]
    public void TextParserMoveToZeroGoesBackToTheStart()
    {
        var tp = new TextParser("abc");
        tp.MoveAhead(2);
        // MoveTo sets an absolute position, so after moving ahead by two, position 0 peeks 'a'
        // again.
        tp.MoveTo(0);
        Assert.Equal('a', tp.Peek());
    }

    [Fact]
    public void StringExtensionsSplitAndSignals()
    {
        // Only an unescaped separator splits. The backslash keeps the first ';' in before, the
        // split comes at index 4, and after keeps the later ';'.
        var (before, after, index) = @"a\;b;c;d".SplitAt(';', '\\');
        Assert.Equal((@"a\;b", "c;d", 4), (before, after, index));
        // With no separator, the third item (the index) is -1.
        Assert.Equal(-1, "abc".SplitAt(':').Item3);
        var sb = new StringBuilder("x\0y\u0001\\[z");
        // The NUL, the U+0001 and the backslash that escapes '[' are all removed, which leaves
        // "xy[z".
        EndOfSentence.RemoveSignalCharacters(sb, true, true);
        Assert.Equal("xy[z", sb.ToString());
    }
}
