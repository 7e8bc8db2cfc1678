namespace CalnoVia.Genealogy;



/// <summary>
/// Identifies a group of tag IDs.  The ID numbers are hard-coded here for speed, purposely; they will
/// always be mapped consistently to their descriptive names. 
/// </summary>
public enum TagGroup
{
	/// <summary>
	/// No tags.
	/// </summary>
	None = 0,
	/// <summary>
	/// Identifies all name tags.
	/// </summary>
	Name = 1,
	/// <summary>
	/// Identifies all birth tags.
	/// </summary>
	Birth = 2,
	/// <summary>
	/// Identifies all baptism tags.
	/// </summary>
	Baptism = 3,
	/// <summary>
	/// Identifies all marriage tags.
	/// </summary>
	Marriage = 4,
	/// <summary>
	/// Identifies all divorce tags.
	/// </summary>
	Divorce = 5,
	/// <summary>
	/// Identifies all  death tags.
	/// </summary>
	Death = 6,
	/// <summary>
	/// Identifies all burial tags.
	/// </summary>
	Burial = 7,
	/// <summary>
	/// Identifies all tags not belonging to the groups above.
	/// </summary>
	Other = 8,
	/// <summary>
	/// Identifies all tags that are considered internal to a database and have no bearing on a person's geneaology description.
	/// </summary>
	Internal = 9
}
