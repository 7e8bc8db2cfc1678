/*
 * Contract for adding a parameter with string transforms, returning a bool.
 */
using CalnoVia.Text;

namespace CalnoVia.Genealogy;


internal interface ITransformedSourceElement
{
	bool AddParameter(StringTransforms transforms, string parameter);
}
