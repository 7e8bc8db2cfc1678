namespace CalnoVia.Text;

/// <summary>
/// Fixes name parts typed in capitals: every letter that follows another letter is lower-cased,
/// so "SMITH-JONES" gives "Smith-Jones" and "O'NEIL" gives "O'Neil". Words in the optional word
/// list (one per line) keep the list's spelling, e.g. "McDonald"; for surnames a list word that
/// starts with a capital also fixes the start of a longer word ("Mac" gives "MacLeod"), while
/// lower-case particles ("van", "de") match whole words only. Changes counts the values changed.
/// </summary>
public sealed class LowerCaseFollowingLetter
{
    private readonly Dictionary<string, string> _words = new(StringComparer.OrdinalIgnoreCase);
    private readonly bool _isSurname;

    public LowerCaseFollowingLetter(string wordListPath, bool isSurname)
    {
        _isSurname = isSurname;
        if (!string.IsNullOrEmpty(wordListPath) && File.Exists(wordListPath))
        {
            foreach (string line in File.ReadAllLines(wordListPath))
            {
                string word = line.Trim();
                if (word.Length > 0)
                    _words[word] = word;
            }
        }
    }

    /// <summary>When set, a word that already mixes upper and lower case is left as it is.</summary>
    public bool IgnoreMixedCase { get; set; }

    public int Changes { get; private set; }

    public string ChangeCase(string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;

        var sb = new StringBuilder(s.Length);
        int i = 0;
        while (i < s.Length)
        {
            if (!char.IsLetter(s[i]))
            {
                sb.Append(s[i++]);
                continue;
            }

            int start = i;
            while (i < s.Length && char.IsLetter(s[i]))
                ++i;
            sb.Append(ChangeWord(s.Substring(start, i - start)));
        }

        string result = sb.ToString();
        if (!string.Equals(result, s, StringComparison.Ordinal))
            ++Changes;
        return result;
    }

    private string ChangeWord(string word)
    {
        if (IgnoreMixedCase && word.Any(char.IsUpper) && word.Any(char.IsLower))
            return word;
        if (_words.TryGetValue(word, out var listed))
            return listed;

        string changed = word[0] + word.Substring(1).ToLower();
        if (_isSurname)
        {
            foreach (var prefix in _words.Keys)
            {
                if (char.IsUpper(prefix[0]) && prefix.Length < word.Length && word.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    return prefix + word[prefix.Length] + word.Substring(prefix.Length + 1).ToLower();
            }
        }

        return changed;
    }
}
