namespace CalnoVia.Genealogy
{
	/// <summary>
	/// PersonPageGroups
	/// </summary>
	public sealed class PersonPageGroups
	{
		/// <summary>
		/// The maximum files per HTML person page group.
		/// </summary>
		public static int FilesPerGroup { get; private set; } = 1000;
		/// <summary>
		/// Sets the files per group.
		/// </summary>
		/// <param name="value">The value.</param>
		public static void SetFilesPerGroup(int value)
		{
			FilesPerGroup = value;
		}
		private int peoplePerGroup;
		/// <summary>
		/// Initializes a new instance of the <see cref="PersonPageGroups"/> class.
		/// </summary>
		/// <param name="peoplePerPage">The people per page.</param>
		public PersonPageGroups(int peoplePerPage)
		{
			PeoplePerPage = peoplePerPage;
		}
		/// <summary>
		/// Gets people to show per page.
		/// </summary>
		/// <value>
		/// The number of PeoplePerGroup.
		/// </value>
		public int PeoplePerPage
		{
			[System.Diagnostics.DebuggerStepThrough]
			get => peoplePerGroup;
			private set { peoplePerGroup = value; }
		}
		/// <summary>
		/// Gets the location.
		/// </summary>
		/// <param name="person">The person.</param>
		public PersonGroupAndPage GetLocation(Person person)
		{
			return GetLocation(person.ID);
		}
		/// <summary>
		/// Gets the location.
		/// </summary>
		/// <param name="id">The number.</param>
		public PersonGroupAndPage GetLocation(int id)
		{
			return new(id, PeoplePerPage);
		}
		/// <summary>
		/// Gets the page number.
		/// </summary>
		/// <param name="id">The number.</param>
		/// <returns>Page number.</returns>
		public int GetPageNumber(int id)
		{
			var personGroupAndPage = new PersonGroupAndPage(id, PeoplePerPage);
			return personGroupAndPage.Page;
		}
		/// <summary>
		/// Gets the page group.
		/// </summary>
		/// <param name="pageNumber">The page number.</param>
		/// <returns>PageGroup number.</returns>
		public int GetGroupNumberByPageNumber(int pageNumber)
		{
			// Same result as PersonGroupAndPage for pages 1 and up: page 1000 is group 1 and page
			// 1001 is group 2, but page 0 gives group 1 here and group 0 there.
			return 1 + (pageNumber - 1) / PersonPageGroups.FilesPerGroup;
		}
	}
}
