/*
 * Converts plain text to HTML: each run of lines that contain the delimiter becomes a table, and
 * every other line becomes text followed by <br>. GetHtml passes each line's segment type to the
 * state object. Its Changed handler writes out the collected rows when a Table segment ends and
 * starts a new row list when one begins. The html, gridRows and columns fields carry this state
 * between GetHtml and the handler, and Reset drops the builder and the rows once the string is
 * built.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.Html;

public sealed class TextToGrid
{
    private HtmlBuilder? html;
    private List<GridRow>? gridRows;
    private char dataPrefix;
    private int columns;

    private readonly StateChange<SegmentType> state = new();

    public TextToGrid()
    {
        state.Changed += State_Changed;
    }

    public string? TableParameters
    {
        get;
        set;
    }

    public string? HeadingParameters
    {
        get; set;
    }

    public string? CellParameters
    {
        get; set;
    }

    public bool HasHeaderRow
    {
        get; set;
    }

    public char Delimiter
    {
        get; set;
    }

    public char DataPrefix
    {
        get
        {
            return dataPrefix;
        }
        set
        {
            // The check only compares against the current Delimiter, so set Delimiter first; a
            // prefix equal to the delimiter could never start a cell after splitting.
            if (value != Delimiter) {
                dataPrefix = value;
            }
        }
    }

    public bool HasValueDelimiter(string text)
    {
        return text.IndexOf(Delimiter) != -1;
    }

    [MemberNotNull(nameof(html))]
    public string GetHtml(string text)
    {
        // Starting in Text means the first table line is seen as a change into Table, which
        // creates gridRows before any row is added.
        state.SetValue(SegmentType.Text);
        html = new HtmlBuilder();
        using (StringReader reader = new(text)) {
            string? line;
            while ((line = reader.ReadLine()) != null) {
                // Empty lines are skipped without touching the state, so a blank line between two
                // delimited runs doesn't split them into two tables.
                if (!string.IsNullOrEmpty(line)) {
                    SegmentType type = GetSegmentType(line);
                    state.SetValue(type);
                    switch (type) {
                        case SegmentType.Text:
                            html.Append(line).Append("<br>");
                            break;
                        case SegmentType.Table: {
                                GridRow gridRow = new(line, Delimiter);
                                gridRows!.Add(gridRow);
                                if (gridRow.Count > columns) {
                                    columns = gridRow.Count;
                                }
                            }
                            break;
                    }
                }
            }
        }
        // Switching back to Text lets the handler write out a table that runs to the end of the
        // input.
        state.SetValue(SegmentType.Text);
        // Removes the <br> left after the last text line; four is the length of that tag.
        if (html.StringBuilder.EndsWith("<br>")) {
            html.StringBuilder.Length -= 4;
        }
        string htmlString = html.ToString();
        Reset();
        return htmlString;
    }

    private void Reset()
    {
        html = null;
        gridRows = null;
    }

    private SegmentType GetSegmentType(string line)
    {
        if (line.IndexOf(Delimiter) != -1) {
            return SegmentType.Table;
        }
        return SegmentType.Text;
    }

    private void State_Changed(object? sender, StateChangedEventArgs<SegmentType> e)
    {
        if (e.PreviousValue == SegmentType.Table) {
            AppendGridRows(gridRows!);
        }
        if (e.Value == SegmentType.Table) {
            gridRows = new List<GridRow>();
            columns = 0;
        }
    }

    private void AppendGridRows(List<GridRow> gridRows)
    {
        if (gridRows.Count > 0 && html != null) {
            if (html.StringBuilder.Length > 0) {
                html.AppendLine();
            }
            html.TagOpen("table", TableParameters);
            int ix = 0;
            // A header needs at least two rows, so a lone row goes into the body even when
            // HasHeaderRow is set.
            if (HasHeaderRow && gridRows.Count > 1) {
                html.TagOpen("thead");
                AppendGridRow(gridRows[0], "th", HeadingParameters);
                html.TagClose();
                ix = 1;
            }
            if (gridRows.Count > ix) {
                html.TagOpen("tbody");
                for (int i = ix; i < gridRows.Count; i++) {
                    AppendGridRow(gridRows[i], "td", CellParameters);
                }
                html.TagClose();
            }
            html.TagClose();
            html.AppendLine();
        }
    }

    private void AppendGridRow(GridRow gridRow, string tagName, string? parameters)
    {
        if (html != null) {
            html.TagOpen("tr");
            for (int i = 0; i < gridRow.Count; i++) {
                string value = gridRow[i].Trim();
                // Strips one leading prefix character after trimming; for example, with prefix '
                // the cell "'007" becomes 007, while "007" is left as it is.
                if (dataPrefix != '\0' && value.Length > 0 && value[0] == dataPrefix) {
                    html.Tag(tagName, value[1..], parameters);
                }
                else {
                    html.Tag(tagName, value, parameters);
                }
            }
            // Pads short rows to the widest row of this table; for example, with rows of 3 and 2
            // cells, the second row gets one empty cell.
            if (gridRow.Count < columns) {
                for (int i = gridRow.Count; i < columns; i++) {
                    html.Tag(tagName, string.Empty, parameters);
                }
            }
            html.TagClose();
        }
    }

    #region Nested Types

    private sealed class GridRow
    {
        private readonly string[] cells;

        public GridRow(string line, char delimiter)
        {
            // Split keeps empty pieces, so "a,b," with ',' gives three cells, the last of them
            // empty.
            cells = line.Split(delimiter);
        }

        public int Count
        {
            get
            {
                return cells.Length;
            }
        }

        public string this[int index]
        {
            get
            {
                return cells[index];
            }
        }
    }

    private enum SegmentType
    {
        Text,
        Table
    }

    #endregion
}
