using System.Collections.Generic;

namespace CalnoVia.Genealogy.FamilyHistorian.FTF;


/// <summary>
/// An interface to describe the functionality of a Family Tree Format link resolver.
/// </summary>
public interface ILinkResolver
{
	/// <summary>
	/// Gets a formatted link based on a tag name and its parameters.
	/// </summary>
	/// <param name="tagName">The text between the first colon (colons in parameter parenthesis are ignored) and either the first semi-colon or the terminating brace.</param>
	/// <param name="parms">A list of the parameters provided in the link.</param>
	/// <returns>A formatted link.</returns>
	string GetLink(string tagName, IList<string> parms);
}
