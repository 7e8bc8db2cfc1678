namespace CalnoVia.Genealogy;



/// <summary>
/// A filter interface for determining which tags from an associated object's tags fill the filter.
/// This interface and its companion, <c>ITag</c>, help bridge the gap between the <c>TagPredicate</c>
/// delegate and a class that implements it.
/// </summary>
public interface ITagPredicate
{
	bool Filter(Participant subject, Tag tag);
}
