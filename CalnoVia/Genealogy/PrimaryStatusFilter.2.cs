namespace CalnoVia.Genealogy
{
	/// <summary>
	/// Limits primary status determination.
	/// </summary>
	public enum PrimaryStatusFilter
	{
		/// <summary>
		/// Both is zero, so an unset filter applies no primary status limit.
		/// </summary>
		Both = 0,
		NonPrimary = 1,
		Primary = 2,
	}
}
