using CalnoVia.Text;
using FlatCake.Controls;

namespace CalnoVia.WinForms;

/// <summary>
/// A FlatTextBox as the text source of a text search (FindText): its text and selection.
/// </summary>
public class TextSourceFlatTextBox : ITextSource {
	private readonly FlatTextBox _textBox;

	public TextSourceFlatTextBox(FlatTextBox textBox) {
		_textBox = textBox;
	}

	public string Text => _textBox.Text;

	public int SelectionStart {
		get => _textBox.SelectionStart;
		set => _textBox.SelectionStart = value;
	}

	public int SelectionLength {
		get => _textBox.SelectionLength;
		set {
			_textBox.SelectionLength = value;
			_textBox.ScrollToCaret();
		}
	}
}
