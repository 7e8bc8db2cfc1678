/*
 * Holds the editor folder and the button and prompt texts that FormTinyMce copies in its
 * constructor.
 */
namespace CalnoVia.HtmlEditor
{
	public class TinyMceOptions
	{
		public string EditorFolderPath { get; set; }

		public string OkButtonText { get; set; } = "OK";

		public string CancelButtonText { get; set; } = "Cancel";

		public string SaveChangesText { get; set; } = "Save text changes?";
	}
}
