using CalnoVia.Utility;

namespace CalnoVia.Genealogy
{
	/// <summary>
	/// The note and the rendered text each have their own options, so they can go to different
	/// destinations.
	/// </summary>
	public interface ISourceFormatterContext
	{
		/// <summary>
		/// Designates the location where the context (record type) exists in a person's citation-source tree.
		/// May be used to formulate either a new citation, a new source, or to rely on the existing context.
		/// </summary>
		SourceContext SourceContext { get; }

		/// <summary>
		/// Designates whether to ignore or append a citation 'note' to a citation's detail or another source's
		/// citation detail, or to ignore it completely.
		/// </summary>
		SourceTextOptions SourceNoteOptions { get; }

		/// <summary>
		/// Designates whether to ignore or append the output of sourceCitation.render() to a citation's detail
		/// or another source's citation detail, or to ignore it completely.
		/// </summary>
		SourceTextOptions SourceTextOptions { get; }
	}
}
