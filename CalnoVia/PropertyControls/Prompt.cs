using CalnoVia.Properties;
using System.Windows.Forms;

namespace CalnoVia.PropertyControls;

/// <summary>
/// A thin wrapper that creates the prompt form, shows it modally and disposes it in a single call.
/// </summary>
public static class Prompt
{
  /// <summary>
  /// Displays a box with a prompt text box and allows the user to input a value.  Returns
  /// the prompted value, or an empty string if user cancels input.
  /// </summary>
  /// <param name="owner">The owner form-</param>
  /// <param name="propertiesContext">The current PropertiesContext</param>
  public static string Show(Form owner, PropertiesContext propertiesContext, string title, string prompt, string text)
  {
    using (var promptBox = new FormPrompt(propertiesContext, title, prompt, text))
    {
      // Any result other than OK, including closing the window, returns an empty string, so an
      // empty entry cannot be told apart from a cancel.
      return promptBox.ShowDialog(owner) == DialogResult.OK ? promptBox.InputText : "";
    }
  }
}
