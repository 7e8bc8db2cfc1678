namespace CalnoVia.Genealogy
{
	/// <summary>
	/// PersonReference
	/// </summary>
	public sealed class PersonReference : IComparable<PersonReference>
	{
		private readonly Person person;
		private readonly string href;
		private readonly int priority;
		private readonly PersonReferenceSource source;
		/// <summary>
		/// A singly linked chain of references for one person; the dictionary holds only the head.
		/// </summary>
		private PersonReference? next;
		/// <summary>
		/// Initializes a new instance of the <see cref="PersonReference"/> class.
		/// </summary>
		/// <param name="person">The person.</param>
		/// <param name="href">The href.</param>
		/// <param name="source">The source.</param>
		/// <param name="priority">The priority.</param>
		public PersonReference(Person person, string href, PersonReferenceSource source, int priority)
		{
			this.person = person;
			this.href = href;
			this.source = source;
			this.priority = priority;
		}
		/// <summary>
		/// Gets the person.
		/// </summary>
		/// <value>
		/// The person.
		/// </value>
		public Person Person => person;
		/// <summary>
		/// Gets the href.
		/// </summary>
		/// <value>
		/// The href.
		/// </value>
		public string HRef => href;
		/// <summary>
		/// Gets the priority.
		/// </summary>
		/// <value>
		/// The priority.
		/// </value>
		public int Priority => priority;
		/// <summary>
		/// Gets the source.
		/// </summary>
		/// <value>
		/// The source.
		/// </value>
		public PersonReferenceSource Source => source;
		/// <summary>
		/// Gets or sets the next.
		/// </summary>
		/// <value>
		/// The next.
		/// </value>
		public PersonReference? Next
		{
			get => next;
			set { next = value; }
		}
		/// <summary>
		/// Inserts the reference.
		/// </summary>
		/// <param name="reference">The reference.</param>
		public void InsertReference(PersonReference reference)
		{
			// Inserts right after this node, so later references come before earlier ones
			// everywhere except the head.
			reference.Next = Next;
			Next = reference;
		}
		/// <summary>
		/// Compares to.
		/// </summary>
		/// <param name="other">The other.</param>
		public int CompareTo(PersonReference? other)
		{
			if (other == null)
			{
				return 1;
			}
			// Orders by person ID, then source title, then priority, which is the insertion
			// counter.
			int result = person.ID.CompareTo(other.Person.ID);
			if (result == 0)
			{
				result = Source.Title.CompareTo(other.Source.Title);
			}
			if (result == 0)
			{
				result = Priority.CompareTo(other.Priority);
			}
			return result;
		}
	}
}
