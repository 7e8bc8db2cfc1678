using CalnoVia.Genealogy.FamilyHistorian.FTF;
using CalnoVia.Utility;

namespace CalnoVia.TMG
{
	/// <summary>
	/// An interface used to describe the capabilities for a 'printer codes' object.  Printer codes are used to reformat
	/// report text according to the relationships between data points in the database.
	/// </summary>
	public interface IPrinterCodes
	{
		/// <summary>
		/// Source holds the text that Replace and the part settings act on.
		/// </summary>
		string Source { get; set; }

		/// <summary>
		/// If true, indicates whether to use the default PartHandler based on the external template.
		/// </summary>
		bool UsePartHandler { get; set; }

		/// <summary>
		/// This version of Replace will try to replace the original elipsis text with a new value.
		/// </summary>
		/// <param name="text">The text to replace.</param>
		/// <returns>The original values escaped.</returns>
		string Replace(string text);
		/// <summary>
		/// The named parts supply the values used when UsePartHandler is true.
		/// </summary>
		void SetParts(INamedParts namedParts);
	}
}
