namespace CalnoVia.Genealogy;


/// <summary>
/// Instantiates intances of ITagSetPredicate based on implemented parameters.
/// </summary>
public interface ITagSetPredicateFactory
{
	/// <summary>
	/// Delivers an <pre>ITagSetPredicate</pre> based on a preset object, if it exists.
	/// </summary>
	/// <returns>An instance of <pre>TagSetPredicate</pre>.</returns>
	ITagSetPredicate GetPredicate();
}
