using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.TMG
{
	/// <summary>
	/// Converts the tag types of a TMG project into GenTagType entries
	/// </summary>
	public sealed class TmgTagTypes
	{
		private static readonly ILogger log = CalnoVia.Utility.LogManager.GetLogger(MethodBase.GetCurrentMethod());

		// Standard TMG group numbers
		private const int kTmgGroupCustom = 99;

		// Standard TMG sentence language
		private const string kDefaultTmgLanguage = "ENGLISH";

		private const string kInvalidRoleLabels = "Invalid role labels for Tag Type {0}";

		// Original event type of the standard name tag
		private const int kStandardNameOEType = 37;

		public TmgTagTypes(Project project)
		{
			_project = project;

			// Allocate space in our hash table
			tagTypesByNumber = new Dictionary<int, GenTagType>(_project.TagTypeTable.Count);
		}


		public required bool ExcludeSingleExcludedTemplates { get; set; }

		public required bool ExcludeDoubleExcludedTemplates { get; set; }

		// Map of group numbers to group enums
		private readonly TagGroup[] tmgGroupToGenGroup = {
			TagGroup.None,
			TagGroup.Name,
			TagGroup.None,
			TagGroup.None,
			TagGroup.Birth,
			TagGroup.Death,
			TagGroup.Marriage,
			TagGroup.Divorce,
			TagGroup.Other,   // Event like OCCU, RELI, IDNO, EDUC, TITL, etc
			TagGroup.Burial,
			TagGroup.Other,   // Stuff like addresses, emails, telephone numbers
			TagGroup.None,
			TagGroup.None
		};


		internal void Convert()
		{
			// Each Tag type
			foreach (TmgTagTypeRow row in _project.TagTypeTable)
			{
				ConvertTagType(row);
			}

			// Check for errors
			if (_errors > 0)
			{
				throw new ArgumentException($"There were {_errors} error(s) converting Tag Types. Please see the Application log.");
			}
		}


		/// <summary>
		/// Convert a row from the TMG database to a GenTagType
		/// </summary>
		private void ConvertTagType(TmgTagTypeRow row)
		{
			// Create tag type entry
			TagGroup group = GetGroupFromNumber(row.GroupNumber);
			string label = GetTagLabel(row.Properties, row.Name);

			GenTagType tagType = new GenTagType(row.Name, group, label)
			{
				IsFromDataFile = true,
				GedcomTag = GetGedcomTag(row.GedcomTag, group)
			};

			// Add throws on a repeated ID, so the first duplicate tag type number ends the
			// conversion with an exception instead of being counted as an error.
			tagTypesByNumber.Add(row.ID, tagType);

			// Sentences?
			if (!string.IsNullOrEmpty(row.Sentences))
			{
				AddRoles(tagType, row.Name, row.Sentences);
			}

			// This is the standard name tag type.
			if (row.ORIGETYPE == kStandardNameOEType)
			{
				_project.StandardNameTag = row.Name;
			}
		}


		/// <summary>
		/// All names are mapped to NAME, empty tags and NOTE are mapped to EVEN
		/// All other events are mapped to whatever is specified in the row.
		/// </summary>
		private static string GetGedcomTag(string gedcomTag, TagGroup tagGroup)
		{
			if (tagGroup == TagGroup.Name)
			{
				return "NAME";
			}
			else if (string.IsNullOrEmpty(gedcomTag) || gedcomTag.EqualsIgnoreCase("NOTE"))
			{
				return "EVEN";
			}
			else
			{
				return gedcomTag;
			}
		}


		private string GetTagLabel(string properties, string name)
		{
			const string parameter = "l_";

			// Label in the sentence language, defaulting to the name
			return GetPropertiesParameter(properties, parameter, _project.SentenceLanguage, name);
		}


		private static string GetPropertiesParameter(string properties, string parameter, string language, string defaultValue = "")
		{
			string param = parameter + language + "=";
			// The match is case-insensitive and takes the first hit anywhere in the text, so a
			// longer key ending in the same characters could match first.
			int start = properties.IndexOf(param, StringComparison.OrdinalIgnoreCase);
			if (start == -1)
			{
				return defaultValue;
			}
			int last = properties.IndexOf('\r', start);
			if (last == -1)
			{
				last = properties.Length;
			}
			// The value runs from after "=" to the next carriage return or the end of text, e.g.
			// "l_ENGLISH=Birth\r..." gives "Birth".
			return properties.Substring(start + param.Length, last - (start + param.Length));
		}


		/// <summary>
		/// Sentence Language is the label to display in the GUI
		/// Sentence Templates are the actual templates used during report generation.
		/// The [V] names are same as the name of the sentence template that is displayed in the GUI
		/// In order to get the [V] name for each sentence, we have to scan
		/// the [LABELS:] section of the Sentence Language.
		/// </summary>
		private void AddRoles(GenTagType tagType, string tagName, string sentences)
		{
			// Remove any EOL marks
			sentences = RemoveCrLf(sentences);

			foreach (Role role in GetRoles(tagType, tagName, sentences))
			{
				// Add role to roles list
				try
				{
					// Name and label share one dictionary, so a label equal to any existing key
					// throws; it is counted in _errors and Convert throws after all rows are done.
					tagType.Roles.Add(role.Name, role);
					// This enables the user to use the display label in their sentences too (deprecated)
					tagType.Roles.Add(role.Label, role);
				}
				catch (ArgumentException ex)
				{
					_errors += 1;

					log.Error("Unable to add role {0} with label {1} for Tag Type {2}: {3}", role.Name, role.Label, tagType.Name, ex.Message);
				}
			}
		}


		private List<Role> GetRoles(GenTagType tagType, string tagName, string sentences)
		{
			//
			// Get all role names and labels
			//
			Dictionary<string, string> labels = ParseLabels(tagName, sentences);

			//
			// List of sentences
			//
			Dictionary<string, string> sentencesByName = GetSentences(sentences);

			//
			// For each label, find the sentence. Note that it is possible
			// to have a label without a sentence
			//
			List<Role> roles = new List<Role>(labels.Count);
			foreach (var label in labels)
			{
				//
				// Find the sentence for the label
				//
				string sentence;
				if (sentencesByName.TryGetValue(label.Key, out sentence))
				{
					sentence = TmgStringValue.RemoveBracedText(sentence);
				}
				else
				{
					sentence = string.Empty;
				}

				//
				// If this is an internal tag, convert FSNs and Narratives
				//
				if (tagType.Group == TagGroup.Internal)
				{
					if (tagName.Equals("FamilySectionNote") || tagName.Equals("NarrativeChildren"))
					{
						sentence = ConvertFSN(sentence);
					}
				}

				// All / Male Sentence if it is specified
				var (male, female, _) = sentence.SplitAt("$!&");

				var allTemplate = CreateRoleTemplate(male);

				// Male / Female Sentence
				RoleTemplate femaleTemplate;
				if (!string.IsNullOrEmpty(female))
				{
					femaleTemplate = CreateRoleTemplate(female);
				}
				else
				{
					femaleTemplate = allTemplate;
				}

				// Create Role Object
				Role role = new Role(label.Key, label.Value, true)
				{
					AllTemplate = allTemplate,
					MaleTemplate = allTemplate,
					FemaleTemplate = femaleTemplate
				};

				roles.Add(role);
			}

			return roles;
		}

		/// <summary>
		/// Convert the FSN and Narrative Children to the new format.
		///
		/// Old Format: &lt;fsn&gt;|\&lt;fsn-heading&gt;
		/// New Format: [HX]&lt;fsn-heading&gt;[VX]&lt;fsn&gt;
		/// Old Format between two different sentences: &lt;fsn&gt;|\&lt;fsn-heading&gt;$!&amp;&lt;fsn&gt;|\&lt;fsn-heading&gt;
		/// New Format: [HX]&lt;fsn-heading&gt;[VX]&lt;fsn&gt;$!&amp;[HX]&lt;fsn-heading&gt;[VX]&lt;fsn&gt;
		/// </summary>
		public static string ConvertFSN(string template)
		{
			// Create a new builder to construct the new FSN format
			StringBuilder newFSN = StringBuilderPool.Get();
			try
			{
				// Split male and female sentences
				var (malesSentence, femalesSentence, _) = template.SplitAtAsSpan("$!&");

				// Get the Male Sentence
				if (malesSentence.Length > 0)
				{
					// Parse the description and FSN from sentence
					var (headingMale, noteMale, _) = malesSentence.SplitAtAsSpan("\\|\\");

					// Rebuild the sentence
					if (noteMale.IsEmpty)
					{
						newFSN.Append(RoleTemplate.kFsnNoteCode).Append(headingMale);
					}
					else
					{
						newFSN.Append(RoleTemplate.kFsnHeadingCode).Append(headingMale).Append(RoleTemplate.kFsnNoteCode).Append(noteMale);
					}
				}

				// Get the Female sentence
				if (femalesSentence.Length > 0)
				{
					// All/Male and Female sentence?
					newFSN.Append("$!&");

					// Parse the description and FSN from sentence
					var (headingFemale, noteFemale, _) = femalesSentence.SplitAtAsSpan("\\|\\");

					// Rebuild the sentence
					if (noteFemale.IsEmpty)
					{
						newFSN.Append(RoleTemplate.kFsnNoteCode).Append(headingFemale);
					}
					else
					{
						newFSN.Append(RoleTemplate.kFsnHeadingCode).Append(headingFemale).Append(RoleTemplate.kFsnNoteCode).Append(noteFemale);
					}
				}

				return newFSN.ToString();
			}
			finally
			{
				// Return the StringBuilder to the pool
				StringBuilderPool.Return(newFSN);
			}
		}


		private RoleTemplate CreateRoleTemplate(string template)
		{
			// Correct any sentences that might start with Hypen or Double Hyphens
			var (excluded, correctedTemplate) = AdjustExcludedSentence(template);

			// Create Template with explicit exclusion.
			return new RoleTemplate(correctedTemplate)
			{
				Excluded = excluded
			};
		}


		private Dictionary<string, string> GetSentences(string sentences)
		{
			// Parse the default english sentence language
			Dictionary<string, string> englishSentences = ParseSentences(sentences, kDefaultTmgLanguage);

			// No more work to do?
			if (_project.SentenceLanguage.EqualsIgnoreCase(kDefaultTmgLanguage))
			{
				return englishSentences;
			}

			// Parse the selected sentence language
			Dictionary<string, string> languageSentences = ParseSentences(sentences, _project.SentenceLanguage);

			// Backup for the default language
			foreach (KeyValuePair<string, string> item in englishSentences)
			{
				string sentence;
				// A language sentence that is missing or empty is replaced by the English one; a
				// non-empty translation always wins.
				if (!languageSentences.TryGetValue(item.Key, out sentence))
				{
					languageSentences.Add(item.Key, item.Value);
				}
				else
				{
					if (string.IsNullOrEmpty(sentence))
					{
						languageSentences.Remove(item.Key);
						languageSentences.Add(item.Key, item.Value);
					}
				}
			}

			return languageSentences;
		}

		/// <summary>
		/// Correct sentences that might start with Hypen or Double Hyphens
		/// </summary>
		public (bool excluded, string template) AdjustExcludedSentence(string template)
		{
			// Remove Braced Text
			template = TmgStringValue.RemoveBracedText(template);

			// Empty templates and those not starting with '-' come back unchanged and not
			// excluded.
			if (template.Length < 1 || template[0] != '-')
			{
				return (false, template);
			}

			// "--" is tested before "-" so a double hyphen is not treated as a single one with a
			// template starting "-".
			if (template.Length > 1 && template[0] == '-' && template[1] == '-')
			{
				if (ExcludeDoubleExcludedTemplates)
				{
					return (true, string.Empty);
				}
				else
				{
					return (false, template.Substring(2));
				}
			}
			else if (template[0] == '-')
			{
				if (ExcludeSingleExcludedTemplates)
				{
					return (true, string.Empty);
				}
				else
				{
					return (false, template.Substring(1));
				}
			}
			else
			{
				return (false, template);
			}
		}


		/// <summary>
		/// Returns True if the related Role is Excluded
		/// </summary>
		public static bool RoleIsExcluded(Dictionary<string, Role> roles, string roleName, Person person)
		{
			Role role;
			if (!roles.TryGetValue(roleName, out role))
			{
				return false;
			}

			// Get appropriate template
			return role.GetSentenceByGender(person.Gender).Excluded;
		}


		private static Dictionary<string, string> ParseSentences(string sentences, string language)
		{
			// Start a new dictionary
			Dictionary<string, string> sentencesByName = new Dictionary<string, string>();

			TextParser tp = new TextParser(sentences);

			// Isolate language
			IsolateLanguage(tp, language);

			// Each sentence in the language section
			while (true)
			{
				// Get name of next sentence.
				var (name, template) = GetNameAndTemplate(tp);

				// Out of sentences?
				if (string.IsNullOrEmpty(name))
				{
					break;
				}

				// TryAdd keeps the first sentence of a name; later duplicates are ignored.
				sentencesByName.TryAdd(name, template);
			}

			return sentencesByName;
		}


		/// <summary>
		/// Find next sentence name and its template
		/// </summary>
		private static (string name, string template) GetNameAndTemplate(TextParser tp)
		{
			//
			// Look for [R= indicating there a sentence defined
			//
			tp.MoveTo("[R=", false);

			// Out of text?
			if (tp.EndOfText)
			{
				return EmptyPair();
			}
			tp.MoveAhead("[R=".Length);

			// Grab sentence name
			int nameStart = tp.Position;
			tp.MoveTo(']');

			// Out of text? This should not happen
			if (tp.EndOfText)
			{
				return EmptyPair();
			}

			string name = tp.Substring(nameStart, tp.Position - nameStart);
			tp.MoveAhead(); // Past ']'

			//
			// Check for optional description. Skip it.
			//
			int templateStart = tp.Position;
			// CharAt is read up to two places past the position; a "[C=...]" description right
			// after the name is skipped so it is not part of the template.
			if (tp.CharAt(templateStart) == '[' && tp.CharAt(templateStart + 1) == 'C' && tp.CharAt(templateStart + 2) == '=')
			{
				tp.MoveTo(']');
				tp.MoveAhead();
				templateStart = tp.Position;
			}

			// Must have some template text
			if (tp.EndOfText)
			{
				return EmptyPair();
			}

			//
			// Take the rest of the text up until the next one
			//
			tp.MoveTo("[R=", false);
			var template = tp.Substring(templateStart, tp.Position - templateStart);

			return (name, template);
		}

		private static (string name, string template) EmptyPair()
		{
			return (string.Empty, string.Empty);
		}

		/// <summary>
		/// Reset sentence position to the desired language
		/// </summary>
		private static void IsolateLanguage(TextParser tp, string language)
		{
			// Move to beginning of Sentence Templates section
			tp.MoveTo("[:LABELS]", false);
			tp.MoveAhead("[:LABELS]".Length);

			// Find the language specified.
			string searchingFor = "[L=" + language + "]";
			// If the language marker is absent the parser ends at end of text and the caller finds
			// no sentences, giving an empty dictionary.
			tp.MoveTo(searchingFor, false);
			tp.MoveAhead(searchingFor.Length);

			// Selected language?
			if (tp.EndOfText)
			{
				return;
			}

			// Get the sentences of this language
			int sentencesStart = tp.Position;
			// The language section ends at the next "[L=" or at the end of text.
			tp.MoveTo("[L=", false);
			string defaultSentences = tp.Substring(sentencesStart, tp.Position - sentencesStart);

			// Reset the text to this language
			tp.Reset(defaultSentences);
		}

		private Dictionary<string, string> ParseLabels(string tagName, string sentences)
		{
			// Start a new dictionary
			Dictionary<string, string> labels = new Dictionary<string, string>();

			TextParser tp = new TextParser(sentences);

			// Isolate only the label text
			IsolateLabelText(tagName, tp);

			// Each label
			while (true)
			{
				// Get name of next label, and role label in the selected language
				var (name, label) = GetNameAndLabel(tp, _project.SentenceLanguage);

				// Out of labels?
				if (string.IsNullOrEmpty(name))
				{
					break;
				}

				// Add throws on a repeated role name within one tag type.
				labels.Add(name, label);
			}

			return labels;
		}

		private static (string name, string label) GetNameAndLabel(TextParser tp, string language)
		{
			// Move to next role name
			tp.MoveTo("[RL=", false);

			// Out of text?
			if (tp.EndOfText)
			{
				return EmptyPair();
			}

			tp.MoveAhead("[RL=".Length);

			// NXXX Does not have role label translations
			if (tp.Peek() == '\\')
			{
				tp.MoveAhead();
			}

			// Grab role name
			int nameStart = tp.Position;
			tp.MoveTo(']');

			// Out of text? This should not happen, we just want to be safe
			if (tp.EndOfText)
			{
				return EmptyPair();
			}

			string name = tp.Substring(nameStart, tp.Position - nameStart);

			//
			// Get the role label text
			//
			string label = string.Empty;

			// Find the one we are interested in
			while (true)
			{
				// Get role name in the selected language or the default language
				var (textLanguage, text) = GetLanguageAndLabel(tp);

				// Out of labels for this role?
				if (string.IsNullOrEmpty(textLanguage))
				{
					break;
				}

				// Check for appropriate language
				if (textLanguage.EqualsIgnoreCase(language))
				{
					label = text;
					return (name, label);
				}
				else if (textLanguage.EqualsIgnoreCase(kDefaultTmgLanguage))
				{
					label = text;
				}
			}

			return (name, label);
		}


		private static (string textLanguage, string text) GetLanguageAndLabel(TextParser tp)
		{
			// Skip over ending brace
			if (tp.Peek() == ']')
			{
				tp.MoveAhead();
			}

			// Labels are read only while "[L=" follows directly; anything else ends this role's
			// labels.
			if (tp.Peek() != '[') return EmptyPair();
			if (tp.Peek(1) != 'L') return EmptyPair();
			if (tp.Peek(2) != '=') return EmptyPair();

			tp.MoveAhead(3);

			var languageStart = tp.Position;
			tp.MoveTo(']');

			var language = tp.Substring(languageStart, tp.Position - languageStart);
			tp.MoveAhead(); // past ']'

			var labelStart = tp.Position;
			tp.MoveTo('[');

			var label = tp.Substring(labelStart, tp.Position - labelStart);
			return (language, label);
		}


		/// <summary>
		/// Reset sentence position to the beginning of the labels section
		/// </summary>
		private static void IsolateLabelText(string tagName, TextParser tp)
		{
			// Move to beginning of labels section
			tp.MoveTo("[LABELS:]", false);

			// Out of text?
			if (tp.EndOfText)
			{
				// This should never happen
				throw new ArgumentException(string.Format(kInvalidRoleLabels, tagName));
			}

			// The start is taken before the next search moves the parser.
			int labelsStart = tp.Position + "[LABELS:]".Length;

			// Find the end of LABELS
			tp.MoveTo("[:LABELS]", false);

			// Out of text? This should never happen
			if (tp.EndOfText)
			{
				throw new ArgumentException(string.Format(kInvalidRoleLabels, tagName));
			}

			// This is the text that defines all of the labels
			string labelsText = tp.Substring(labelsStart, tp.Position - labelsStart);

			// Reset the text to just contain these labels
			tp.Reset(labelsText);
		}

		/// <summary>
		/// Strip off the second and later sentence languages
		/// </summary>
		internal static string GetParticipantSentence(string sentence, string language)
		{
			if (string.IsNullOrEmpty(sentence)) return string.Empty;

			// Y_MALESPOUSENAME=[L=ENGLISH][B1][R=Clue1][V1][NTVma][E1][B2][R=Clue2][V2][NTVfa][E2][B][R=NXXX][V][NTVml][E][/+PropertyList][/+MarriageMainSentenceTemplate]

			//
			// We are interested in a specific sentence template in a language other than the default one
			// used by TMG. This code extracts the appropriate template.
			//
			// If the sentence does not start with a language marker, the text up to the
			// first language marker is returned.
			//
			// Otherwise the text of the selected language is returned, or nothing if
			// that language is not present.
			//
			var tp = new TextParser(sentence);

			// Text without a leading language marker is taken from the start up to the first
			// "[L=".
			if (sentence.StartsWithIgnoreCase("[L="))
			{
				// Move to selected language
				tp.MoveTo("[L=" + language + "]", false);

				// No sentence was found for the language specified
				if (tp.EndOfText)
				{
					return string.Empty;
				}

				// Move past bracket
				tp.MoveAhead("[L=".Length);

				// Move past language
				tp.MoveAhead(language.Length);

				// Move past closing bracket
				tp.MoveAhead("]".Length);

				if (tp.EndOfText)
				{
					return string.Empty;
				}
			}

			int templateStart = tp.Position;

			// Find end of template  [L= is always the end
			// of the template (or property list, which doesn't matter because we don't use that)
			tp.MoveTo("[L=", false);

			// Return the template for the appropriate language
			return tp.Substring(templateStart, tp.Position - templateStart);
		}

		/// <summary>
		/// Copies each run of text between CR or LF characters in one append rather than char by
		/// char.
		/// </summary>
		private static string RemoveCrLf(string sentences)
		{
			var o = 0;
			var len = 0;
			var sb = StringBuilderPool.Get(sentences.Length);
			try
			{
				for (int i = 0; i < sentences.Length; i++)
				{
					var ch = sentences[i];
					if (ch != '\r' && ch != '\n')
					{
						len += 1;
					}
					else
					{
						if (len > 0) sb.Append(sentences, o, len);
						len = 0;
						o = i + 1;
					}
				}
				if (len > 0) sb.Append(sentences, o, len);

				return sb.ToString();
			}
			finally
			{
				StringBuilderPool.Return(sb);
			}
		}


		private TagGroup GetGroupFromNumber(int groupNumber)
		{
			// Some are defined...
			if (groupNumber < tmgGroupToGenGroup.Length)
			{
				return tmgGroupToGenGroup[groupNumber];
			}

			// Unlisted codes...
			if (groupNumber == kTmgGroupCustom)
			{
				return TagGroup.Other;
			}

			// Ignore it?
			return TagGroup.None;
		}

		private readonly Dictionary<int, GenTagType> tagTypesByNumber;
		private int _errors;
		private readonly Project _project;


		public GenTagType GetTagType(int eTypeNumber)
		{
			GenTagType tagType;
			if (!tagTypesByNumber.TryGetValue(eTypeNumber, out tagType))
			{
				throw new ArgumentException($"Invalid or unrecognized TMG tag type number {eTypeNumber}");
			}
			return tagType;
		}

		public List<GenTagType> GetTagTypeList()
		{
			return tagTypesByNumber.Values.ToList();
		}
	}
}
