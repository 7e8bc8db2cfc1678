/*
 * Applies regular-expression edits, defined by the user, to GEDCOM lines. EditorFromPropertyFile
 * builds one GedLineEditRule for each enabled gedline-editor entry in a property file.
 * GedLineEditor.Edit runs every rule in list order on the same GedLine, so each rule sees the
 * output of the rules before it. A rule rewrites the tag and value together as one string and
 * splits the result back into them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;

namespace CalnoVia.GEDCOM
{
	/*
	 * GED Line Editor
	 * 
	 * pattern    string:  This parameter is replaced by the GedLineEditRule.Pattern, which must be a valid System.Text.RegularExpressions.Regex pattern.
	 * 
	 * replace    string:  This parameter is replaced by the GedLineEditRule.Replacement.
	 * 
	 * parent     string:  Optional text.  If present then parent tag name must match to do the replace.
	 * 
	 * tag        string:  Optional text.  If present then subject tag name must match to do the replace.
	 */

	public class GedLineEditor
	{
		private readonly List<GedLineEditRule> _rules;

		public GedLineEditor()
		{
			_rules = new List<GedLineEditRule>();
		}

		public int Count
		{
			[DebuggerStepThrough]
			get => _rules.Count;
		}

		public void Add(GedLineEditRule rule)
		{
			_rules.Add (rule);
		}

		public void Edit(GedElement parent, GedLine gedLine) 
		{
			for (int i = 0; i < _rules.Count; i++)
			{
				_rules[i].Edit (parent, gedLine);
			}
		}

		public static GedLineEditor EditorFromPropertyFile(PropertyFile file)
		{
			GedLineEditor result = new GedLineEditor();

			// An entry whose item.enabled is missing counts as disabled.
			foreach (XmlElement p in file.DocumentElement!.GetNodeList("//p[@k='gedline-editor']"))
			{
				if (file.GetValueBoolean (p, "item.enabled", false))
				{
					string name = file.GetValueString (p, "item.title");
					string parentTag = file.GetValueString (p, "gedline-editor.parent-tag");
					string pattern = file.GetValueString (p, "gedline-editor.pattern");
					string tag = file.GetValueString (p, "gedline-editor.subject-tag");
					string replacement = file.GetValueString (p, "gedline-editor.replacement");

					try
					{
						GedLineEditRule rule = new GedLineEditRule()
						{
							ParentTag = parentTag,
							Pattern = pattern,
							SubjectTag = tag,
							Replacement = replacement
						};
						result.Add (rule);
					}
					catch (ArgumentException)
					{
						log.Error("Invalid GEDCOM Line Editor pattern in \"{0}\": {1}", name, pattern);
					}
				}
			}

			// With no valid enabled rule the result is null, not an empty editor.
			if (result.Count <= 0)
				return null;

			return result;
		}

		private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());
	}

	public class GedLineEditRule
	{
		private System.Text.RegularExpressions.Regex _re;
		private string _pattern;

		public GedLineEditRule()
		{
			ParentTag = string.Empty;
			Pattern = string.Empty;
			Replacement = string.Empty;
			SubjectTag = string.Empty;
		}

		public string ParentTag
		{
			[DebuggerStepThrough]
			get => _parentTag;
			set => _parentTag = value;
		}

		public string Pattern
		{
			[DebuggerStepThrough]
			get => _pattern;
			[MemberNotNull ("_pattern")]
			set
			{
				_pattern = value;

				// An empty or null pattern leaves no regex, which makes Edit do nothing.
				if (string.IsNullOrEmpty(_pattern))
				{
					_re = null;
				}
				else
				{
					_re = new System.Text.RegularExpressions.Regex (_pattern);
				}
			}
		}

		public string Replacement
		{
			[DebuggerStepThrough]
			get => _replacement;
			set => _replacement = value;
		}

		public string SubjectTag
		{
			[DebuggerStepThrough]
			get => _subjectTag;
			set => _subjectTag = value;
		}

		public void Edit(GedElement parent, GedLine gedLine)
		{
			// An empty SubjectTag or ParentTag matches any tag; otherwise the names are compared
			// without regard to case.
			if ((SubjectTag != string.Empty) && !SubjectTag.EqualsIgnoreCase(gedLine.Name))
				return;

			if ((ParentTag != string.Empty) && !ParentTag.EqualsIgnoreCase(parent.Tag))
				return;

			if (_re == null)
				return;

			// Tag and value are joined by one space for matching, e.g. NOTE hello; the pattern
			// ^NOTE with the replacement TEXT gives TEXT hello, which SplitAt then splits at a
			// space into tag and value.
			string line = gedLine.Name + ' ' + gedLine.Value;

			line = _re.Replace(line, Replacement);

			var (tag, value, _) = line.SplitAt(' ');

			gedLine.Name = tag;
			gedLine.Value = value;
		}

		private string _parentTag;
		private string _replacement;
		private string _subjectTag;
	}
}
