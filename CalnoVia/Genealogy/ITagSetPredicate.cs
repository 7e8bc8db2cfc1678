namespace CalnoVia.Genealogy;


/// <summary>
/// A filter interface for determining which tag sets from an associated object's tag sets fill the filter.
/// This interface helps bridge the gap between a delegate and a class that implements it.
/// </summary>
public interface ITagSetPredicate
{
	bool Filter(Participant participant, TagSetTag tag);
}
