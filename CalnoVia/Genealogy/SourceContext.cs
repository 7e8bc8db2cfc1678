using CalnoVia.Utility;

namespace CalnoVia.Genealogy
{

	/// <summary>
	/// None is zero, so a default SourceContext keeps the existing context.
	/// </summary>
	public enum SourceContext
	{
		// The code will use the default context.
		None,
		Citation,
		Source
	}
}
