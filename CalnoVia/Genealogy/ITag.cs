namespace CalnoVia.Genealogy;



/// <summary>
/// Provides a <c>Tag</c> for tag predicates.
/// </summary>
public interface ITag
{
    Tag Tag { get; }
}
