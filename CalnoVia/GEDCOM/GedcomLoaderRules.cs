/*
 * Reads a gedcom-rules XML file and keeps the rules for one source application. The rule-set is
 * found by its exact source (name:version when a version is given) or an alias, else by the
 * longest matching source prefix, and its element rules and source keywords are loaded. Rules are
 * keyed by path, with a later rule replacing an earlier one, and can then be handed to an element
 * factory, turned into document tag types or logged. A separate helper extracts a major version
 * number from a version string.
 */
using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace CalnoVia.GEDCOM
{
	public sealed class GedcomLoaderRules
	{
		#region Constants

		private const string kVersionDelimeter = ":";

		/// <summary>
		/// Rules keyed by element path with ordinal, case-sensitive comparison, so there is one
		/// rule per path.
		/// </summary>
		private readonly Dictionary<string, GedcomLoaderRule> _tagRules;

		// Attributes
		public const string kClassAttribute = "class";
		public const string kMapAttribute = "map";
		public const string kIsTagTypeAttribute = "is-tag-type";
		public const string kValueAttribute = "value";
		public const string kTagTypeNameAttribute = "name";
		public const string kTagTypeGroupAttribute = "group";

		#endregion

		#region Construction, related

		public GedcomLoaderRules()
		{
			SourceKeywords = new List<string>();
			_tagRules = new Dictionary<string, GedcomLoaderRule>(StringComparer.Ordinal);
		}

		#endregion

		/// <summary>
		/// Taken from the matched rule-set's application attribute, or from its source attribute
		/// when that is empty.
		/// </summary>
		public string Application { get; private set; } = string.Empty;

		/// <summary>
		/// The matched rule-set's source attribute; left unchanged when no rule-set matches.
		/// </summary>
		public string Source { get; private set; } = string.Empty;

		public List<string> SourceKeywords { get; }

		#region Loading related

		/// <summary>
		/// Nothing is loaded when no rule-set matches; XmlDocument.Load throws on a missing or
		/// malformed file.
		/// </summary>
		public void LoadRuleTagSet(string filePath, string sourceName, string version = "")
		{
			XmlDocument rules = new XmlDocument();
			rules.Load(filePath);
			string source = GetSourceFromAlias(rules, sourceName, version);
			if (false == string.IsNullOrEmpty(source))
			{
				Source = source;
				LoadElements(rules, filePath, sourceName, version, Source);
				LoadSourceKeywords(rules, filePath, sourceName, version, Source);
			}
		}

		private void LoadElements(XmlDocument rules, string filePath, string sourceName, string version, string source)
		{
			// Queries by the resolved source attribute, not by the alias or prefix the caller
			// passed.
			var nodes = rules.GetNodeList($"/gedcom-rules/rule-set[@source={XPathLiteral(source)}]/element");
			if (nodes.Count > 0)
			{
				ILogger logger = log;
				logger.Info("Loading '{0}' elements from '{1}' for '{2}{3}{4}'", source, filePath, sourceName, (version.Length > 0 ? kVersionDelimeter : string.Empty), version);
				foreach (XmlElement node in nodes)
				{
					LoadTagRule(node);
				}
			}
			else
			{
				log.Info("No elements for '{0}' in '{1}'", sourceName, filePath);
			}
		}

		private void LoadSourceKeywords(XmlDocument rules, string filePath, string sourceName, string version, string source)
		{
			var nodes = rules.GetNodeList($"/gedcom-rules/rule-set[@source={XPathLiteral(source)}]/source-keywords/source-keyword");
			if (nodes.Count > 0)
			{
				ILogger logger = log;
				logger.Info("Loading '{0}' source keywords from '{1}' for '{2}{3}{4}'", source, filePath, sourceName, (version.Length > 0 ? kVersionDelimeter : string.Empty), version);
				// Keywords from a matching file replace earlier ones, but a file with none leaves
				// the previous list in place.
				SourceKeywords.Clear();
				foreach (XmlElement node in nodes)
				{
					SourceKeywords.Add(node.GetAttribute(kTagTypeNameAttribute));
				}
			}
			else
			{
				log.Info("No source keywords for '{0}' in '{1}'", sourceName, filePath);
			}
		}

		private string GetSourceFromAlias(XmlDocument rules, string sourceName, string version)
		{
			// With version "7", a sourceName S is looked up as "S:7"; the prefix fallback uses the
			// bare sourceName.
			string source = (version.Length > 0) ? sourceName + kVersionDelimeter + version : sourceName;
			string literal = XPathLiteral(source);
			XmlElement? element = rules.SelectSingleNode("/gedcom-rules/rule-set[@source=" + literal + " or alias[@source=" + literal + "]]") as XmlElement;
			if (element == null)
			{
				element = GetSourceFromPrefix(rules, sourceName);
			}
			if (element != null)
			{
				SetApplication(element);
				// Returns the rule-set's own source value, which can differ from the alias or
				// prefix that matched.
				return element.GetAttribute("source");
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds an XPath string literal for any value, using single quotes when it has none, else
		/// double quotes, else a concat() of pieces; e.g. a'b"c becomes concat('a',"'",'b"c').
		/// </summary>
		private static string XPathLiteral(string value)
		{
			if (value.IndexOf('\'') == -1) return "'" + value + "'";
			if (value.IndexOf('"') == -1) return "\"" + value + "\"";
			return "concat('" + value.Replace("'", "',\"'\",'") + "')";
		}

		private void SetApplication(XmlElement node)
		{
			Application = node.GetAttribute("application");
			if (Application.IsNullOrEmpty())
			{
				Application = node.GetAttribute("source");
			}
		}

		/// <summary>
		/// Picks the rule-set whose prefix source is the longest case-insensitive prefix of
		/// sourceName; e.g. prefixes "Ab" and "Abc" with "Abcd" choose "Abc". Ties keep the first
		/// found, and an empty prefix never matches because its length must exceed the current
		/// best.
		/// </summary>
		private static XmlElement? GetSourceFromPrefix(XmlDocument rules, string sourceName)
		{
			XmlNodeList nodes = rules.GetNodeList("/gedcom-rules/rule-set/prefix");
			string longestMatch = "";
			XmlElement? bestMatch = null;
			foreach (XmlElement prefixNode in nodes)
			{
				string prefix = prefixNode.GetAttributeValue("source", "");
				if (prefix.Length > longestMatch.Length
					&& sourceName.StartsWithIgnoreCase(prefix))
				{
					longestMatch = prefix;
					bestMatch = prefixNode.ParentNode as XmlElement;
				}
			}
			return bestMatch;
		}

		private void LoadTagRule(XmlElement element)
		{
			AddTagRuleInt(new GedcomLoaderRule(element));
		}

		public void AddTagRule(GedcomLoaderRule loaderRule)
		{
			AddTagRuleInt(loaderRule);
		}

		private void AddTagRuleInt(GedcomLoaderRule loaderRule)
		{
			// Remove-then-Add lets a later rule for the same path replace the earlier one, and
			// logs the replacement.
			if (_tagRules.Remove(loaderRule.Path))
			{
				log.Info("Replaced rule for '{0}'", loaderRule.Path);
			}
			_tagRules.Add(loaderRule.Path, loaderRule);
		}

		public void AddTagsToFactory(GedElementFactory factory)
		{
			foreach (var pathRule in _tagRules)
			{
				factory.Add(pathRule.Value);
			}
		}

		public void AddTagTypesToDocument(GedDocument gedDocument)
		{
			foreach (var pathRule in _tagRules)
			{
				GedcomLoaderRule rule = pathRule.Value;
				// Only tag-type rules with both name and group attributes become document tag
				// types, registered under the rule's path.
				if (rule.IsTagTypeRule())
				{
					string name = rule.Attributes[kTagTypeNameAttribute];
					string group = rule.Attributes[kTagTypeGroupAttribute];
					if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(group))
					{
						TagGroup tagGroup = GenTagType.GetTagGroup(group);
						gedDocument.AddTagType(name, tagGroup, rule.Path);
						gedDocument.AddGroupByTag(rule.Path, tagGroup);
					}
				}
			}
		}

		/// <summary>
		/// Logs every rule at debug level, one line each with the path, the class and the remaining
		/// attributes.
		/// </summary>
		public void ShowRules()
		{
			var sb = Text.StringBuilderPool.Get();
			try
			{
				sb.Append("GEDCOM Loader Rules");
				foreach (KeyValuePair<string, GedcomLoaderRule> pathRule in _tagRules)
				{
					sb.AppendLine().Append($" path={pathRule.Value.Path} class={pathRule.Value.ElementClass}");
					foreach (KeyValuePair<string, string> attr in pathRule.Value.Attributes)
					{
						// These are always printed.
						if (attr.Key == "path" || attr.Key == kClassAttribute)
						{
							continue;
						}
						sb.Append($", {attr.Key}='{attr.Value}'");
					}
				}
				log.Debug(sb.ToString());
			}
			finally
			{
				Text.StringBuilderPool.Return(sb);
			}
		}

		public void AddSourceKeywordsToDocument(GedDocument gedDocument)
		{
			gedDocument.SourceKeywords.AddKeywords(SourceKeywords);
		}

		#endregion

		#region Application version handling

		/// <summary>
		/// Collects digits, skipping other characters, until a '.', ',' or space follows a non-zero
		/// number; e.g. "v7.0.3" gives "7" and "10.2" gives "10". An empty input, or a number that
		/// stays zero, gives an empty string.
		/// </summary>
		public string GetMajorVersion(ReadOnlySpan<char> version)
		{
			if (version.IsEmpty) return string.Empty;

			int major = 0;
			for (int i = 0; i < version.Length; i++)
			{
				char c = version[i];
				if (c >= '0' && c <= '9')
				{
					major = (major * 10) + (c - '0');
				}
				else if (major > 0 && (c == '.' || c == ',' || c == ' '))
				{
					break;
				}
			}
			return major > 0 ? major.ToString() : string.Empty;
		}

		#endregion

		#region Private routines

		private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!);

		#endregion
	}
}
