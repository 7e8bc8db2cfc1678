/*
 * Base record for a genealogy tag: its type, display and sort dates, memo parts, participants,
 * citations and exhibits. The collections start out empty and both dates start as
 * GenDateRange.Unassigned. IsHeadingTag classifies a tag by the pattern of its type name. Show
 * writes a debugging dump that subclasses extend.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Genealogy
{
	public class Tag : IHasExhibits
	{
		public Tag(GenTagType tagType)
		{
			this.TagType = tagType;
			this.Memo = new NamedParts();
			this.Citations = new Citations();
			this.Participants = new Participants();
			this.Exhibits = new Exhibits();
			Date = GenDateRange.Unassigned;
			SortDate = GenDateRange.Unassigned;
		}
		
		#region Properties
		public GenTagType TagType { get; protected set; }
		public GenDateRange Date { get; set; }
		public GenDateRange SortDate { get; set; }
		public NamedParts Memo { get; set; }
		public Participants Participants { get; set; }
		public Citations Citations { get; private set; }
		public Exhibits Exhibits { get; private set; }
		#endregion
		
		/// <summary>
		/// True only for names such as "gs-intro-heading": a gs-, gp- or ss- prefix and a -heading
		/// suffix, compared without regard to case.
		/// </summary>
		public bool IsHeadingTag()
		{
			string s = this.TagType.Name;
			return s.EndsWithIgnoreCase("-heading") &&
					(s.StartsWithIgnoreCase("gs-") ||
					 s.StartsWithIgnoreCase("gp-") ||
					 s.StartsWithIgnoreCase("ss-"));
		}
		
		/// <summary>
		/// Writes the type label and group name, then each assigned date with its regular or
		/// irregular code, then the participants and one line per memo entry.
		/// </summary>
		public virtual StringBuilder Show(StringBuilder sb, bool showCitations)
		{
			sb.AppendLine().Append("Tag=").Append(TagType.Label)
				.Append(" Group=").Append(TagType.Group.GetName()).Append(" ");
			
			// This is a reference comparison, so a date is left out only when it is the
			// genDefaultDate instance itself, not when it is merely an equal value.
			if (!Object.ReferenceEquals(Date, GenDate.genDefaultDate))
			{
				sb.Append("Date=").Append(Date.Format()).Append(" (")
					.Append(Date.IsRegular ? GenDateRange.RegularDateCode : GenDateRange.IrregularDateCode)
					.Append(") ");
			}
			if(!Object.ReferenceEquals(SortDate, GenDate.genDefaultDate))
			{
				sb.Append("SortDate=").Append(SortDate.Format()).Append(" (")
					.Append(SortDate.IsRegular ? GenDateRange.RegularDateCode : GenDateRange.IrregularDateCode)
					.Append(") ");
			}

			sb.AppendLine();

			Participants.Show(sb);
			foreach (KeyValuePair<string, string> item in Memo)
			{
				sb.Append(" Memo[").Append(item.Key).Append("] = ").Append(item.Value).AppendLine();
			}

			return sb;
		}
	}
}
