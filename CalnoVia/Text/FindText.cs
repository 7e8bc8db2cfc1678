namespace CalnoVia.Text;

/// <summary>
/// Finds text in a text source, case-insensitively, from the caret on; a found match is
/// selected. FindAgain looks for the last target after the current match, and wraps once to the
/// start.
/// </summary>
public class FindText {
	private readonly ITextSource _source;
	private string _target = string.Empty;

	public FindText(ITextSource source) {
		_source = source;
	}

	public bool CanFindAgain => _target.Length > 0;

	public bool Find(string target) {
		_target = target ?? string.Empty;
		return Search(_source.SelectionStart);
	}

	public bool FindAgain() {
		if (!CanFindAgain) {
			return false;
		}
		return Search(_source.SelectionStart + Math.Max(_source.SelectionLength, 1));
	}

	private bool Search(int start) {
		if (_target.Length == 0) {
			return false;
		}
		string text = _source.Text;
		start = Math.Min(Math.Max(start, 0), text.Length);
		int index = text.IndexOf(_target, start, StringComparison.CurrentCultureIgnoreCase);
		if (index < 0 && start > 0) {
			index = text.IndexOf(_target, 0, StringComparison.CurrentCultureIgnoreCase);
		}
		if (index < 0) {
			return false;
		}
		_source.SelectionStart = index;
		_source.SelectionLength = _target.Length;
		return true;
	}
}
