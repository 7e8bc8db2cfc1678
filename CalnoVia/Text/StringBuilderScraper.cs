using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CalnoVia.Text;

public sealed class StringBuilderScraper
{
  private StringBuilder _sb;
  private int _startPos;

  public StringBuilderScraper(StringBuilder sb)
  {
    Reset(sb);
  }

  // moves the scraper's start position to the current end of the string builder.
  // useful for groupings where more than one string parameter is needed.
  public void Reset()
  {
    Reset(_sb!);
  }

  [MemberNotNull(nameof(_sb))]
  public void Reset(StringBuilder sb)
  {
    // Mark is the builder's current length.
    _sb = sb;
    _startPos = sb.Length;
  }

  public string Scrape()
  {
    // Returns empty when nothing was appended since the mark.
    if (_sb.Length > _startPos)
    {
      // Only text appended after the mark is copied out and removed; earlier content stays.
      var s = _sb.ToString(_startPos, _sb.Length - _startPos);
      _sb.Length = _startPos;

      return s;
    }

    return string.Empty;
  }
}
