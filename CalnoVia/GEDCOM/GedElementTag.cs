/*
 * Turns a tag element into an event or fact with a resolved tag type, dates and age, and decides
 * on load whether the tag survives. Loaded first resolves the type, then lifts any date and
 * sort-date children into Date and SortDate and removes them, so the later child checks see only
 * the remaining children. A value of Y, N or nothing then decides, by tag group and rule
 * attributes, whether the value is cleared or the tag is removed from its parent, and a removed
 * Death tag flags a person parent. ResolveRecordPointer later attaches a note record that the
 * value points to as a child.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using CalnoVia.Genealogy;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.GEDCOM
{
	[System.Diagnostics.DebuggerDisplay("GedElementTag {Tag,nq} {val,nq}")]
	public class GedElementTag : GedElement, IGenMemoParts
	{
		private readonly NamedParts _memoParts = new NamedParts();
		private string _type = string.Empty;
		private GenTagType _tagType;
		private string _age;

		[DebuggerStepThrough]
		public override bool IsTagType() => true;

		public string Type
		{
			[DebuggerStepThrough]
			get => _type;
			protected set => _type = value;
		}

		public GenTagType TagType
		{
			[DebuggerStepThrough]
			get
			{
				if (_tagType == null)
				{
					throw new InvalidDataException("TagType not initialized");
				}

				return _tagType;
			}
			protected set => _tagType = value;
		}

		public INamedParts MemoParts => _memoParts;

		public GenDateRange Date = GenDateRange.Unassigned;
		public GenDateRange SortDate = GenDateRange.Unassigned;

		public string Age
		{
			[DebuggerStepThrough]
			get => _age;
			private set => _age = value;
		}

		public override void Loaded()
		{
			base.Loaded();
			// TagType must be set before anything below reads it, because its getter throws while
			// it is unset.
			GetTagType();
			bool dateChildFound = GetDates();

			Age = GetSingleChildValue("AGE", false, "");

			TrimVal();

			// A Y on a Birth or Death with neither a date nor children only says the event
			// happened, so the tag is dropped; with a date or other children the tag stays and
			// only the Y is cleared. Groups other than Other also drop the Y, while Other keeps it
			// as its value.
			if (val.EqualsIgnoreCase("Y"))
			{
				if (TagType.Group is TagGroup.Birth or TagGroup.Death)
				{
					if (dateChildFound == false)
					{
						if (Children == null || Children.Count == 0)
						{
							if (TagType.Group == TagGroup.Death)
							{
								if (Parent is GedElementPerson person)
								{
									person.HasEmptyDeathTag = true;
								}
							}

							Parent.RemoveChild (this);
						}
						else
						{
							val = string.Empty;
						}
					}
					else
					{
						val = string.Empty;
					}
				}
				else if (TagType.Group != TagGroup.Other)
				{
					val = string.Empty;
				}
			}
			else if (val.EqualsIgnoreCase("N"))
			{
				if (TagType.Group != TagGroup.Other)
				{
					Parent.RemoveChild(this);
				}
			}
			else if (string.IsNullOrEmpty(val))
			{
				// ignore-empty-value removes an empty tag even when it has a date or children;
				// otherwise an empty tag is removed only when it has neither, and only if its rule
				// sets ignore-empty-record.
				if (Rule.Attributes["ignore-empty-value"].Equals("true", StringComparison.OrdinalIgnoreCase))
				{
					// value is not allowed for this tag
					Parent.RemoveChild (this);
				}
				else if (dateChildFound == false)
				{
					// this tag does not have a date child
					if (Children == null || Children.Count == 0)
					{
						// this tag does not have other children
						if (Rule.Attributes["ignore-empty-record"].Equals("true", StringComparison.OrdinalIgnoreCase))
						{
							if (TagType.Group == TagGroup.Death)
							{
								if (Parent is GedElementPerson person)
								{
									person.HasEmptyDeathTag = true;
								}
							}
							Parent.RemoveChild(this);
						}
					}
				}
			}

			// A restricted child removes the tag whatever its value.
			if (GetSingleChild(RestrictedTag) != null)
			{
				Parent.RemoveChild (this, true);

				// Only a person parent is flagged when a Death tag with a restricted child is
				// removed.
				if (TagType.Group == TagGroup.Death)
				{
					if (Parent is GedElementPerson person)
					{
						person.HasEmptyDeathTag = true;
					}
				}
			}
		}

		public override void ResolveRecordPointer()
		{
			// This applies only below level 0, only to tags whose type label is Note, and only
			// when the value is a pointer. The value is cleared once the note record is attached;
			// when the record is missing, GetRecord logs the miss and blanks the value itself.
			if (Level > 0 && TagType.Label == "Note" && this.ValueIsPointer())
			{
				GedElementNote gedNote = this.Root.NoteIndex.GetRecord (this);
				if (gedNote != null)
				{
					AddChild(gedNote);
					val = string.Empty;
				}
			}
		}

		[MemberNotNull("TagType")]
		private void GetTagType()
		{
			// The TYPE child is read once and kept in Type. The type name then falls back to the
			// rule's name attribute, and then to the tag itself.
			if (string.IsNullOrEmpty(Type))
			{
				Type = GetSingleChildValue ("TYPE", true, "");
			}

			string type = Type;
			if (type.Length == 0)
			{
				type = Rule.Attributes["name"];
			}
			if (type.Length == 0)
			{
				type = tag;
			}

			// A type already given through SetTagType is kept. Otherwise the parent-tag path, such
			// as INDI.BIRT, is tried before the lookup by type name and rule group.
			if (_tagType == null)
			{
				_tagType = Root.GetTagTypeByPath(Parent.Tag + "." + Tag);
			}

			if (_tagType == null)
			{
				string group = Rule.Attributes["group"];
				_tagType = Root.GetTagType(this, type, group);
			}

			TagType = _tagType;
			// Each call adds one to the type's Count, and SetTagType does the same.
			TagType.Count++;
		}

		public void SetTagType(GenTagType tagType)
		{
			TagType = tagType;
			TagType.Count++;
		}

		/// <summary>
		/// Returns true when a date or sort-date child was found, and each one found is removed
		/// after its value is read. Without a sort-date child, SortDate copies Date; without a date
		/// child, Date becomes genDefaultDate, replacing the Unassigned initial value.
		/// </summary>
		private bool GetDates()
		{
			bool valueCleared = false;

			// First, see if there is a child date tag
			GedElementDate dateChild = GetSingleChild(child => child.IsDate()) as GedElementDate;
			if (dateChild != null)
			{
				this.Date = dateChild.GetDate();
			}
			else
			{
				Date = GenDate.genDefaultDate;
			}

			if (dateChild != null)
			{
				RemoveChild(dateChild);
				valueCleared = true;
			}

			// Next, see if there is a child sort date tag
			GedElementDate sortDateChild = GetSingleChild(child => child.IsSortDate()) as GedElementDate;
			if (sortDateChild != null)
			{
				this.SortDate = sortDateChild.GetDate();
			}
			else
			{
				this.SortDate = Date;
			}

			if (sortDateChild != null)
			{
				RemoveChild(sortDateChild);
				valueCleared = true;
			}

			return valueCleared;
		}

		protected override void WriteListingEntry(System.Text.StringBuilder sb, int depth)
		{
			base.WriteListingEntry(sb, depth);
			sb.Append($"{StringExtensions.Repeat(' ', depth * 2)}  Type={TagType.Label} Group={TagType.Group.GetName()}");

			// Date is listed only when it is not the default, and SortDate only when it differs
			// from Date.
			if (Date != GenDate.genDefaultDate)
			{
				sb.Append($" Date={Date.Format()}");
				sb.Append($" ({(Date.IsRegular ? GenDateRange.RegularDateCode : GenDateRange.IrregularDateCode)})");
			}
			if (SortDate != Date)
			{
				sb.Append($" SortDate={SortDate.Format()}");
				sb.Append($" ({(SortDate.IsRegular ? GenDateRange.RegularDateCode : GenDateRange.IrregularDateCode)})");
			}
			sb.AppendLine();
			sb.Append(' ', depth * 2).Append($"  MemoParts.Count={_memoParts.Count} ");
			_memoParts.Show(sb).AppendLine();
		}
	}
}
