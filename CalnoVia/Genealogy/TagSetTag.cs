/*
 * Wraps a Tag with two flags that keep it out of body sets or out of panel sets.
 */
using System.Diagnostics;

namespace CalnoVia.Genealogy
{
	[DebuggerDisplay("TagSetTag {Tag.TagType.Label}")]
	public sealed class TagSetTag
	{
		public TagSetTag(Tag tag)
		{
			this.Tag = tag;
		}
		
		#region Properties
		public Tag Tag { get; set; }
		public bool ExcludeFromBodySets { get; set; }
		public bool ExcludeFromPanelSets { get; set; }
		#endregion
	}
}
