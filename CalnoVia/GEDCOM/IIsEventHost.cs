namespace CalnoVia.GEDCOM
{
	/// <summary>
	/// Marks an element that events may be moved up to (a person, or a family member).
	/// </summary>
	public interface IIsEventHost
	{
	}
}
