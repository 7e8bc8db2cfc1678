using System;
using System.Collections.Generic;
using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.Genealogy {
	/// <summary>
	/// Tag Group Definition Class
	/// </summary>
	/// <remarks>
	/// <para>
	/// The tag types are configured for information insertion using
	/// templates.  The tag type describes how the tag should be
	/// formatted, including a set of Roles that correspond to
	/// participation in the facts described by the tag.
	/// </para>
	/// </remarks>
	[System.Diagnostics.DebuggerDisplay("GenTagType {Name}")]
	public sealed class GenTagType {
		/// <summary>
		/// Role name used as fallback for principals.
		/// </summary>
		public const string kRoleNamePrincipal = "principal";

		/// <summary>
		/// Role name used as fallback for non-principals.
		/// </summary>
		public const string kRoleNameWitness = "witness";

		private string? gedcomTag;
		private int count;
		private TagGroup group;
		private bool fromDataFile;
		private string? key;
		private string label;
		private int lineNumber;
		private string name;
		private Dictionary<string, Role> roles;

		private static Dictionary<string, TagGroup> GetTagGroupNames() {
			// Keys are matched without regard to case, so "vital" and "Vital" find the same group.
			var tagGroupNames = new Dictionary<string, TagGroup>(StringComparer.OrdinalIgnoreCase);
			foreach (var name in Enum.GetNames(typeof(TagGroup))) {
				tagGroupNames.Add(name, (TagGroup)Enum.Parse(typeof(TagGroup), name));
			}
			return tagGroupNames;
		}

		static readonly Dictionary<string, TagGroup> TagGroupNames = GetTagGroupNames();

		/// <summary>
		/// Prefix for string attribute of TagType (in data file).
		/// </summary>
		public const string kKeyPrefix = "db.tag-type-";

		/// <summary>
		/// Look for TagTypeGroup.enum using case-insensitive comparison of strings.
		/// </summary>
		/// <param name="groupName"></param>
		/// <returns>Return found TagTypeGroup or TagTypeGroup.Other.</returns>
		public static TagGroup GetTagGroup(string groupName) {
			TagGroup group = TagGroup.Other;
			// An empty name or an unknown name gives Other.
			if (groupName.Length > 0 && !TagGroupNames.TryGetValue(groupName, out group)) {
				group = TagGroup.Other;
			}
			return group;
		}

		/// <summary>
		/// New TagType with defaults.
		/// </summary>
		/// <param name="name">NAME.</param>
		/// <param name="group">GROUP.</param>
		public GenTagType(string name, string group) : this(name, GetTagGroup(group), name, 0) {
		}

		/// <summary>
		/// New TagType with label as well.
		/// </summary>
		/// <param name="name">NAME.</param>
		/// <param name="group">GROUP.</param>
		/// <param name="label">LABEL.</param>
		public GenTagType(string name, string group, string label) : this(name, GetTagGroup(group), label, 0) {
		}

		/// <summary>
		/// New TagType with all.
		/// </summary>
		/// <param name="name">NAME.</param>
		/// <param name="group">GROUP.</param>
		/// <param name="label">LABEL.</param>
		/// <param name="count">COUNT.</param>
		public GenTagType(string name, string group, string label, int count) : this(name, GetTagGroup(group), label, count) {
		}

		/// <summary>
		/// New TagType with defaults.
		/// </summary>
		/// <param name="name">NAME.</param>
		/// <param name="group">GROUP.</param>
		public GenTagType(string name, TagGroup group) : this(name, group, name, 0) {
		}

		/// <summary>
		/// New TagType with label as well.
		/// </summary>
		/// <param name="name">NAME.</param>
		/// <param name="group">GROUP.</param>
		/// <param name="label">LABEL.</param>
		public GenTagType(string name, TagGroup group, string label) : this(name, group, label, 0) {
		}

		/// <summary>
		/// New TagType with all.
		/// </summary>
		/// <param name="name">NAME.</param>
		/// <param name="group">GROUP.</param>
		/// <param name="label">LABEL.</param>
		/// <param name="count">COUNT.</param>
		public GenTagType(string name, TagGroup group, string label, int count) {
			Name = name;
			Key = GetKeyFromName(name);
			Label = label;
			Count = count;
			// These two names are always forced into the Internal group, whatever group is passed
			// in.
			if (name.EqualsIgnoreCase("NarrativeChildren") || name.EqualsIgnoreCase("FamilySectionNote")) {
				Group = TagGroup.Internal;
			} else {
				Group = group;
			}
			// Starts every tag type with an empty, case-insensitive role table, which is what
			// makes the non-null Roles guarantee hold.
			ResetRoles();
		}

		/// <summary>
		/// Set the Tag to a reasonable string for attribute.
		/// </summary>
		/// <param name="name">Key to be converted.</param>
		/// <returns>An attribute key.</returns>
		public static string GetKeyFromName(string name) {
			// Tags expressed as GEDCOM-style names with the underscode
			// escape replaced by a single-quote.
			name = name.Replace('\'', '_');

			// Tag attribute key:
			return kKeyPrefix + name.ToLower();
		}

		/// <summary>
		/// The number of times encountered in database.
		/// </summary>
		public int Count {
			[DebuggerStepThrough] get { return count; }
			set { count = value; }
		}

		/// <summary>
		/// The tag group.
		/// </summary>
		public TagGroup Group {
			[DebuggerStepThrough] get { return group; }
			set { group = value; }
		}

		/// <summary>
		/// Whether or not this tag came from the data file.
		/// </summary>
		public bool IsFromDataFile {
			[DebuggerStepThrough] get { return fromDataFile; }
			set { fromDataFile = value; }
		}

		/// <summary>
		/// The key.
		/// </summary>
		public string? Key {
			[DebuggerStepThrough] get { return key; }
			private set { key = value; }
		}

		/// <summary>
		/// The label.
		/// </summary>
		public string Label {
			[DebuggerStepThrough] get { return label; }
			set { label = value; }
		}

		/// <summary>
		/// The file line number of this tag in the database.
		/// </summary>
		public int LineNumber {
			[DebuggerStepThrough] get { return lineNumber; }
			set { lineNumber = value; }
		}

		/// <summary>
		/// The name.
		/// </summary>
		public string Name {
			[DebuggerStepThrough] get { return name; }
			private set { name = value; }
		}

		/// <summary>
		/// Collection of roles.
		/// </summary>
		public Dictionary<string, Role> Roles {
			[DebuggerStepThrough] get { return roles; }
			set { roles = value; }
		}

		/// <summary>
		/// The GEDCOM tag that matches this tag, if any.
		/// </summary>
		public string GedcomTag {
			[DebuggerStepThrough]
			get {
				// A tag that was never set reads back as an empty string, not null.
				if(gedcomTag == null) { return string.Empty; }
				return gedcomTag;
			}
			set {
				// Stored in upper case, and the culture-sensitive ToUpper is used. A null value
				// cannot be stored, because calling ToUpper on null throws.
				gedcomTag = value.ToUpper();
			}
		}


		/// <summary>
		/// Replace the roles with a new, empty roles collection.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(Roles))]
		public void ResetRoles() {
			Roles = new Dictionary<string, Role>(StringComparer.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Add this role.
		/// </summary>
		/// <param name="role">Role (template) to add.</param>
		public Role AddRole(Role role) {
			// Removing first lets a role with the same name, compared without case, replace the
			// old one instead of making Add throw.
			Roles.Remove(role.Name);
			Roles.Add(role.Name, role);
			return role;
		}

		/// <summary>
		/// Get a role from its name.
		/// </summary>
		/// <param name="name">Name of role.</param>
		/// <returns>Role matching name, or null.</returns>
		public Role? GetRoleByName(string name) {
			Role? role;
			Roles.TryGetValue(name, out role);
			return role;
		}

		/// <summary>
		/// Get a role from its participant object.
		/// </summary>
		/// <param name="participant">Participant to retrieve role for.</param>
		/// <returns>Role if found (else null).</returns>
		public Role? GetRoleByParticipant(Participant participant) {
			// A participant with no role gets no result, not even the fallback role.
			if (participant.Role == null) { return null; }

			// Look up the role by name.
			var role = GetRoleByName(participant.Role);

			// If not found, fallback.
			if (role == null) {
				// Generic role name.
				var fallbackRoleName = participant.IsPrincipal ? kRoleNamePrincipal : kRoleNameWitness;

				// Use generic one for this group.
				Roles.TryGetValue(fallbackRoleName, out role);
			}
			return role;
		}

		/// <summary>
		/// Show the tag.
		/// </summary>
		/// <returns>Tag string.</returns>
		public override string ToString() {
			var sb = StringBuilderPool.Get();
			try {
				sb.Append(Name);
				if (IsFromDataFile) {
					sb.Append(" (g)");
				}
				sb.Append($", l={Label}");
				sb.Append($", g={Group.GetName()}");
				foreach (var kvp in Roles) {
					var role = kvp.Value;
					sb.AppendLine().Append($"  key='{kvp.Key}', role='{role.Name}'");
					// Templates are listed only under a role's own name. The male and female
					// templates are shown only when they differ from the template for all.
					if (kvp.Key.EqualsIgnoreCase(role.Name)) {
						sb.Append($", a='{OmitStop(role.AllTemplate.Template)}'");
						if (role.MaleTemplate != null && role.AllTemplate.Template != role.MaleTemplate.Template) {
							sb.Append($", m='{OmitStop(role.MaleTemplate.Template)}'");
						}
						if (role.FemaleTemplate != null && role.AllTemplate.Template != role.FemaleTemplate.Template) {
							sb.Append($", f='{OmitStop(role.FemaleTemplate.Template)}'");
						}
					}
				}
				return sb.ToString();
			} finally {
				StringBuilderPool.Return(sb);
			}
		}

		private static string OmitStop(string sentence) {
			if (sentence.EndsWith("[STOP]", StringComparison.OrdinalIgnoreCase)) {
				// Drops the six characters of "[STOP]", whatever their case.
				return sentence[..^6];
			}
			return sentence;
		}

	}	 //	class GenTagType

}	 //	namespace CalnoVia.Genealogy
