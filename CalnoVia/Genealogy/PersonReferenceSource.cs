using System.Web;

namespace CalnoVia.Genealogy
{
	/// <summary>
	/// PersonReferenceSource
	/// </summary>
	public sealed class PersonReferenceSource
	{
		private readonly string title;
		private readonly PersonReferenceSourceType type;
		/// <summary>
		/// Initializes a new instance of the <see cref="PersonReferenceSource"/> class.
		/// </summary>
		/// <param name="title">The title.</param>
		/// <param name="type">The type.</param>
		public PersonReferenceSource(string title, PersonReferenceSourceType type)
		{
			// The title is stored already HTML-encoded, so callers must not encode it again, and
			// comparisons are made on the encoded text.
			this.title = HttpUtility.HtmlEncode(title);
			this.type = type;
		}
		/// <summary>
		/// Gets the title.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		public string Title => title;
		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public PersonReferenceSourceType Type => type;
	}
}
