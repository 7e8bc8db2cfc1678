namespace CalnoVia.Genealogy
{
	/// <summary>
	/// PicklistEntry.
	/// </summary>
	/// <seealso cref="System.IComparable&lt;CalnoVia.Genealogy.PicklistEntry&gt;" />
	public sealed class PicklistEntry : IComparable<PicklistEntry>
	{
		private readonly int id;
		private readonly string name;
		private readonly bool primary;
		private readonly int birthYear;
		private readonly int deathYear;
		/// <summary>
		/// Initializes a new instance of the <see cref="PicklistEntry"/> class.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="name">The name.</param>
		/// <param name="primary">if set to <see langword="true"/> [primary].</param>
		/// <param name="birthYear">The birthyear (if known).</param>
		/// <param name="deathYear">The deathyear (if known).</param>
		public PicklistEntry(int id, string name, bool primary, int birthYear, int deathYear)
		{
			this.id = id;
			this.name = name;
			this.primary = primary;
			this.birthYear = birthYear;
			this.deathYear = deathYear;
		}
		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>
		/// The identifier.
		/// </value>
		public int ID => id;
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>
		/// The name.
		/// </value>
		public string Name => name;
		/// <summary>
		/// Gets a value indicating whether this <see cref="PicklistEntry"/> is primary.
		/// </summary>
		/// <value>
		///   <c>true</c> if primary; otherwise, <c>false</c>.
		/// </value>
		public bool Primary => primary;

		/// <summary>
		/// Gets the birth year.
		/// </summary>
		/// <value>
		/// The birth year.
		/// </value>
		public int BirthYear => birthYear;
		/// <summary>
		/// Gets the death year.
		/// </summary>
		/// <value>
		/// The death year.
		/// </value>
		public int DeathYear => deathYear;

		/// <summary>
		/// Compares the current object with another object of the same type.
		/// </summary>
		/// <param name="other">An object to compare with this object.</param>
		/// <returns>
		/// A value that indicates the relative order of the objects being compared.
		/// The return value has the following meanings: 
		/// Value Meaning Less than zero This object precedes the <paramref name="other" /> parameter in the sort order.
		/// Zero This object occurs in the same position in the sort order as the <paramref name="other" /> parameter.
		/// Greater than zero This object follows the<paramref name="other" /> parameter in the sort order.
		/// </returns>
		public int CompareTo(PicklistEntry? other)
		{
			// A null other gives a positive result, because any string compares after null.
			int result = Name.CompareTo(other?.Name);
			if (result == 0)
			{
				// Ties on name are broken by birth year, then death year; ID and Primary take no
				// part in ordering.
				result = BirthYear.CompareTo(other!.BirthYear);
				if (result == 0)
				{
					result = DeathYear.CompareTo(other.DeathYear);
				}
			}
			return result;
		}
	}
}
