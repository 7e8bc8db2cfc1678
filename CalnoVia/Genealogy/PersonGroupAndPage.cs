namespace CalnoVia.Genealogy
{
	/// <summary>
	/// PersonGroupAndPage calculated from <see cref="Person.ID"/>.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Group={Group}, Page={Page}")]
	public readonly struct PersonGroupAndPage
	{
		private readonly int group;
		private readonly int page;
		/// <summary>
		/// Initializes the <see cref="PersonGroupAndPage"/> class.
		/// </summary>
		static PersonGroupAndPage()
		{
			// -1 in both fields marks "no location"; real IDs give values of at least 0.
			NoPersonGroupAndPage = new(-1);
		}

		/// <summary>
		/// Gets the no person group query.
		/// </summary>
		/// <value>
		/// The no person group query.
		/// </value>
		public static PersonGroupAndPage NoPersonGroupAndPage { get; }

		private PersonGroupAndPage(int none)
		{
			this.page = none;
			this.group = none;
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="PersonGroupAndPage"/> struct.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="peoplePerPage">The people per page.</param>
		public PersonGroupAndPage(int id, int peoplePerPage)
		{
			// Ceiling division: with 50 per page, IDs 1 to 50 give page 1 and ID 51 gives page 2;
			// ID 0 gives page 0.
			page = (id + (peoplePerPage - 1)) / peoplePerPage;
			// Also ceiling division: with 1000 files per group, pages 1 to 1000 give group 1.
			// peoplePerPage 0 throws DivideByZeroException.
			group = (Page + (PersonPageGroups.FilesPerGroup - 1)) / PersonPageGroups.FilesPerGroup;
		}

		/// <summary>
		/// Gets the group.
		/// </summary>
		/// <value>
		/// The group.
		/// </value>
		public int Group
		{
			get => group;
		}
		/// <summary>
		/// Gets the page.
		/// </summary>
		/// <value>
		/// The page.
		/// </value>
		public int Page
		{
			get => page;
		}
	}
}
