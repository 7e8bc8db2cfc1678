/*
 * Accepts tags whose type key is in a fixed set, for both plain tags and tag-set entries.
 */
using System;
using System.Collections.Generic;

namespace CalnoVia.Genealogy {

	public sealed class TagPredicateSelectedTypes : ITagPredicate, ITagSetPredicate {

		private readonly HashSet<string> _types;

		/// <summary>
		/// The given set is kept as is, so matching uses that set's own comparer.
		/// </summary>
		public TagPredicateSelectedTypes(HashSet<string> types) {
			_types = types;
		}

		/// <summary>
		/// Keys that resolve to no known tag type are dropped. When names is true only name-group
		/// types are kept; when it is false only non-name types are kept.
		/// </summary>
		public TagPredicateSelectedTypes(HashSet<string> types, bool names) {
			_types = new HashSet<string>();
			foreach (string tagKey in types) {
				if (Database.TagTypes.TryGetTagTypeByKey(tagKey, out GenTagType tagType)) {
					if ((tagType.Group == TagGroup.Name) == names) {
						_types.Add(tagKey);
					}
				}
			}
		}

		public bool Filter(Participant participant, Tag tag) {
			return _types.Contains(tag.TagType.Key);
		}

		public bool Filter(Participant participant, TagSetTag tag) {
			return _types.Contains(tag.Tag.TagType.Key);
		}
	}
}
