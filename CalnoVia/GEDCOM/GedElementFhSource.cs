/*
 * After the base source load, stores the _SRCT child, with @ quotes removed, as the _TYPE part,
 * then rewrites the non-empty Note and Page parts through the document's source keyword parser.
 */
using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
	[DebuggerDisplay("GedElementFhSource {Tag,nq} {val,nq}")]
	public class GedElementFhSource : GedElementSource
	{
		public override void Loaded()
		{
			base.Loaded();
			GetSourceType();
			GetPartsFromParts();
		}

		private void GetPartsFromParts()
		{
			KeywordLines keywords = Root.SourceKeywords;
			for (int inx = 0; inx < partNames.Length; inx++)
			{
				string property = partNames[inx];
				string value = Parts[property];
				if (value.Length > 0)
				{
					// The keyword parser is shared from the root, so it is pointed at this
					// source's parts before each parse.
					keywords.Parts = Parts;
					keywords.Parse(value, property);
					Parts[property] = keywords.Text;
				}
			}
		}

		private void GetSourceType()
		{
			string val = GetSingleChildValue("_SRCT", true);
			if (val.IsNullOrEmpty())
			{
				return;
			}
			val = val.RemoveQuotes('@');
			Parts["_TYPE"] = val;
		}

		private static readonly string[] partNames = { "Note", "Page" };
	}
}
