namespace CalnoVia.Genealogy;


/// <summary>
/// A filter delegate for determining which tags from an associated object's tags fill the filter.
/// </summary>
/// <param name="person"> The <c>Person</c> instance to which the tag to evaluate conceivbly belongs.</param>
/// <param name="tag">A <c>Tag</c> instance belonging to the person.</param>
/// <returns>A Boolean indicating whether the person's tag fills the filter.</returns>
public delegate bool TagPredicate(Person person, Tag tag);
