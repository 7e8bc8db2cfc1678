using CalnoVia.Utility;
using System;

namespace CalnoVia.Genealogy
{
	/// <summary>
	/// Ignore is zero and AppendToCitations is implicitly 1. AppendToBoth is 1 | 2 = 3.
	/// </summary>
	[Flags]
	public enum SourceTextOptions
	{
		// Ignore the text.
		Ignore,

		// Add the text to the citation's text.
		AppendToCitations,

		// Add the text to the applicable Source item's text.
		// Only valid for sourceText.
		AppendToSources = 2,

		// Add the text to both applicabale destinations.
		AppendToBoth = AppendToCitations | AppendToSources,
	}
}
