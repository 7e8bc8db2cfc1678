/*
 * Turns a tag-type definition element into a GenTagType registered on the root by name and by an
 * INDI. or FAM. path. A trimmed form of the value gives the GEDCOM tag, with _ATTR treated as
 * FACT, and that tag's group is used unless a tag type already exists at the path. In that case
 * the existing group is reused, and also its name when the global sentence setting is "0". Every
 * new tag type gets a principal role built from the _SENT child, then one role per _ROLE child.
 */
using System;
using System.Diagnostics;
using CalnoVia.Genealogy;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
	[DebuggerDisplay("GedElementFhTagType {Tag,nq} {val,nq}")]
	public class GedElementFhTagType : GedElement
	{
		public override void Loaded()
		{
			/*
			 *
			 * Firstly, is there an existing event definition?
			 * If, so then we can relax.
			 *
			 */
			String gedTag = val.RemoveFrom("-", true);
			if (gedTag.EqualsIgnoreCase("_ATTR"))
			{
				gedTag = "FACT";
			}
			TagGroup tagGroup = Root.GetGroupByTag(gedTag);

			string tagName = GetSingleChildValue("_NAME", true, val);
			string label = GetSingleChildValue("_LABEL", true, val);
			// A value ending in -FE or -FA, in any case, marks a family event, so the path becomes
			// FAM.<tag>; otherwise it is INDI.<tag>.
			bool isFamilyEvent = val.EndsWithIgnoreCase("-FE") || val.EndsWithIgnoreCase("-FA");
			string path = (isFamilyEvent ? "FAM." : "INDI.") + gedTag;

			GenTagType existingTagType = Root.GetTagTypeByPath(path);
			if (existingTagType != null)
			{
				tagGroup = existingTagType.Group;
				// Honor the global/local sentence setting in favor of the definition sentence.
				if (Root.PropertyCollection.GetPropertyValue("database.use-global-sentence") == "0")
				{
					tagName = existingTagType.Name;
				}
			}
			/*
			 *
			 * Next, create the new tag definition.
			 *
			 */
			var tagType = new GenTagType(tagName, tagGroup, label)
			{
				IsFromDataFile = true,
				LineNumber = LineNumber
			};
			// The new type is registered three ways: on the document, by name together with the
			// family flag, and by path.
			Root.AddTagTypeFromGedcom(tagType, isFamilyEvent);
			Root.TagTypeFromTag.SetTagType(tagName, isFamilyEvent, tagType);
			Root.SetTagTypeByPath(path, tagType);
			/*
			 *
			 * For ever defined tag, there is an inherent role called "principal"
			 *
			 */
			string sentence = GetSingleChildValue("_SENT", true);
			// Same placeholder rewrite as for standalone sentence elements, applied to the
			// principal sentence only; _ROLE sentences are used as given.
			if (Root.SourceApplicationMajorVersion < 7)
			{
				sentence = sentence.ReplaceIgnoreCase("{note}", "{inline-note}");
			}
			AddRole(tagType, "principal", "Principal", sentence);
			/*
			 *
			 * Next add roles, if any
			 *
			 */
			if (Children?.Count > 0)
			{
				LoadRoles(tagType);
			}
		}

		private void LoadRoles(GenTagType tagType)
		{
			// Only called when Children has at least one entry, which makes the null-forgiving
			// access hold.
			for (int inx = 0; inx < Children!.Count; inx++)
			{
				GedElement element = Children[inx];
				if (element.Tag == "_ROLE")
				{
					LoadRole(tagType, element);
				}
			}
		}

		private static void LoadRole(GenTagType tagType, GedElement element)
		{
			string roleName = element.Value;
			string sentence = element.GetSingleChildValue("_SENT", true);
			AddRole(tagType, roleName, roleName, sentence);
		}

		/*
		 *
		 * FH may contain gendered roles. Male is first. ( in 1st, so too in life)
		 *
		 */
		private static void AddRole(GenTagType tagType, string roleName, string roleLabel, string sentence)
		{
			// e.g. "<male:>He did<female:>She did" gives male template "He did" and female "She
			// did", with the male one also serving as the all-gender template. A sentence with
			// <male:> but no <female:> falls through with only the prefix removed and untrimmed,
			// as one template for all.
			if (sentence.StartsWithIgnoreCase("<male:>"))
			{
				sentence = sentence.Substring("<male:>".Length);
				int femaleInx = sentence.IndexOf("<female:>", StringComparison.OrdinalIgnoreCase);
				if (femaleInx != -1)
				{
					RoleTemplate maleSentence = new RoleTemplate(sentence.Substring(0, femaleInx).Trim());
					RoleTemplate femaleSentence = new RoleTemplate(sentence.Substring(femaleInx + "<female:>".Length).Trim());
					tagType.AddRole(new Role(roleName, roleLabel, true) { AllTemplate = maleSentence, MaleTemplate = maleSentence, FemaleTemplate = femaleSentence });
					return;
				}
			}
			RoleTemplate sentenceTemplate = new RoleTemplate(sentence);
			tagType.AddRole(new Role(roleName, roleLabel, true) { AllTemplate = sentenceTemplate, MaleTemplate = sentenceTemplate, FemaleTemplate = sentenceTemplate });
		}
	}
}
