/*
 * Shows a filterable list of entries, each with a name, an ID and birth and death years, and
 * returns the ID of the one the user picks. Initialize stores the full list, localizes the labels,
 * sets up a virtual-mode list view and shows every entry. Each change to the name box then runs a
 * background prefix filter. When that worker completes, its result replaces the displayed list.
 * Row indices in the view map straight into _currentItems, both when rows are built and when the
 * selection is read. OK or a double-click on a row sets SelectedId and closes with
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using FlatCake;
using FlatCake.Colors.FlatPaint;
using CalnoVia.Utility;
using CalnoVia.WinForms;
using CalnoVia.Properties;

namespace CalnoVia.Genealogy.Forms;

public partial class FormPicklist : Form
{
    private const int kColumnName  = 0;
    private const int kColumnId    = 1;
    private const int kColumnBirth = 2;
    private const int kColumnDeath = 3;

    private PropertiesContext?    _pc;
    private BackgroundWorker?     _worker;
    /// <summary>
    /// The UI thread sets this when the text changes while a filter is running. Whichever sees it
    /// first clears it: the filter loop or the completion handler. It is volatile so the worker's
    /// loop sees the change on every pass.
    /// </summary>
    private volatile bool         _resetWorker;
    private string?               _searchText;
    /// <summary>
    /// The full list passed to Initialize; every filter run starts from it.
    /// </summary>
    private List<PicklistEntry>?  _allItems;
    /// <summary>
    /// The list the virtual view is showing; view row indices index into it.
    /// </summary>
    private List<PicklistEntry>?  _currentItems;
    /// <summary>
    /// The result of the latest filter run. It is written on the worker thread and read by the
    /// completion handler on the UI thread.
    /// </summary>
    private List<PicklistEntry>?  _workerItems;

    public int SelectedId { get; private set; }

    public FormPicklist()
    {
        InitializeComponent();
        panelOkCloseButtons.Layout += WinFormsExtensions.BottomButtonPanel_Layout;

        if (ApplicationInformation.FormIcon is Icon icon)
        {
            Icon = icon;
        }

        FlatOptions.Options.Changed += FlatCake_Changed;
        UpdateFontsAndColors();
    }

    private void FlatCake_Changed(object sender, EventArgs e)
    {
        UpdateFontsAndColors();
    }

    private void UpdateFontsAndColors()
    {
        FlatOptions.Options.SetWindowMode(this);
    }

    [Browsable(false)]
    public override Color BackColor => FormColor.BackColor(FlatOptions.Options.Mode);

    public void Initialize(PropertiesContext propertiesContext, List<PicklistEntry> allItems)
    {
        _pc       = propertiesContext;
        _allItems = allItems;

        Text               = propertiesContext.GetName("ui.picklist-window-title");
        labelName.Text     = propertiesContext.GetName("ui.picklist-name-filter-label");
        buttonOk.Text      = propertiesContext.GetName("ui.button-ok");
        buttonCancel.Text  = propertiesContext.GetName("ui.button-cancel");

        // The columns and virtual mode must be set before UseItems, because UseItems only sizes
        // the list when the view is in virtual mode.
        InitializeWorker();
        InitializeListView();
        UseItems(allItems);
        EnableControls();
    }

    private void InitializeListView()
    {
        if (_pc == null)
        {
            return;
        }

        listName.View     = View.Details;
        listName.GridLines = true;
        listName.Columns.Add(_pc.GetName("ui.picklist-name-column-label"),   150, HorizontalAlignment.Left);
        listName.Columns.Add(_pc.GetName("ui.picklist-id-column-label"),      50, HorizontalAlignment.Right);
        listName.Columns.Add(_pc.GetName("ui.picklist-birth-column-label"),   50, HorizontalAlignment.Right);
        listName.Columns.Add(_pc.GetName("ui.picklist-death-column-label"),   50, HorizontalAlignment.Right);
        ResizeListViewColumns();
        // In virtual mode the control stores no rows; ListName_RetrieveVirtualItem builds each row
        // on demand from _currentItems.
        listName.VirtualMode = true;
        listName.RetrieveVirtualItem += ListName_RetrieveVirtualItem;
        listName.MouseDoubleClick    += ListName_MouseDoubleClick;
        listName.SelectedIndexChanged += ListName_SelectedIndexChanged;
    }

    private void ListName_SelectedIndexChanged(object? sender, EventArgs e)
    {
        EnableControls();
    }

    private void InitializeWorker()
    {
        _worker                  =  new BackgroundWorker();
        _worker.DoWork           += Worker_FilterItems;
        _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        _worker.WorkerReportsProgress = true;
    }

    private void ButtonCancel_Click(object? sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void ButtonOk_Click(object? sender, EventArgs e)
    {
        SelectAndClose();
    }

    private void EnableControls()
    {
        buttonOk.Enabled = GetOkEnabled();
    }

    private bool GetOkEnabled()
    {
        return listName.SelectedIndices.Count == 1;
    }

    private void SelectAndClose()
    {
        if (_currentItems == null)
        {
            return;
        }

        ListView.SelectedIndexCollection indices = listName.SelectedIndices;
        if (indices.Count == 1)
        {
            // The selected index points into the filtered _currentItems, not into the full list,
            // so the ID is read from there.
            SelectedId   = _currentItems[indices[0]].ID;
            DialogResult = DialogResult.OK;
            Close();
        }
    }

    private void Worker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
    {
        // The text changed after the filter loop had finished, so this result is stale. The filter
        // reruns with the newest _searchText instead of showing it.
        if (_resetWorker && _worker != null)
        {
            _resetWorker = false;
            _worker.RunWorkerAsync();
            return;
        }

        // A failed run leaves the current display unchanged.
        if (e.Error == null && _workerItems != null)
        {
            UseItems(_workerItems);
        }
    }

    private void TextBoxName_TextChanged(object sender, EventArgs e)
    {
        if (_worker == null)
        {
            return;
        }

        _searchText = textBoxName.Text;
        // BackgroundWorker throws if RunWorkerAsync is called while it is busy. In that case the
        // running filter picks up the new text itself: it either restarts mid-scan or is rerun on
        // completion.
        if (_worker.IsBusy)
        {
            _resetWorker = true;
        }
        else
        {
            _worker.RunWorkerAsync();
        }
    }

    private void Worker_FilterItems(object? sender, DoWorkEventArgs e)
    {
        if (_allItems == null)
        {
            return;
        }

        // An empty filter shows every entry, using the same list object rather than a copy.
        if (string.IsNullOrEmpty(_searchText))
        {
            _workerItems = _allItems;
            return;
        }

        _workerItems = [];
        for (var index = 0; index < _allItems.Count; index++)
        {
            // This is a case-insensitive prefix match: "sm" matches "Smith" but not "Ann Smith".
            if (_allItems[index].Name.StartsWith(_searchText, StringComparison.OrdinalIgnoreCase))
            {
                _workerItems.Add(_allItems[index]);
            }

            // The text changed mid-scan, so the partial results are discarded and the scan
            // restarts. The index of -1 becomes 0 after the loop increment, and later comparisons
            // read the new _searchText.
            if (_resetWorker)
            {
                _resetWorker = false;
                _workerItems = [];
                index        = -1;
            }
        }
    }

    private void UseItems(List<PicklistEntry> items)
    {
        _currentItems = items;
        if (listName.VirtualMode)
        {
            // Setting VirtualListSize makes the control ask only for that many rows through
            // RetrieveVirtualItem.
            listName.VirtualListSize = _currentItems.Count;
            if (_currentItems.Count > 0)
            {
                // Focusing and selecting the first row lets Enter or OK take the top match at
                // once.
                listName.Items[0].Focused  = true;
                listName.Items[0].Selected = true;
            }
        }

        listName.Refresh();
    }

    private void ListName_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
    {
        if (_currentItems == null)
        {
            return;
        }

        // Builds row e.ItemIndex on demand: the name is the main text, followed by ID, birth and
        // death sub-items in column order.
        var item = new ListViewItem
        {
            Text = _currentItems[e.ItemIndex].Name
        };

        // N0 adds the current culture's group separators, e.g. 12345 shows as "12,345" under
        // English (US).
        AddSubItem(item, _currentItems[e.ItemIndex].ID.ToString("N0"));
        AddYearItem(item, _currentItems[e.ItemIndex].BirthYear);
        AddYearItem(item, _currentItems[e.ItemIndex].DeathYear);
        e.Item = item;
    }

    private static void AddYearItem(ListViewItem listItem, int year)
    {
        // A year of 0 means no year and shows as a blank cell.
        if (year == 0)
        {
            AddSubItem(listItem, string.Empty);
            return;
        }
        // D4 pads the year to four digits, e.g. 812 shows as "0812".
        AddSubItem(listItem, year.ToString("D4"));
    }

    private static void AddSubItem(ListViewItem listItem, string value)
    {
        listItem.SubItems.Add(new ListViewItem.ListViewSubItem
        {
            Text = value
        });
    }

    private void ListName_MouseDoubleClick(object? sender, MouseEventArgs e)
    {
        ListViewHitTestInfo hit = listName.HitTest(e.X,e.Y);
        if (hit.Item != null)
        {
            SelectAndClose();
        }
    }

    private void ListName_Resize(object sender, EventArgs e)
    {
        ResizeListViewColumns();
    }

    private void ResizeListViewColumns()
    {
        // The columns are only added in InitializeListView, so before that call there is nothing
        // to size.
        if (listName.Columns.Count == 0)
        {
            return;
        }

        // The width is floored at 200, minus the scrollbar width and 5 px of slack. The name
        // column gets whatever the three 50-px columns leave. For example, a 740-px list with a
        // 17-px scrollbar gives 740 - 22 = 718, so the name column is 718 - 150 = 568 px.
        int avail = listName.Width > 200 ? listName.Width : 200;
        avail -= SystemInformation.VerticalScrollBarWidth + 5;

        listName.Columns[kColumnName ].Width = avail - 150;
        listName.Columns[kColumnId   ].Width = 50;
        listName.Columns[kColumnBirth].Width = 50;
        listName.Columns[kColumnDeath].Width = 50;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // F1 opens help for the "picklist" topic and returns true, so the key goes no further.
        if (keyData == Keys.F1)
        {
            PropertyHelpHandler.DoPropertyHelpRequested(this, "picklist");
            return true;
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }
}
