using System.Collections.Generic;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
	/// <summary>
	/// Splits the lines of a source text into keyword parts and the remaining text: a line that
	/// starts with a known keyword and a colon, such as "Author: J. Smith", sets Parts["Author"],
	/// and every other line stays in Text. A line whose keyword is the part being parsed gives
	/// its value to Text, without the keyword.
	/// </summary>
	public sealed class KeywordLines
	{
		private readonly List<string> _keywords = new List<string>();

		public INamedParts Parts { get; set; }

		public string Text { get; private set; } = string.Empty;

		public void AddKeywords(IEnumerable<string> keywords)
		{
			foreach (string keyword in keywords)
			{
				if (keyword.Length > 0 && !_keywords.Contains(keyword))
				{
					_keywords.Add(keyword);
				}
			}
		}

		public void Parse(string text, string partName)
		{
			var lines = new List<string>();
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				string keyword = GetKeyword(line);
				if (keyword.Length == 0)
				{
					lines.Add(line);
					continue;
				}
				string value = line.Substring(keyword.Length + 1).Trim();
				if (keyword.EqualsIgnoreCase(partName))
				{
					lines.Add(value);
				}
				else if (Parts != null)
				{
					Parts[keyword] = value;
				}
			}
			Text = string.Join(Environment.NewLine, lines).Trim();
		}

		private string GetKeyword(string line)
		{
			foreach (string keyword in _keywords)
			{
				if (line.Length > keyword.Length && line[keyword.Length] == ':' && line.StartsWithIgnoreCase(keyword))
				{
					return keyword;
				}
			}
			return string.Empty;
		}
	}
}
