/*
 * Builds a tag-type predicate from two properties prefixed by a group name, "item" by default. The
 * "group.tag-filter-type" value chooses the filter. "bmdb-only" gives the birth, marriage,
 * divorce, death and burial predicate. "selected" reads tag-type keys from the
 * "group.tag-filter-tag-list" element. Any other value leaves the predicate null, so AddFilter
 * adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using CalnoVia.Properties;
using CalnoVia.Utility;
using CalnoVia.Xml;

namespace CalnoVia.Genealogy {

	public sealed class TagSetPredicateTagType : ITagSetPredicateFactory {

		private const string kFilterTypeKey = ".tag-filter-type";
		private const string kBmdbOnly = "bmdb-only";
		private const string kSelected = "selected";
		private const string kFilterListKey = ".tag-filter-tag-list";
		private const string kDefaultGroup = "item";

		private static readonly ILogger log = LogManager.GetLogger(MethodBase.GetCurrentMethod());

		private readonly ITagSetPredicate _filter;

		public TagSetPredicateTagType(PropertiesContext context)
			: this(context, kDefaultGroup) {
		}

		public TagSetPredicateTagType(PropertiesContext context, bool onlyNames)
			: this(context, kDefaultGroup, onlyNames) {
		}

		public TagSetPredicateTagType(PropertiesContext context, string group)
			: this(context, group, false) {
		}

		/// <summary>
		/// For group "item", the keys read are "item.tag-filter-type" and
		/// "item.tag-filter-tag-list".
		/// </summary>
		public TagSetPredicateTagType(PropertiesContext context, string group, bool onlyNames) {
			_filter = null;

			string filter = context.File.GetValueString(context.ParentElement, group + kFilterTypeKey);
			switch (filter) {
				case kBmdbOnly:
					_filter = new TagPredicateBmdbOnly();
					return;

				case kSelected:
					break;

				default:
					return;
			}

			HashSet<string> selectedTypes = GetSelectedTypes(context, group);
			// An empty selection, including one whose keys all failed to resolve, rejects every
			// tag rather than adding no filter.
			if (selectedTypes.Count == 0) {
				_filter = new TagPredicateFalse();
				return;
			}

			// With onlyNames false, the selected set is used as is, so both name and non-name
			// types pass. The names-aware constructor is used only to keep name types.
			_filter = 
				onlyNames ? new TagPredicateSelectedTypes(selectedTypes, onlyNames) :
				new TagPredicateSelectedTypes(selectedTypes);
		}

		public ITagSetPredicate GetPredicate() {
			return _filter;
		}

		/// <summary>
		/// Reads "item" child elements and their "k" attributes into a case-insensitive set. It
		/// stores each type's own key and logs and skips keys that do not resolve.
		/// </summary>
		private static HashSet<string> GetSelectedTypes(PropertiesContext context, string group) {
			HashSet<string> selectedTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			
			XmlElement listOfTags = context.File.GetValueElement(context.ParentElement, group + kFilterListKey);
			if (listOfTags == null) {
				return selectedTypes;
			}

			XmlNodeList tags = listOfTags.GetNodeList(kDefaultGroup);
			foreach (XmlElement tag in tags) {
				string tagTypeKey = tag.GetAttribute("k");
				if (Database.TagTypes.TryGetTagTypeByKey(tagTypeKey, out GenTagType tagType)) {
					selectedTypes.Add(tagType.Key);
				}
				else {
					log.Warn($"Tag Type {tagTypeKey} not found");
				}
			}

			// Warns only when the list had entries but none of them resolved.
			if (tags.Count > 0 && selectedTypes.Count == 0) {
				log.Warn("No selected Tag Types found");
			}

			return selectedTypes;
		}
	}
}
