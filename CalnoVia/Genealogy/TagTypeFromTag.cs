/*
 * Looks up a GenTagType by tag string and keeps family tags apart from individual ones by giving
 * their keys an "F-" prefix. SetTagType replaces any existing mapping, and GetTagType returns null
 * for an unknown tag.
 */
using System.Collections.Generic;

namespace CalnoVia.Genealogy
{
	public class TagTypeFromTag
	{
		private readonly Dictionary<string, GenTagType> _tagTypeFromTag = new Dictionary<string, GenTagType>();

		public void SetTagType(string tag, bool isFamilyTag, GenTagType tagType)
		{
			var key = GetKeyFromTag(tag, isFamilyTag);
			// Removing first means setting an existing key overwrites it instead of making Add
			// throw.
			_tagTypeFromTag.Remove(key);
			_tagTypeFromTag.Add(key, tagType);
		}

		public GenTagType GetTagType(string tag, bool isFamilyTag)
		{
			var key = GetKeyFromTag(tag, isFamilyTag);
			_tagTypeFromTag.TryGetValue(key, out GenTagType tagType);
			return tagType;
		}
		
		private static string GetKeyFromTag(string tag, bool isFamilyTag)
		{
			// Example: the family tag "MARR" is stored under "F-MARR", while the same tag for an
			// individual stays "MARR".
			return isFamilyTag ? "F-" + tag : tag;
		}
	}
}
