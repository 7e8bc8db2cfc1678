/*
 * Retags a sentence element as _SENTENCE and, for source application major versions below 7,
 * rewrites {note} placeholders to {inline-note} before loading.
 */
using System.Diagnostics;
using CalnoVia.Text;

namespace CalnoVia.GEDCOM
{
	[DebuggerDisplay("GedElementFhSentence {Tag,nq} {val,nq}")]
	public class GedElementFhSentence : GedElement
	{
		public override void Loaded()
		{
			if (Root.SourceApplicationMajorVersion < 7)
			{
				val = val.ReplaceIgnoreCase("{note}", "{inline-note}");
			}
			Tag = "_SENTENCE";
			base.Loaded();
		}
	}
}
