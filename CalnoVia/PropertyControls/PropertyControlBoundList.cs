/*
 * Shows the items of a data list taken from the context as a checkbox list, with the checked keys
 * stored as <item k="..."/> children of this property's XML value element. On construction the
 * stored items are merged with the data list to set each checkbox, and the list is sorted by text
 * if the definition asks for it. Each check change, or the All and None buttons, rewrites the
 * element and raises PropertyValueChanged. An empty element combined with EnabledByDefault means
 * every item is checked.
 */
namespace CalnoVia.PropertyControls;

using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;
using CalnoVia.Xml;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using FlatCake.Controls;

/// <summary>
/// A PropertyControl for 'BoundList' PropertyControlExist metadata.
///
/// Metadata file format:
///
/// Value:
/// &lt;list
///   [enabled-by-default="1|0"]
/// &gt;
///   &lt;item
///     k="key"
///   /&gt;
/// &lt;/list&gt;
///
/// Example:
///
///   &lt;bound-list
///     k="tablet-apps"
///     range="group.tablet-app"
///   /&gt;
/// </summary>
public sealed partial class PropertyControlBoundList : PropertyControl {
    private readonly PropertyDefinitionBoundList _boundListDefinition;
    /// <summary>
    /// Element in the context's file that holds this property; it is cleared and refilled on every
    /// change rather than replaced.
    /// </summary>
    private readonly XmlElement _listValueElement;
    private List<PropertyControlBoundListItem> _backingList;
    /// <summary>
    /// Wraps _backingList, so sorting the backing list followed by ResetBindings reorders what
    /// listBox shows.
    /// </summary>
    private BindingList<PropertyControlBoundListItem> _boundList;

    public PropertyControlBoundList(PropertiesContext pc, PropertyDefinitionBoundList pd) : base(pc, pd) {
        this._boundListDefinition = pd;
        this.InitializeComponent();
        // The order matters: the child controls must exist before layout, _listValueElement must
        // be set before InitializeBoundList reads it, and RefreshUserInterface loops over the
        // _boundList that InitializeBoundList creates.
        LayoutControls();
        this._listValueElement = GetTreeValueElement();
        InitializeBoundList();
        RefreshUserInterface();
    }

    private void LayoutControls() {
        this.panel1.Width = LabelWidth;
        this.panel2.Left = LabelWidth;
        this.label.MaximumSize = new Size(LabelWidth, 0);
        this.label.MinimumSize = this.label.MaximumSize;
        // Bottom margin of 4 * 4 = 16 pixels, which pushes the buttons that flow after the label
        // down by that much.
        this.label.Margin = new Padding(0, 0, 0,
            VerticalSpacingPixels * 4);         // height of button
    }

    protected override void OnSizeChanged(EventArgs e) {
        // Keeps the list panel running from its left edge to the control's right edge; a width of
        // 400 with Left 150 gives 250.
        this.panel2.Width = Width - this.panel2.Left;
        base.OnSizeChanged(e);
    }

    /// <summary>
    /// Redraw the UI after changes to the translation or other state.
    /// </summary>
    public override void RefreshUserInterface() {
        this.SetLabelText(label, this._pd.Name);
        this.buttonAll.Visible = false;
        this.buttonAll.Text = GetPropertyName("ui.button-select-all");
        this.buttonNone.Visible = false;
        this.buttonNone.Text = GetPropertyName("ui.button-select-none");
        this.buttonAll.Visible = true;
        this.buttonNone.Visible = true;
        this.listBox.Sorted = false;
        foreach (var item in this._boundList) {
            // Retranslates each item by its key, keeping the current text when no definition
            // exists or the lookup is empty.
            var text = GetPropertyName(item.Key, item.Text);
            if (!string.IsNullOrEmpty(text) && !text.Equals(item.Text)) {
                item.Text = text;
            }
        }
        if (this._boundListDefinition.SortDirection == SortDirection.Ascending) {
            if (this.listBox.DataSource == null) {
                // Else the list has it's own sorting.
                this.listBox.Sorted = true;
            }
        }
    }

    [MemberNotNull(nameof(_backingList))]
    [MemberNotNull(nameof(_boundList))]
    private void InitializeBoundList() {
        var dataList = this._pc.GetDataList(this._pd.Source);
        this._backingList = [];
        this._boundList = new BindingList<PropertyControlBoundListItem>(this._backingList);
        // With no stored items and EnabledByDefault, every item is checked; otherwise only stored
        // keys are checked, so stored a and c with data a, b, c gives a and c checked and b
        // unchecked.
        if (this._listValueElement.GetNodeList("item").Count == 0
            && this._boundListDefinition.EnabledByDefault) {
            MakeAllEnabledBoundList(dataList);
        } else {
            MergeBoundListAndItems(dataList);
        }
        if (this._boundListDefinition.SortDirection == SortDirection.Ascending) {
            // Sorting _backingList bypasses BindingList notifications, so ResetBindings is needed
            // for listBox to show the new order.
            this._backingList.Sort((a, b) => { return a.Text.CompareTo(b.Text); });
            this._boundList.ResetBindings();
        } else if (this._boundListDefinition.SortDirection == SortDirection.Descending) {
            this._backingList.Sort((a, b) => { return b.Text.CompareTo(a.Text); });
            this._boundList.ResetBindings();
        }
        this.listBox.ValueMember = "Key";
        this.listBox.DisplayMember = "Text";
        this.listBox.DataSource = this._boundList;
        // Attached only after DataSource is assigned.
        this.listBox.ItemCheckedChanged += this.ListBox_CheckedChanged;
        if (this.listBox.Items.Count > 0) {
            SelectFirstNode(dataList);
        }
    }

    private void SelectFirstNode(List<IPropertySourceListItem> dataList) {
        IPropertySourceListItem? selected = null;
        foreach (var item in dataList) {
            // Keeps the first data item, then replaces the choice whenever its Text is empty or
            // orders after the next item's Key.
            if (selected is null || selected.Text.IsNullOrEmpty()
                || selected.Text.CompareTo(item.Key) > 0) {
                selected = item;
            }
        }
        if (selected is not null) {
            this.listBox.SelectedItem = selected;
        }
    }

    private void ListBox_CheckedChanged(object? sender, FlatListBoxCheckChangedEventArgs e) {
        CopyBoundListToValueElement();
    }

    private void CopyBoundListToValueElement() {
        // RemoveAll also drops the attributes, so the k attribute is written back right away.
        this._listValueElement.RemoveAll();
        this._listValueElement.SetAttribute("k", this.PropertyKey);
        // Writes an empty list when every item is checked and EnabledByDefault is set, which
        // InitializeBoundList reads back as all checked.
        if (AllBoundItemsEnabled() && this._boundListDefinition.EnabledByDefault) {
            this.DoPropertyValueChanged();
            return;
        }
        foreach (PropertyControlBoundListItem item in this._boundList) {
            if (item.Enabled) {
                var element = (XmlElement)this._listValueElement
                    .AppendChild(this._listValueElement.OwnerDocument!.CreateElement("item"))!;
                element.SetAttribute("k", item.Key);
            }
        }
        this.DoPropertyValueChanged();
    }

    private bool AllBoundItemsEnabled() {
        foreach (PropertyControlBoundListItem item in this._boundList) {
            if (!item.Enabled) {
                return false;
            }
        }
        return true;
    }

    private void MergeBoundListAndItems(List<IPropertySourceListItem> dataList) {
        foreach (var item in dataList) {
            XmlElement? existingItem = this._listValueElement.SelectSingleNode(
                    "item[@k=" + item.Key.XPathQuotedTerm() + "]") as XmlElement;
            this.AddDataListItemToBoundList(item, existingItem != null);
        }
    }

    private void MakeAllEnabledBoundList(List<IPropertySourceListItem> dataList) {
        foreach (var item in dataList) {
            this.AddDataListItemToBoundList(item, true);
        }
    }

    private void AddDataListItemToBoundList(IPropertySourceListItem item, bool enabled) {
        var tli = new PropertyControlBoundListItem {
            Key = item.Key,
            Text = item.Text,
            ToolTip = item.ToolTip,
            Enabled = enabled,
        };
        this._boundList.Add(tli);
    }

    private XmlElement GetTreeValueElement() {
        if (this._pc.File == null) {
            throw new InitializationException("File");
        } else {
            var valueElement = this._pc.File.GetValueElement(this._pc.ParentElement, this._pd.Key);
            // A missing element is created with an empty value, and File.Changed is restored
            // afterwards so that opening the control does not mark the file as modified.
            if (valueElement == null) {
                var changedPreviously = this._pc.File.Changed;
                valueElement = this._pc.File.SetPropertyValue(this._pc.ParentElement, this._pd.Key, string.Empty);
                this._pc.File.Changed = changedPreviously;
            }
            return valueElement;
        }
    }

    private void ButtonAll_Click(object sender, EventArgs e) {
        this.SetAllItems(true);
    }

    private void ButtonNone_Click(object sender, EventArgs e) {
        this.SetAllItems(false);
    }

    private void SetAllItems(bool enabled) {
        // Counts the items whose state actually flips and raises the change only when at least one
        // did. CopyBoundListToValueElement then rewrites the XML and raises the change again, and
        // Refresh redraws the list.
        int count = 0;
        foreach (PropertyControlBoundListItem item in this._boundList) {
            if (item.Enabled != enabled) {
                item.Enabled = enabled;
                count++;
            }
        }
        if (count > 0) {
            this.DoPropertyValueChanged();
        }
        CopyBoundListToValueElement();
        this.Refresh();
    }
}
