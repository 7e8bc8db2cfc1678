using System.Collections.Generic;
using System.Diagnostics;
using CalnoVia.Text;
using CalnoVia.Utility;
using GenDateRange = CalnoVia.Genealogy.GenDateRange;
using System;


namespace CalnoVia.GEDCOM
{
	/// <summary>
	/// Represents a node in the model. The model consists of these elements.
	/// </summary>
	[DebuggerDisplay("GedElement {Tag,nq} {val,nq}")]
	public class GedElement : IAncestorPathNode
	{
		/// <summary>
		/// Tag and value are protected fields so subclasses can rewrite them directly during
		/// post-load processing without going through the virtual Value setter.
		/// </summary>
		protected string           tag;
		protected string           val;
		private   GedDocument      _root;
		private   GedcomLoaderRule _rule;
		private   GedElement       parent;
		private   sbyte            mz;
		private   int              na;

		public ExplicitBoolean IsPrimary;

		public List<GedElement> Children;

		public const  string TitleOfNameElement = "@TITL";
		public const  string MediaElement       = "OBJE";
		public const  string PersonElement      = "INDI";
		public const  string PlaceElement       = "PLAC";
		public const  string RepositoryElement  = "REPO";
		public const  string SourceElement      = "SOUR";

		public const string CitationValuePartName = "Title";
		public const string SourValuePartName     = "Text";

		public const string TagWitness = "_SHAR";

		public const string RestrictedTag = "_RESTRICTED";

		public const string kGedcomFileLoggerName = "GEDCOM.File";

		protected const string kPrimaryMarker = "*";

		private static readonly ILogger log = LogManager.GetLogger(kGedcomFileLoggerName);

		/// <summary>
		/// Level and LineNumber start at -1 so an element not loaded from a line is not counted by
		/// CountElements and is treated as having no ancestor by ParentNode.
		/// </summary>
		public GedElement()
		{
			LineNumber = -1;
			Level      = -1;
			tag        = string.Empty;
			val        = string.Empty;
			IsPrimary  = ExplicitBoolean.Unassigned;
		}

		public GedDocument Root
		{
			[DebuggerStepThrough] get => _root;
			[DebuggerStepThrough] set => _root = value;
		}

		public sbyte Level
		{
			[DebuggerStepThrough] get => mz;
			[DebuggerStepThrough] set => mz = value;
		}

		public virtual string XRef
		{
			get => string.Empty;
			[DebuggerStepThrough] set { }
		}

		public string Tag
		{
			[DebuggerStepThrough] get => tag;
			[DebuggerStepThrough] set => tag = value;
		}

		public virtual string Value
		{
			[DebuggerStepThrough] get => val;
			[DebuggerStepThrough] set => val = value;
		}

		public virtual int ID
		{
			[DebuggerStepThrough] get => 0;
			[DebuggerStepThrough] set { }
		}

		public int LineNumber
		{
			[DebuggerStepThrough] get => na;
			[DebuggerStepThrough] set => na = value;
		}

		public GedcomLoaderRule Rule
		{
			[DebuggerStepThrough] get => _rule;
			[DebuggerStepThrough] set => _rule = value;
		}

		public GedElement Parent
		{
			[DebuggerStepThrough]
			get => parent;
			[DebuggerStepThrough]
			set
			{
				// Setting a parent also takes over the parent's Root, so an element moved or
				// created in code joins the same document.
				parent = value;
				if (parent != null)
					Root = parent.Root;
			}
		}

		public IAncestorPathNode ParentNode
		{
			// A level 0 record or an unloaded element (level -1) reports no ancestor, which ends
			// ancestor-path walks at the record.
			[DebuggerStepThrough] get => Level <= 0 ? null : parent;
		}

		public string NodeName
		{
			[DebuggerStepThrough] get => tag;
		}

		public virtual GedElement XRefRecord
		{
			get => null;
			set => throw new NotImplementedException("set XRefRecord not implemented");
		}

		public virtual bool AddToParent()
		{
			return true;
		}

		public virtual bool IsDate()
		{
			return false;
		}

		public virtual bool IsSortDate()
		{
			return false;
		}

		public virtual bool IsTagType()
		{
			return false;
		}

		public virtual bool IsEvent()
		{
			return false;
		}

		public virtual bool IsName()
		{
			return false;
		}

		public virtual bool IsPersonReference()
		{
			return false;
		}

		public virtual void CopyProperties(GedLine source)
		{
			LineNumber = source.LineNumber;
			Level      = source.Level;
			tag        = source.Name;
			val        = source.Value;
		}

		public virtual void CopyProperties(GedElement source)
		{
			LineNumber = source.LineNumber;
			Level      = source.Level;
			tag        = source.tag;
			val        = source.Value;
		}


		public static bool ValueIsPointer(string value)
		{
			// A pointer must be wrapped in '@' and be 3 to 23 characters long, so "@I1@" qualifies
			// but "@@" or an overly long quoted value does not.
			return value.Length > 2 && value.Length < 24 && value.IsQuoted('@');
		}

		public bool ValueIsPointer()
		{
			return ValueIsPointer(val);
		}

		public static string GetPointerFromValue(string value)
		{
			if (value.IsQuoted('@'))
				return value.Substring(1, value.Length - 2);
			return value;
		}

		public string GetPointerFromValue()
		{
			return GetPointerFromValue(val);
		}

		// Called to load a node from gedcom into this model

		public GedElement Load(GedLine gedLine)
		{
			var nextLevel = gedLine.Level;

			// A line one level deeper than this element becomes its child, and the editor may
			// adjust the line before the element is created.
			if (nextLevel == Level + 1)
			{
				Root.Editor?.Edit(this, gedLine);

				var child = Root.ElementFactory.NewElement(this, gedLine);

				AddChild(child);
				return child;
			}

			// A line at the same or a shallower level closes this element and each ancestor down
			// to the sibling level, calling Loaded on each, and then loads the line into the first
			// ancestor left open.
			if (nextLevel <= Level)
			{
				var level = Level;
				var p     = this;
				// For example, at level 3 with a next line of level 1, elements at levels 3, 2 and
				// 1 are finished and the line is loaded under the level 0 record.
				for (; nextLevel <= level; level--)
				{
					var parent = p.Parent;
					p.Loaded();
					p = parent;
				}

				return p.Load(gedLine);
			}

			// A jump of two or more levels deeper is logged and the line dropped; returning this
			// keeps later lines attached to the current element.
			log.Error($"Line {gedLine.LineNumber:N0}: Invalid level '{gedLine.Level}' (skipped)");

			return this;
		}

		/// <summary>
		/// Adds a node to this element's children if the node asks to be added.
		/// </summary>
		public void AddChild(GedElement child)
		{
			// Continuation, alias and change-parent elements decline to be added; they still hold
			// a parent reference so Loaded can act on it.
			if (child.AddToParent())
			{
				// The list is created only on the first added child, so a leaf keeps a null
				// Children list.
				Children ??= [];
				Children.Add(child);
			}
		}

		public virtual void Loaded()
		{
		}

		public virtual void ResolveRecordPointer()
		{
		}

		public void ResolveRecordPointers()
		{
			ResolveRecordPointer();
			if (Children != null)
				for (var i = 0; i < Children.Count; i++)
					Children[i].ResolveRecordPointers();
		}

		public void CountElements(Counters counts)
		{
			// Elements with a negative level are not loaded lines and are left out of the count,
			// but their children are still visited.
			if (Level >= 0)
				counts.Inc(tag);

			if (Children != null)
				for (var i = 0; i < Children.Count; i++)
					Children[i].CountElements(counts);
		}

		public virtual void ConcatenateToValue(string text, bool addNewLine = false)
		{
			if (addNewLine)
				val += System.Environment.NewLine + text;
			else
				val += text;
		}

		/// <summary>
		/// Tests whether the designated tag is present. Removes tag node.
		/// Returns true if the tag is present, otherwise the default result.
		/// Handles "_PRINCIPAL" by default.
		/// </summary>
		public static bool GetPrincipal(GedElement parent, bool defaultResult = false, string tagName = "_PRINCIPAL")
		{
			var principal = parent.GetSingleChild(tagName);
			if (principal != null)
			{
				parent.RemoveChild(principal);
				return true;
			}

			return defaultResult;
		}

		/// <summary>
		/// Tests whether the designated tag is present. Removes tag node.
		/// An empty value or a value starting with 'T' or 'Y' (case insensitive) gives true,
		/// any other value gives false.
		/// Handles "_PRIMARY" by default.
		/// </summary>
		public static ExplicitBoolean GetPrimary(GedElement parent, ExplicitBoolean defaultResult = ExplicitBoolean.Unassigned, string tagName = "_PRIMARY")
		{
			var primary = parent.GetSingleChild(tagName);
			if (primary != null)
			{
				var value = primary.val;
				parent.RemoveChild(primary);
				// A bare tag with no value is taken as an assertion of true.
				if (value.Length == 0) return ExplicitBoolean.True;
				if ("TtYy".IndexOf(value[0]) != -1)
					return ExplicitBoolean.True;

				return ExplicitBoolean.False;
			}

			return defaultResult;
		}

		/// <summary>
		/// Gets the value of the designated tag and removes the child.
		/// Returns the default result if the tag is missing or empty.
		/// Handles "_ROLE" by default.
		/// </summary>
		public static string GetRoleLabel(GedElement parent, string defaultResult = "", string tagName = "_ROLE")
		{
			// A null default is replaced by an empty string for the lookup; an empty result still
			// returns the caller's original default.
			var value = parent.GetSingleChildValue(tagName, true, defaultResult ?? string.Empty);
			return value.IsNullOrEmpty() ? defaultResult : value;
		}

		/// <summary>
		/// Moves a child node from one parent to another.
		/// </summary>
		protected static void MoveChild(GedElement child, GedElement oldParent, GedElement newParent)
		{
			oldParent.RemoveChild(child);
			child.Parent = newParent;
			newParent.AddChild(child);
			// Levels are fixed after the move because the new parent may sit at a different depth
			// than the old one.
			child.FixLevel();
		}

		protected void MoveCitationsToParent(GedElement newParent)
		{
			if (Children == null || Children.Count == 0) return;
			// Citations are collected first so that moving them does not change the list being
			// iterated.
			var citations = GetChildren(x => x is GedElementCitation);
			if (citations.Count == 0)
				return;
			// With no parent given, the nearest GedElementTag ancestor receives the citations.
			if (newParent == null)
			{
				newParent = Parent;
				while (newParent != null)
				{
					if (newParent is GedElementTag)
						break;
					newParent = newParent.Parent;
				}
			}
			if (newParent == null)
				log.Error($"Line {LineNumber:N0}: No valid parent for citations on {Tag}");
			else
				for (var i = 0; i < citations.Count; i++)
					MoveChild(citations[i], this, newParent);
		}

		/// <summary>
		/// Moves assumed child events to the correct parent
		/// </summary>
		public void MoveUpToTagHost()
		{
			var newParent = parent?.parent;
			while (newParent != null)
			{
				if (newParent is IIsEventHost)
					break;
				// The search stops at a SCHEMA element and leaves this element where it is,
				// because events under a schema are not moved.
				if (newParent.tag.EqualsIgnoreCase("SCHEMA"))
					return;
				newParent = newParent.parent;
			}

			// Unlike the citation move, failing to find an event host is treated as an error and
			// throws.
			if (newParent == null)
				throw new InvalidOperationException(
					$"Error, line {LineNumber:N0}: No valid parent for event {Tag}");
			MoveChild(this, parent, newParent);
		}

		/// <summary>
		/// Corrects the Level attribute throughout the element tree.
		/// </summary>
		private void FixLevel()
		{
			// Requires a parent; each descendant is set to one more than its parent, recursively.
			Level = (sbyte)(parent.Level + 1);
			if (Children != null)
				for (var i = Children.Count - 1; i >= 0; i--)
					Children[i].FixLevel();
		}

		/// <summary>
		/// Removes the child from this element's Children property, optionally removing its own children first.
		/// </summary>
		public bool RemoveChild(GedElement child, bool removeChildren = false)
		{
			if (removeChildren)
				child.RemoveChildren();
			// Children must not be null when this is called; a child that is not present returns
			// false.
			return Children.Remove(child);
		}

		/// <summary>
		/// Removes all children from this element's Children property.
		/// </summary>
		public void RemoveChildren()
		{
			if (Children != null)
			{
				// Iterates backwards because each removal shrinks the list.
				for (int i = Children.Count - 1; i >= 0; i--)
					RemoveChild(Children[i], true);
				// The list is reset to null to match the state of an element that never had
				// children.
				Children = null;
			}
		}

		/// <summary>
		/// Gets the value for the first child node with the designated tag.
		/// If the tag is not found, the defaultValue is returned instead.
		/// </summary>
		public string GetSingleChildValue(string tagName, bool remove = false, string defaultValue = "")
		{
			if (Children != null)
			{
				for (int i = 0; i < Children.Count; i++)
				{
					var child = Children[i];
					if (child.tag.EqualsIgnoreCase(tagName))
					{
						var result = child.val;
						if (remove)
							RemoveChild(child);
						return result;
					}
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Gets the child node for the designated tag.
		/// </summary>
		public GedElement GetSingleChild(string tagName)
		{
			if (Children != null)
				for (var i = 0; i < Children.Count; i++)
					if (Children[i].tag.EqualsIgnoreCase(tagName))
						return Children[i];

			return null;
		}

		/// <summary>
		/// Gets the child node for the designated filter.
		/// </summary>
		public GedElement GetSingleChild(Func<GedElement, bool> childFilter)
		{
			if (Children != null)
				for (var i = 0; i < Children.Count; i++)
					if (childFilter(Children[i]))
						return Children[i];

			return null;
		}

		/// <summary>
		/// Gets all the children with the designated tag.
		/// </summary>
		public List<GedElement> GetChildren(string tagName)
		{
			var result = new List<GedElement>();
			if (Children != null)
			{
				for (int i = 0; i < Children.Count; i++)
				{
					var child = Children[i];
					if (child.tag.EqualsIgnoreCase(tagName))
						result.Add(child);
				}
			}

			return result;
		}

		/// <summary>
		/// Gets all the children matched by the supplied filter.
		/// </summary>
		public List<GedElement> GetChildren(Func<GedElement, bool> childFilter)
		{
			var result = new List<GedElement>();
			if (Children != null)
			{
				for (int i = 0; i < Children.Count; i++)
				{
					var child = Children[i];
					if (childFilter(child))
						result.Add(child);
				}
			}

			return result;
		}

		/// <summary>
		/// Puts this element in place of the replacement element, copying its
		/// parent, level, tag, value and rule.
		/// </summary>
		public void ReplaceElement(GedElement replacement)
		{
			Parent = replacement.Parent;
			Level  = replacement.Level;
			Tag    = replacement.Tag;
			Value  = replacement.Value;
			Rule   = replacement.Rule;
			// Adds this element before removing the replacement, so the new element takes the end
			// of the list rather than the replacement's position.
			parent.AddChild(this);
			parent.RemoveChild(replacement);
		}

		/// <summary>
		/// Trims leading and trailing spaces from the value.
		/// </summary>
		protected void TrimVal()
		{
			// Trim is called only when an end is a space, which avoids a new string in the common
			// case; tabs at either end alone do not trigger it.
			if (val.Length > 0)
				if (' ' == val[^1] || val[0] == ' ')
					val = val.Trim();
		}

		/// <summary>
		/// Writes a representation of this element (listing) by
		/// appending information to the designated StringBuilder.
		/// </summary>
		public virtual void WriteListing(System.Text.StringBuilder sb, int depth)
		{
			WriteListingEntry(sb, depth);
			WriteChildrenListing(sb, depth + 1);
		}


		/// <summary>
		/// Adds to the string that represents this element (listing) an entry
		/// for this element.
		/// </summary>
		protected virtual void WriteListingEntry(System.Text.StringBuilder sb, int depth)
		{
			// A blank line is written before each top-level record so records are visibly
			// separated.
			if (depth == 1) sb.AppendLine();
			sb.Append(' ', depth * 2);
			if (XRef.Length > 0)
			{
				sb.Append(XRef);
				sb.Append(' ');
			}

			sb.Append(tag);
			if (val.Length > 0)
			{
				sb.Append(' ');
				sb.Append(val);
			}

			sb.AppendLine();
			// A resolved referenced record is written nested one level below the entry that points
			// to it.
			XRefRecord?.WriteListing(sb, depth + 1);
		}


		/// <summary>
		/// Write a representation of the children of this element (listing) by appending information to the designated StringBuilder.
		/// </summary>
		protected virtual void WriteChildrenListing(System.Text.StringBuilder sb, int depth)
		{
			if (Children != null)
			{
				for (var i = 0; i < Children.Count; i++)
				{
					Children[i].WriteListing(sb, depth);
				}
			}
		}

		/// <summary>
		/// Parses an ID from a cross reference (I12) without allocations.
		/// Supports leading zeros (I007). Returns -1 if the cross reference is invalid.
		/// </summary>
		public static int ParseIdFromXRef(ReadOnlySpan<char> xref, string prefix)
		{
			// The first character must be one of the allowed prefix characters; any of them is
			// accepted.
			if (xref.Length < 1 || prefix.IndexOf(xref[0]) < 0)
				return -1;
			var i = 1;
			// Leading zeros are skipped before the length check, so "I0000000000012" still parses
			// as 12.
			while (i < xref.Length && xref[i] == '0')
				i++;

			// More than 10 significant digits is rejected; 10 digits can still exceed int range
			// and wrap.
			if (xref.Length - i > 10)
				return -1;

			var result = 0;
			for (var j = i; j < xref.Length; j++)
			{
				var c = xref[j];
				if (c >= '0' && c <= '9')
					result = result * 10 + (c & 0xF);
				else
					return -1;
			}

			// A prefix with no digits, such as "I" or "I000", gives 0.
			return result;
		}
	}
}
