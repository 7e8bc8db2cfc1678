using FlatCake.Controls;

namespace CalnoVia.PropertyControls;

/// <summary>
/// Event handlers for a TextBox meant to be a PropertyControl's editor for
/// the PropertyControl's property.
/// </summary>
public sealed class TextBoxPropertyEventHandlers {
	private readonly PropertyControl _control;

	/// <summary>
	/// Constructs TextBoxPropertyEventHandlers.
	/// </summary>
	/// <param name="control">The PropertyControl associated with the property.</param>
	/// <param name="textBox">The TextBox that edits the property value.</param>
	public TextBoxPropertyEventHandlers(PropertyControl control, TextBox textBox) {
		// The same three events on either box type report an edit-state change, so caret moves,
		// typing and focus all update the edit state.
		_control = control;

		textBox.MouseUp += MouseEvent;
		textBox.KeyUp += KeyEvent;
		textBox.TextChanged += SimpleEvent;
		textBox.GotFocus += SimpleEvent;
	}

	/// <summary>
	/// Constructs TextBoxPropertyEventHandlers.
	/// </summary>
	/// <param name="control">The PropertyControl associated with the property.</param>
	/// <param name="textBox">The FlatTextBox that edits the property value.</param>
	public TextBoxPropertyEventHandlers(PropertyControl control, FlatTextBox textBox) {
		_control = control;

		textBox.MouseUp += MouseEvent;
		textBox.KeyUp += KeyEvent;
		textBox.TextChanged += SimpleEvent;
		textBox.GotFocus += SimpleEvent;
	}

	/// <summary>
	/// Key, mouse and plain events all forward the sending box unchanged.
	/// </summary>
	private void KeyEvent(object? sender, KeyEventArgs e) {
		_control.DoEditStateChanged(sender);
	}

	private void MouseEvent(object? sender, MouseEventArgs e) {
		_control.DoEditStateChanged(sender);
	}

	private void SimpleEvent(object? sender, EventArgs e) {
		_control.DoEditStateChanged(sender);
	}
}
