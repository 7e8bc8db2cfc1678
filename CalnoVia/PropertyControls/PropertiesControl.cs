namespace CalnoVia.PropertyControls;

using CalnoVia.Controls;
using CalnoVia.Properties;
using CalnoVia.WinForms;

/// <summary>
/// Hosts the rows (PropertyControl) of a form's property groups: one page per group, a list of
/// the groups on the left when there is more than one (steps in wizard mode), the page of the
/// current group on the right inside a BorderPanel. Row edits are raised as PropertyValueChanged
/// and handed to every row (PeerPropertyValueChanged), so enabled-dependencies follow them.
/// </summary>
public class PropertiesControl : UserControl {
	private const int kGroupListWidth = 160;
	private readonly PropertiesContext _pc;
	private readonly PropertyDefinitionGroup _formGroup;
	private readonly bool _wizardMode;
	private readonly SplitContainer _split;
	private readonly BorderPanel _borderPanel;
	private readonly ListBox _groupList;
	private readonly StepList _stepList;
	private readonly List<PropertyDefinitionGroup> _groups = [];
	private readonly List<Panel> _pages = [];
	private readonly Dictionary<string, PropertyControl> _rows = [];
	private int _currentGroup = -1;
	// The definitions the glyph icon lists were last built from.
	private static PropertyDefinitions? _iconDefinitions;

	public event EventHandler<PropertyValueChangedEventArgs>? PropertyValueChanged;
	public event EventHandler<int>? GroupChanged;
	public event EventHandler<EventArgs>? EditStateChanged;

	public PropertiesControl(PropertiesContext pc) {
		_pc = pc;
		_formGroup = pc.Definitions.GetGroup(pc.DefinitionsGroupKey);
		_wizardMode = _formGroup.Attributes["wizard"] == "1";

		_split = new SplitContainer {
			Size = new Size(600, 400),
			FixedPanel = FixedPanel.Panel1,
			Panel1MinSize = 50,
		};
		// The group list keeps this width when the form is resized.
		_split.SplitterDistance = kGroupListWidth;
		_split.Dock = DockStyle.Fill;
		_groupList = new ListBox {
			Dock = DockStyle.Fill,
			BorderStyle = BorderStyle.None,
			IntegralHeight = false,
			Font = FlatCake.FlatOptions.Options.LabelFont,
		};
		_groupList.SelectedIndexChanged += GroupList_SelectedIndexChanged;
		_stepList = new StepList {
			Dock = DockStyle.Fill,
			Visible = false,
		};
		_stepList.ItemClicked += StepList_ItemClicked;
		_split.Panel1.Controls.Add(_groupList);
		_split.Panel1.Controls.Add(_stepList);
		_borderPanel = new BorderPanel {
			Dock = DockStyle.Fill,
		};
		_split.Panel2.Controls.Add(_borderPanel);
		Controls.Add(_split);
	}

	/// <summary>
	/// Creates the control for the form's group (pc.DefinitionsGroupKey), fills the form's space
	/// between its menu and its buttons, and makes it the context's PropertiesControl.
	/// </summary>
	public static PropertiesControl AddPropertiesControl(Form form, PropertiesContext pc) {
		// Tree rows show the groups' glyph icons from these lists.
		if (_iconDefinitions != pc.Definitions) {
			PropertyFontIcons.Initialize(pc);
			_iconDefinitions = pc.Definitions;
		}
		PropertiesControl control = new(pc) {
			Dock = DockStyle.Fill,
		};
		form.Controls.Add(control);
		// The fill control is docked last, inside the menu bar and the button panel.
		control.BringToFront();
		pc.PropertiesControl = control;
		return control;
	}

	public int GroupCount => _groups.Count;

	public int CurrentGroup {
		get => _currentGroup;
		set => ShowGroup(value);
	}

	public int SplitterDistance {
		get => _split.SplitterDistance;
		set {
			if (value > 0 && value < _split.Width) {
				_split.SplitterDistance = value;
			}
		}
	}

	/// <summary>
	/// Creates the pages: the form group's own properties (when it has any besides groups), then
	/// one page per member group; shows the first.
	/// </summary>
	public void AddGroups() {
		if (_formGroup.Properties.Any(p => p.Value is not PropertyDefinitionGroup) || _formGroup.Groups.Count == 0) {
			AddGroup(_formGroup);
		}
		foreach (KeyValuePair<string, PropertyDefinitionGroup> group in _formGroup.Groups) {
			AddGroup(group.Value);
		}
		foreach (PropertyControl row in _rows.Values) {
			row.PeerPropertyValueChanged(new PropertyValue(row.PropertyKey, row.PropertyValue));
		}
		_split.Panel1Collapsed = _groups.Count < 2;
		_groupList.Visible = !_wizardMode;
		_stepList.Visible = _wizardMode;
		ShowGroup(0);
	}

	private void AddGroup(PropertyDefinitionGroup group) {
		Panel page = new() {
			Dock = DockStyle.Fill,
			AutoScroll = true,
			Padding = new Padding(group.PanelPadding),
			Visible = false,
		};
		List<PropertyControl> rows = [];
		foreach (KeyValuePair<string, PropertyDefinition> member in group.Properties) {
			PropertyDefinition pd = member.Value;
			if (pd is PropertyDefinitionGroup || pd is PropertyDefinitionHidden) {
				continue;
			}
			PropertyControl row = PropertyControl.Create(_pc, pd);
			row.SetInitialValue(GetStoredValue(pd));
			row.PropertyValueChanged += Row_PropertyValueChanged;
			row.EditStateChanged += Row_EditStateChanged;
			_rows[pd.Key] = row;
			rows.Add(row);
		}
		// A tree alone on its page takes the whole page.
		if (rows.Count == 1 && rows[0] is PropertyControlTree) {
			rows[0].Dock = DockStyle.Fill;
		}
		// Rows docked to the top stack from the last added upwards, so they are added in reverse.
		for (int i = rows.Count - 1; i >= 0; i--) {
			page.Controls.Add(rows[i]);
		}
		_borderPanel.Controls.Add(page);
		_pages.Add(page);
		_groups.Add(group);
		_groupList.Items.Add(group.Name);
		_stepList.Add(group.Name, string.Empty);
	}

	private string GetStoredValue(PropertyDefinition pd) {
		if (_pc.File?.GetValueElement(_pc.ParentElement, pd.Key) is null) {
			return pd.DefaultValue();
		}
		return _pc.File.GetValueString(_pc.ParentElement, pd.Key);
	}

	private void ShowGroup(int index) {
		if (index < 0 || index >= _groups.Count || index == _currentGroup) {
			return;
		}
		_currentGroup = index;
		for (int i = 0; i < _pages.Count; i++) {
			_pages[i].Visible = i == index;
		}
		// The shown group is the context's group, so its dependencies and help key are used.
		_pc.DefinitionsGroupKey = _groups[index].Key;
		if (_groupList.SelectedIndex != index) {
			_groupList.SelectedIndex = index;
		}
		_stepList.SelectedIndex = index;
		GroupChanged?.Invoke(this, index);
	}

	public void NextGroup() => ShowGroup(_currentGroup + 1);

	public void PreviousGroup() => ShowGroup(_currentGroup - 1);

	private void GroupList_SelectedIndexChanged(object? sender, EventArgs e) => ShowGroup(_groupList.SelectedIndex);

	/// <summary>A wizard goes back to an earlier step only.</summary>
	private void StepList_ItemClicked(object? sender, int index) {
		if (index < _currentGroup) {
			ShowGroup(index);
		}
	}

	private void Row_PropertyValueChanged(object? sender, PropertyValueChangedEventArgs e) {
		PropertyValueChanged?.Invoke(sender, e);
		NotifyPeers(e.PropertyValue);
	}

	private void Row_EditStateChanged(object? sender, EventArgs e) => EditStateChanged?.Invoke(sender, e);

	private void NotifyPeers(PropertyValue propertyValue) {
		foreach (PropertyControl row in _rows.Values) {
			row.PeerPropertyValueChanged(propertyValue);
		}
	}

	/// <summary>The value shown in the property's row, else the stored value.</summary>
	public string GetValueString(string key) {
		if (_rows.TryGetValue(key, out PropertyControl? row)) {
			return row.PropertyValue;
		}
		return _pc.Definitions.ContainsKey(key) ? GetStoredValue(_pc.Definitions[key]) : string.Empty;
	}

	/// <summary>The display name of the property's enum value.</summary>
	public string GetValueEnumName(string key) {
		string value = GetValueString(key);
		return _pc.Definitions[key] is PropertyDefinitionEnum enumDefinition ? enumDefinition.GetEnumNameByKey(value) : value;
	}

	public bool GetValueBoolean(string key) => GetValueString(key) == "1";

	public int GetValueIntOrDefault(string key, int defaultValue) =>
		int.TryParse(GetValueString(key), out int value) ? value : defaultValue;

	/// <summary>
	/// Shows value in the property's row and reports it like an edit, so it is written to the
	/// values document and the rows that depend on it follow.
	/// </summary>
	public void SetPropertyValue(string key, string value) {
		object sender = this;
		if (_rows.TryGetValue(key, out PropertyControl? row)) {
			row.SetInitialValue(value);
			sender = row;
		}
		Row_PropertyValueChanged(sender, new PropertyValueChangedEventArgs(key, value));
	}

	protected override void Dispose(bool disposing) {
		if (disposing) {
			foreach (PropertyControl row in _rows.Values) {
				row.PropertyValueChanged -= Row_PropertyValueChanged;
				row.EditStateChanged -= Row_EditStateChanged;
			}
		}
		base.Dispose(disposing);
	}
}
