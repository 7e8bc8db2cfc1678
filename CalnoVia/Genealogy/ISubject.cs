namespace CalnoVia.Genealogy;


/// <summary>
/// Provides the subject <c>Person</c> for predicates.
/// </summary>
public interface ISubject
{
	Person Subject { get; }
}
