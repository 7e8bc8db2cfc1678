using CalnoVia.Utility;

namespace CalnoVia.Genealogy
{
	/// <summary>
	/// PersonReference
	/// </summary>
	public sealed class PersonReferences
	{
		private int count;
		private readonly DictionaryMember<int, PersonReference> _references;
		private readonly DictionaryMember<string, PersonReferenceSource> _sources;
		/// <summary>
		/// Initializes a new instance of the <see cref="PersonReferences"/> class.
		/// </summary>
		public PersonReferences()
		{
			_references = [];
			_sources = [];
		}
		/// <summary>
		/// Gets the count.
		/// </summary>
		/// <value>
		/// The count.
		/// </value>
		public int Count
		{
			[System.Diagnostics.DebuggerStepThrough]
			get => count;
			private set { count = value; }
		}
		/// <summary>
		/// Adds the reference.
		/// </summary>
		/// <param name="person">The person.</param>
		/// <param name="href">The href.</param>
		/// <param name="source">The source.</param>
		public PersonReference AddReference(Person person, string href, PersonReferenceSource source)
		{
			// The counter starts at 1 and increments on every add, so each reference gets a unique
			// rising priority.
			var reference = new PersonReference(person, href, source, ++Count);
			// A null reference argument returns the head of this person's chain.
			var current = GetReference(person, null);
			if (current != null)
			{
				current.InsertReference(reference);
			}
			else
			{
				_references.Add(person.ID, reference);
			}
			return reference;
		}
		/// <summary>
		/// Gets the reference.
		/// </summary>
		/// <param name="person">The person.</param>
		/// <param name="reference">The reference.</param>
		public PersonReference? GetReference(Person person, PersonReference? reference)
		{
			if (reference != null)
			{
				// A non-null reference returns the next node in its chain and ignores person.
				return reference.Next;
			}
			_references.TryGetValue(person.ID, out var entry);
			return entry;
		}
		/// <summary>
		/// Adds the source.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="title">The title.</param>
		/// <param name="type">The type.</param>
		/// <returns>The new <see cref="PersonReferenceSource"/>.</returns>
		public PersonReferenceSource AddSource(string key, string title, PersonReferenceSourceType type)
		{
			PersonReferenceSource source = new(title, type);
			// Adding a key that already exists throws, if this dictionary behaves like Dictionary.
			_sources.Add(key, source);
			return source;
		}
		/// <summary>
		/// Gets the source.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>The <see cref="PersonReferenceSource" />.</returns>
		public PersonReferenceSource? GetSource(string key)
		{
			_sources.TryGetValue(key, out var source);
			return source;
		}
	}
}
