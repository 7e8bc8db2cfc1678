namespace CalnoVia.Genealogy
{
	/// <summary>
	/// A flag type used to identify the area of a person that is being modified.
	/// </summary>
	public enum PersonFilterArea
	{
		/// <summary>
		/// Values are explicit and start at zero, so they can serve as indexes into per-area
		/// settings.
		/// </summary>
		PrincipalBDB = 0,
		PrincipalMarriage = 1,
		PrincipalOther = 2,
		Witness = 3,
		Parent = 4,
		Child = 5,
		PrimaryImage = 6,
	}
}
