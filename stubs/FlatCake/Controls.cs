// Stand-in for the FlatCake themed-controls library (not served by any package registry):
// the themed controls its callers use, each built on the Windows Forms control it extends.
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using FlatCake.Binding;
using FlatCake.Drawing;
using FlatCake.Interfaces;

namespace FlatCake.Controls
{
    /// <summary>A flat button; Highlight paints it in the accent colour, IconText adds a glyph before the text.</summary>
    public class FlatButton : Button
    {
        private bool _highlight = true;
        private string _iconText = string.Empty;
        private int _iconSize = 16;
        private Padding _iconPadding = new(0, 4, 4, 4);

        public FlatButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderColor = Color.FromArgb(204, 204, 204);
            ApplyColors();
        }

        [DefaultValue(true)]
        public bool Highlight
        {
            get => _highlight;
            set { _highlight = value; ApplyColors(); }
        }

        /// <summary>Hex code point of the icon-font glyph, e.g. "E8E5"; empty for none.</summary>
        [DefaultValue("")]
        public string IconText
        {
            get => _iconText;
            set { _iconText = value ?? string.Empty; UpdateIcon(); }
        }

        [DefaultValue(16)]
        public int IconSize
        {
            get => _iconSize;
            set { _iconSize = value; UpdateIcon(); }
        }

        public Padding IconPadding
        {
            get => _iconPadding;
            set { _iconPadding = value; UpdateIcon(); }
        }

        private void ApplyColors()
        {
            if (_highlight)
            {
                BackColor = Color.FromArgb(0, 120, 212);
                ForeColor = Color.White;
            }
            else
            {
                BackColor = FlatOptions.Options.Mode == FlatMode.Dark ? Color.FromArgb(51, 51, 51) : Color.FromArgb(253, 253, 253);
                ForeColor = Colors.FlatPaint.FormColor.ForeColor(FlatOptions.Options.Mode);
            }
            UpdateIcon();
        }

        private void UpdateIcon()
        {
            Image? old = Image;
            string glyph = Glyphs.FromHex(_iconText);
            if (glyph.Length == 0)
            {
                Image = null;
            }
            else
            {
                Bitmap bitmap = new(_iconSize + _iconPadding.Horizontal, _iconSize + _iconPadding.Vertical);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    Glyphs.Draw(g, glyph, new Rectangle(_iconPadding.Left, _iconPadding.Top, _iconSize, _iconSize), ForeColor, _iconSize);
                }
                Image = bitmap;
                ImageAlign = string.IsNullOrEmpty(Text) ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft;
                TextImageRelation = TextImageRelation.ImageBeforeText;
            }
            old?.Dispose();
        }
    }

    /// <summary>A label in the options' label font; FontCustom or StaticFontSize override it.</summary>
    public class FlatLabel : Label
    {
        private Font? _fontCustom;
        private float _staticFontSize;

        public FlatLabel()
        {
            ForeColor = Colors.FlatPaint.FormColor.ForeColor(FlatOptions.Options.Mode);
            ApplyFont();
        }

        [DefaultValue(null)]
        public Font? FontCustom
        {
            get => _fontCustom;
            set { _fontCustom = value; ApplyFont(); }
        }

        /// <summary>A font size kept whatever the options' label font; 0 follows the options.</summary>
        [DefaultValue(0F)]
        public float StaticFontSize
        {
            get => _staticFontSize;
            set { _staticFontSize = value; ApplyFont(); }
        }

        private void ApplyFont()
        {
            Font label = FlatOptions.Options.LabelFont;
            Font = _fontCustom ?? (_staticFontSize > 0 ? new Font(label.FontFamily, _staticFontSize, label.Style) : label);
        }
    }

    /// <summary>
    /// A check box that raises CheckStateChanged once for each change of its state: Mono's
    /// Checked setter (also used by a click) raises only CheckedChanged.
    /// </summary>
    public class FlatCheckBox : CheckBox
    {
        private CheckState _reportedState = CheckState.Unchecked;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            if (CheckState != _reportedState)
                OnCheckStateChanged(e);
        }

        protected override void OnCheckStateChanged(EventArgs e)
        {
            if (CheckState == _reportedState)
                return;
            _reportedState = CheckState;
            base.OnCheckStateChanged(e);
        }
    }

    public class FlatComboBox : ComboBox
    {
    }

    /// <summary>
    /// A text box in a border: a UserControl holding a borderless TextBox, so it is no
    /// TextBoxBase. TextValidating runs on every change before it is kept; cancelling restores
    /// the previous text.
    /// </summary>
    [DefaultEvent(nameof(TextChanged))]
    public class FlatTextBox : UserControl
    {
        private readonly TextBox _textBox;
        private FlatLabelBorderStyle _borderStyle = FlatLabelBorderStyle.FixedSingle;
        private float _staticFontSize;
        private string _acceptedText = string.Empty;
        private bool _restoring;
        private readonly Label _placeholder;

        public FlatTextBox()
        {
            _placeholder = new Label
            {
                AutoSize = false,
                ForeColor = SystemColors.GrayText,
                BackColor = SystemColors.Window,
                Visible = false,
                Location = new Point(4, 4),
            };
            _textBox = new TextBox
            {
                BorderStyle = System.Windows.Forms.BorderStyle.None,
                Location = new Point(4, 4),
                Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right,
            };
            Padding = new Padding(4);
            BackColor = _textBox.BackColor = SystemColors.Window;
            _textBox.TextChanged += InnerTextChanged;
            _textBox.KeyUp += (_, e) => OnKeyUp(e);
            _textBox.KeyDown += (_, e) => OnKeyDown(e);
            _textBox.KeyPress += (_, e) => OnKeyPress(e);
            _textBox.MouseUp += (_, e) => OnMouseUp(e);
            _textBox.GotFocus += (_, e) => OnGotFocus(e);
            _textBox.LostFocus += (_, e) => OnLostFocus(e);
            _placeholder.Click += (_, _) => _textBox.Focus();
            Controls.Add(_placeholder);
            Controls.Add(_textBox);
            Font = FlatOptions.Options.LabelFont;
            Size = new Size(100, _textBox.Height + Padding.Vertical);
        }

        public event EventHandler<TextValidationEventArgs>? TextValidating;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new event EventHandler? TextChanged
        {
            add => base.TextChanged += value;
            remove => base.TextChanged -= value;
        }

        /// <summary>The inner TextBox, for callers that work on a TextBoxBase.</summary>
        [Browsable(false)]
        public TextBox TextBox => _textBox;

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [AllowNull]
        public override string Text
        {
            get => _textBox.Text;
            set => _textBox.Text = value ?? string.Empty;
        }

        public bool AcceptsReturn { get => _textBox.AcceptsReturn; set => _textBox.AcceptsReturn = value; }
        public bool AcceptsTab { get => _textBox.AcceptsTab; set => _textBox.AcceptsTab = value; }
        public int MaxLength { get => _textBox.MaxLength; set => _textBox.MaxLength = value; }
        public bool ReadOnly { get => _textBox.ReadOnly; set => _textBox.ReadOnly = value; }
        public ScrollBars ScrollBars { get => _textBox.ScrollBars; set => _textBox.ScrollBars = value; }
        public int SelectionStart { get => _textBox.SelectionStart; set => _textBox.SelectionStart = value; }
        public int SelectionLength { get => _textBox.SelectionLength; set => _textBox.SelectionLength = value; }
        public string SelectedText { get => _textBox.SelectedText; set => _textBox.SelectedText = value; }
        public bool UseSystemPasswordChar { get => _textBox.UseSystemPasswordChar; set => _textBox.UseSystemPasswordChar = value; }
        public bool WordWrap { get => _textBox.WordWrap; set => _textBox.WordWrap = value; }

        /// <summary>Shown in grey while the box is empty (a label over the box: net48's TextBox has none).</summary>
        [DefaultValue("")]
        public string PlaceholderText
        {
            get => _placeholder.Text;
            set { _placeholder.Text = value ?? string.Empty; UpdatePlaceholder(); }
        }

        private void UpdatePlaceholder() =>
            _placeholder.Visible = _placeholder.Text.Length > 0 && _textBox.TextLength == 0;

        public bool Multiline
        {
            get => _textBox.Multiline;
            set
            {
                _textBox.Multiline = value;
                _textBox.Anchor = value ? AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom
                    : AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
                LayoutTextBox();
            }
        }

        public new FlatLabelBorderStyle BorderStyle
        {
            get => _borderStyle;
            set { _borderStyle = value; Invalidate(); }
        }

        [DefaultValue(0F)]
        public float StaticFontSize
        {
            get => _staticFontSize;
            set
            {
                _staticFontSize = value;
                if (value > 0)
                    Font = new Font(Font.FontFamily, value, Font.Style);
            }
        }

        public void SelectAll() => _textBox.SelectAll();
        public void Select(int start, int length) => _textBox.Select(start, length);
        public void ScrollToCaret() => _textBox.ScrollToCaret();
        public void Copy() => _textBox.Copy();
        public void Cut() => _textBox.Cut();
        public void Paste() => _textBox.Paste();
        public void Undo() => _textBox.Undo();

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (!_textBox.Focused)
                _textBox.Focus();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            _textBox.Font = _placeholder.Font = Font;
            LayoutTextBox();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            LayoutTextBox();
        }

        public override Size GetPreferredSize(Size proposedSize) =>
            new(Math.Max(Width, MinimumSize.Width), _textBox.Multiline ? Height : _textBox.PreferredHeight + Padding.Vertical);

        private void LayoutTextBox()
        {
            _textBox.Location = new Point(Padding.Left, Padding.Top);
            _textBox.Width = Math.Max(0, ClientSize.Width - Padding.Horizontal);
            _placeholder.Bounds = new Rectangle(_textBox.Location, new Size(_textBox.Width, _textBox.PreferredHeight));
            _placeholder.BringToFront();
            if (_textBox.Multiline)
                _textBox.Height = Math.Max(0, ClientSize.Height - Padding.Vertical);
            else if (AutoSize)
                Height = _textBox.PreferredHeight + Padding.Vertical;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_borderStyle == FlatLabelBorderStyle.FixedSingle)
            {
                using Pen pen = new(Color.FromArgb(204, 204, 204));
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }

        private void InnerTextChanged(object? sender, EventArgs e)
        {
            if (_restoring)
                return;
            TextValidationEventArgs args = new(_textBox.Text);
            TextValidating?.Invoke(this, args);
            if (args.Cancel)
            {
                int caret = Math.Max(0, _textBox.SelectionStart - (_textBox.TextLength - _acceptedText.Length));
                _restoring = true;
                _textBox.Text = _acceptedText;
                _textBox.SelectionStart = Math.Min(caret, _acceptedText.Length);
                _restoring = false;
                return;
            }
            _acceptedText = _textBox.Text;
            UpdatePlaceholder();
            OnTextChanged(EventArgs.Empty);
        }
    }

    /// <summary>
    /// A drop-down list; items may be IImage and then show their image, scaled into
    /// MaximumImageSize (0,0 shows no images).
    /// </summary>
    public class FlatDropDown : ComboBox
    {
        private Size _maximumImageSize = new(16, 16);

        public FlatDropDown()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
            FlatStyle = FlatStyle.Flat;
        }

        public Size MaximumImageSize
        {
            get => _maximumImageSize;
            set { _maximumImageSize = value; Invalidate(); }
        }

        /// <summary>The first item whose text equals text; null when none does.</summary>
        public object? FindItem(string text, bool ignoreCase)
        {
            StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (object item in Items)
            {
                if (string.Equals(GetItemText(item), text, comparison))
                    return item;
            }
            return null;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                object item = Items[e.Index];
                Rectangle textBounds = e.Bounds;
                if (item is IImage { Image: Image image } && _maximumImageSize.Width > 0 && _maximumImageSize.Height > 0)
                {
                    float scale = Math.Min(1f, Math.Min((float)_maximumImageSize.Width / image.Width, (float)_maximumImageSize.Height / image.Height));
                    Size size = new((int)(image.Width * scale), (int)(image.Height * scale));
                    e.Graphics.DrawImage(image, new Rectangle(e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - size.Height) / 2, size.Width, size.Height));
                    textBounds = new Rectangle(e.Bounds.X + _maximumImageSize.Width + 6, e.Bounds.Y, Math.Max(0, e.Bounds.Width - _maximumImageSize.Width - 6), e.Bounds.Height);
                }
                TextRenderer.DrawText(e.Graphics, GetItemText(item), e.Font ?? Font, textBounds, e.ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    public class FlatListBoxCheckChangedEventArgs : EventArgs
    {
        public FlatListBoxCheckChangedEventArgs(int index, object? item, bool isChecked)
        {
            Index = index;
            Item = item;
            Checked = isChecked;
        }

        public int Index { get; }
        public object? Item { get; }
        public bool Checked { get; }
    }

    /// <summary>
    /// A list box; with CheckBoxes each item shows a check box bound to IBoundListItem.Enabled,
    /// toggled by a click on the box or the space key, and ItemCheckedChanged reports the change.
    /// </summary>
    public class FlatListBox : ListBox
    {
        private bool _checkBoxes;
        private readonly ToolTip _toolTip = new();
        private int _toolTipIndex = -1;

        public FlatListBox()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public event EventHandler<FlatListBoxCheckChangedEventArgs>? ItemCheckedChanged;

        [DefaultValue(false)]
        public bool CheckBoxes
        {
            get => _checkBoxes;
            set { _checkBoxes = value; Invalidate(); }
        }

        private int CheckSize => Math.Max(8, ItemHeight - 4);

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            ItemHeight = Math.Max(Font.Height + 4, 18);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                object item = Items[e.Index];
                Rectangle textBounds = e.Bounds;
                if (_checkBoxes)
                {
                    int size = CheckSize;
                    Rectangle box = new(e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - size) / 2, size, size);
                    bool isChecked = item is IBoundListItem bound && bound.Enabled;
                    ControlPaint.DrawCheckBox(e.Graphics, box, (isChecked ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat);
                    textBounds = new Rectangle(box.Right + 4, e.Bounds.Y, Math.Max(0, e.Bounds.Right - box.Right - 4), e.Bounds.Height);
                }
                TextRenderer.DrawText(e.Graphics, GetItemText(item), e.Font ?? Font, textBounds, e.ForeColor,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!_checkBoxes)
                return;
            int index = IndexFromPoint(e.Location);
            if (index < 0 || index >= Items.Count)
                return;
            Rectangle bounds = GetItemRectangle(index);
            if (e.X <= bounds.X + CheckSize + 4)
                ToggleItem(index);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (_checkBoxes && e.KeyCode == Keys.Space && SelectedIndex >= 0)
            {
                ToggleItem(SelectedIndex);
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int index = IndexFromPoint(e.Location);
            if (index == _toolTipIndex)
                return;
            _toolTipIndex = index;
            string tip = index >= 0 && index < Items.Count && Items[index] is IBoundListItem bound ? bound.ToolTip : string.Empty;
            _toolTip.SetToolTip(this, tip);
        }

        /// <summary>Flips the check of the item at index.</summary>
        public void ToggleItem(int index)
        {
            if (Items[index] is not IBoundListItem bound)
                return;
            bound.Enabled = !bound.Enabled;
            Invalidate(GetItemRectangle(index));
            ItemCheckedChanged?.Invoke(this, new FlatListBoxCheckChangedEventArgs(index, bound, bound.Enabled));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _toolTip.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A track bar whose LargeChange and SmallChange are unsigned; MouseWheelBarPartitions sets the wheel step.</summary>
    public class FlatTrackBar : TrackBar
    {
        public FlatTrackBar()
        {
            // Callers give it a transparent background, which TrackBar refuses by default.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            TickStyle = TickStyle.None;
            AutoSize = false;
        }

        public new uint LargeChange
        {
            get => (uint)base.LargeChange;
            set => base.LargeChange = (int)value;
        }

        public new uint SmallChange
        {
            get => (uint)base.SmallChange;
            set => base.SmallChange = (int)value;
        }

        /// <summary>A wheel notch moves the value by the range divided by this; 0 leaves the default step.</summary>
        [DefaultValue(0)]
        public int MouseWheelBarPartitions { get; set; }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (MouseWheelBarPartitions <= 0)
            {
                base.OnMouseWheel(e);
                return;
            }
            int step = Math.Max(1, (Maximum - Minimum) / MouseWheelBarPartitions);
            int notches = e.Delta / SystemInformation.MouseWheelScrollDelta;
            Value = Math.Max(Minimum, Math.Min(Maximum, Value + notches * step));
            if (e is HandledMouseEventArgs handled)
                handled.Handled = true;
        }
    }

    public class DragNodeOverEventArgs : EventArgs
    {
        public DragNodeOverEventArgs(TreeNode node, TreeNode? targetNode, DragDropEffects allowedEffect)
        {
            Node = node;
            TargetNode = targetNode;
            AllowedEffect = allowedEffect;
        }

        /// <summary>The dragged node.</summary>
        public TreeNode Node { get; }

        /// <summary>The node under the pointer; null over white space.</summary>
        public TreeNode? TargetNode { get; }

        /// <summary>Set to DragDropEffects.None to refuse the drop.</summary>
        public DragDropEffects AllowedEffect { get; set; }
    }

    public class NodeMovedEventArgs : EventArgs
    {
        public NodeMovedEventArgs(TreeNode node)
        {
            Node = node;
        }

        public TreeNode Node { get; }
    }

    /// <summary>
    /// A tree view; with Arrange its nodes are dragged to rearrange them: dropped on a node they
    /// become its last child, dropped on white space the last root node. AllowDropNode may refuse
    /// a target; NodeMoved reports each move.
    /// </summary>
    public class FlatTreeView : TreeView
    {
        private bool _arrange;

        public event EventHandler<DragNodeOverEventArgs>? AllowDropNode;
        public event EventHandler<NodeMovedEventArgs>? NodeMoved;

        [DefaultValue(false)]
        public bool Arrange
        {
            get => _arrange;
            set { _arrange = value; AllowDrop = value; }
        }

        [DefaultValue(true)]
        public bool Border
        {
            get => BorderStyle != System.Windows.Forms.BorderStyle.None;
            set => BorderStyle = value ? System.Windows.Forms.BorderStyle.FixedSingle : System.Windows.Forms.BorderStyle.None;
        }

        /// <summary>False keeps a double-click from expanding or collapsing a node.</summary>
        [DefaultValue(true)]
        public bool DoubleClickExpand { get; set; } = true;

        private bool _suppressToggle;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _suppressToggle = !DoubleClickExpand && e.Clicks > 1;
            base.OnMouseDown(e);
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            if (_suppressToggle && e.Action == TreeViewAction.Expand) { e.Cancel = true; _suppressToggle = false; return; }
            base.OnBeforeExpand(e);
        }

        protected override void OnBeforeCollapse(TreeViewCancelEventArgs e)
        {
            if (_suppressToggle && e.Action == TreeViewAction.Collapse) { e.Cancel = true; _suppressToggle = false; return; }
            base.OnBeforeCollapse(e);
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            if (_arrange && e.Item is TreeNode node)
                DoDragDrop(node, DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            if (!_arrange)
                return;
            TreeNode? target = GetNodeAt(PointToClient(new Point(e.X, e.Y)));
            e.Effect = DropEffect(e.Data?.GetData(typeof(TreeNode)) as TreeNode, target);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            if (_arrange)
                e.Effect = e.Data?.GetDataPresent(typeof(TreeNode)) == true ? DragDropEffects.Move : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            if (e.Data?.GetData(typeof(TreeNode)) is TreeNode node)
                MoveNode(node, GetNodeAt(PointToClient(new Point(e.X, e.Y))));
        }

        /// <summary>
        /// Moves node under target (or to the end of the root nodes when target is null), if
        /// AllowDropNode allows it; true when moved.
        /// </summary>
        public bool MoveNode(TreeNode node, TreeNode? target)
        {
            if (!_arrange || DropEffect(node, target) == DragDropEffects.None)
                return false;
            node.Remove();
            if (target == null)
                Nodes.Add(node);
            else
            {
                target.Nodes.Add(node);
                target.Expand();
            }
            SelectedNode = node;
            NodeMoved?.Invoke(this, new NodeMovedEventArgs(node));
            return true;
        }

        private DragDropEffects DropEffect(TreeNode? node, TreeNode? target)
        {
            if (node == null || node.TreeView != this)
                return DragDropEffects.None;
            // A node cannot go into itself or one of its own descendants.
            for (TreeNode? n = target; n != null; n = n.Parent)
            {
                if (n == node)
                    return DragDropEffects.None;
            }
            DragNodeOverEventArgs args = new(node, target, DragDropEffects.Move);
            AllowDropNode?.Invoke(this, args);
            return args.AllowedEffect;
        }
    }

    /// <summary>A picture box drawing a message symbol (i, x, ?, !) or nothing, optionally in a filled circle.</summary>
    public class FlatIcon : PictureBox
    {
        private int _iconSize = 32;
        private FlatIconShape _shape = FlatIconShape.Circle;
        private FlatIconSymbol _symbol = FlatIconSymbol.None;

        public FlatIcon()
        {
            Size = new Size(_iconSize + Padding.Horizontal, _iconSize + Padding.Vertical);
        }

        [DefaultValue(32)]
        public int IconSize
        {
            get => _iconSize;
            set { _iconSize = value; UpdateSize(); }
        }

        public FlatIconShape Shape
        {
            get => _shape;
            set { _shape = value; Invalidate(); }
        }

        public FlatIconSymbol Symbol
        {
            get => _symbol;
            set { _symbol = value; Invalidate(); }
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            UpdateSize();
        }

        private void UpdateSize()
        {
            Size = new Size(_iconSize + Padding.Horizontal, _iconSize + Padding.Vertical);
            Invalidate();
        }

        private Color SymbolColor => _symbol switch
        {
            FlatIconSymbol.Error => Color.FromArgb(196, 43, 28),
            FlatIconSymbol.Exclamation => Color.FromArgb(234, 157, 0),
            FlatIconSymbol.Question => Color.FromArgb(0, 120, 212),
            _ => Color.FromArgb(0, 120, 212),
        };

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (_symbol == FlatIconSymbol.None)
                return;
            Rectangle bounds = new(Padding.Left, Padding.Top, _iconSize, _iconSize);
            Graphics g = pe.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Color textColor = SymbolColor;
            if (_shape == FlatIconShape.Circle)
            {
                using SolidBrush fill = new(SymbolColor);
                g.FillEllipse(fill, bounds);
                textColor = Color.White;
            }
            string text = _symbol switch
            {
                FlatIconSymbol.Error => "\u00D7",
                FlatIconSymbol.Question => "?",
                FlatIconSymbol.Exclamation => "!",
                _ => "i",
            };
            using Font font = new(FontFamily.GenericSansSerif, _iconSize * 0.6f, FontStyle.Bold, GraphicsUnit.Pixel);
            using SolidBrush brush = new(textColor);
            using StringFormat format = new() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            g.DrawString(text, font, brush, bounds, format);
        }
    }
}
