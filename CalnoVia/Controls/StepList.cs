using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalnoVia.Controls;

/// <summary>
/// Vertical list of step boxes, one row per item, scrolled by _topRow so the selected item stays
/// visible. Row height is item height plus leading; the box width leaves ArrowWidth on the right
/// for the selected item's arrow.
/// </summary>
public class StepList : Control
{
    // constants
    protected const int kRowLeadingDefault = 4;

    protected const int kItemHeightDefault = 60;

    protected const int kItemPaddingDefault = 6;

    protected const int kArrowWidthDefault = 20;

    protected const int kBorderWidthDefault = 2;

    protected const HorizontalAlignment kTextAlignmentDefault = HorizontalAlignment.Left;

    // fields
    private int _selectedIndex;
    private int _itemWidth;
    private int _arrowWidth;
    private int _itemHeight;
    private int _rowLeading;
    /// <summary>
    /// Cached ItemHeight + RowLeading; both setters keep it in sync, and it is used as a divisor,
    /// so it must never be zero.
    /// </summary>
    private int _rowHeight;
    /// <summary>
    /// Computed only on resize, so it stays 0 until the first OnSizeChanged and nothing is painted
    /// before then.
    /// </summary>
    private int _visibleRows;
    private int _topRow;
    private HorizontalAlignment _textAlignment;

    // events
    public event EventHandler<int> ItemClicked;

    // constructor/destructor
    public StepList()
    {
        // Set before the property setters run, because ArrowWidth calls SetItemWidth and later
        // code reads Items.Count.
        Items = [];
        _selectedIndex = -1;

        RowLeading = kRowLeadingDefault;
        ItemHeight = kItemHeightDefault;
        ItemPadding = kItemPaddingDefault;
        ArrowWidth = kArrowWidthDefault;
        BorderWidth = kBorderWidthDefault;
        TextAlignment = kTextAlignmentDefault;
        // A clone of the current font, so later changes to the control's Font do not change
        // TitleFont.
        TitleFont = (Font)Font.Clone();

        BorderColor = Color.Blue;
        ItemBackColor = Color.FromArgb(240, 240, 240);
        SelectedItemBackColor = Color.White;
    }

    // public properties
    [DefaultValue(kTextAlignmentDefault)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public HorizontalAlignment TextAlignment
    {
        get => _textAlignment;
        set
        {
            _textAlignment = value;
            Invalidate();
        }
    }

    /// <summary>
    /// The default strings must match the colors set in the constructor, or the designer will
    /// serialize values that are not really changed.
    /// </summary>
    [DefaultValue(typeof(Color), "0, 0, 255")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public Color BorderColor { get; set; }

    [DefaultValue(typeof(Color), "240, 240, 240")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public Color ItemBackColor { get; set; }

    [DefaultValue(typeof(Color), "255, 255, 255")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public Color SelectedItemBackColor { get; set; }

    [RefreshProperties(RefreshProperties.Repaint)]
    public virtual Font TitleFont { get; set; }

    [DefaultValue(kRowLeadingDefault)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public virtual int RowLeading
    {
        get => _rowLeading;
        set
        {
            _rowLeading = value;
            // The visible row count is not recomputed here; it only follows after the next resize.
            _rowHeight = _itemHeight + _rowLeading;
        }
    }

    [DefaultValue(kItemHeightDefault)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public virtual int ItemHeight
    {
        get => _itemHeight;
        set
        {
            _itemHeight = value;
            _rowHeight = _itemHeight + _rowLeading;
        }
    }

    [DefaultValue(kItemPaddingDefault)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public virtual int ItemPadding { get; set; }

    [DefaultValue(kArrowWidthDefault)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public int ArrowWidth
    {
        get => _arrowWidth;
        set
        {
            _arrowWidth = value;
            // The item width depends on both the client width and the arrow width, so both this
            // setter and OnSizeChanged recompute it.
            SetItemWidth();
        }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual int ItemWidth => _itemWidth;

    [DefaultValue(kBorderWidthDefault)]
    [RefreshProperties(RefreshProperties.Repaint)]
    public int BorderWidth { get; set; }

    // public methods
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<StepListItem> Items { get; }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int SelectedIndex
    {
        get => _selectedIndex;
        set => SetSelectedIndex(value);
    }

    /// <summary>
    /// Returns the new item's index. The list is not repainted and the visible rows are not
    /// recomputed.
    /// </summary>
    public int Add(string title, string subTitle)
    {
        StepListItem s = new(this, title, subTitle);
        Items.Add(s);
        return Items.Count - 1;
    }

    /// <summary>
    /// Values above the last index are ignored and leave the selection unchanged; values below -1
    /// are clamped to -1, meaning no selection. With 3 items, 5 is ignored and -7 becomes -1.
    /// </summary>
    protected void SetSelectedIndex(int value)
    {
        // make sure the selected index is valid
        if (value > Items.Count - 1)
            return;

        // unselect the current selected index if valid
        if (_selectedIndex >= 0 && _selectedIndex < Items.Count) Items[_selectedIndex].Selected = false;

        // correct the parameter, set the new index
        if (value < -1)
            value = -1;
        _selectedIndex = value;

        // select the new selected index if valid
        if (_selectedIndex >= 0 && _selectedIndex < Items.Count) Items[_selectedIndex].Selected = true;

        // Scroll first, so the Invalidate below paints the list with the new top row.
        EnsureSelectedVisible();
        Invalidate();
    }

    // overrides

    protected override void OnPaint(PaintEventArgs e)
    {
        List<StepListItem> visibleItems = GetVisibleItems();

        // draw items

        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        using StringFormat stringFormat = StringFormatForAlignment();
        using SolidBrush textBrush = new(ForeColor);

        for (int row = 0; row < visibleItems.Count; row++)
        {
            StepListItem item = visibleItems[row];

            // draw the border and background
            DrawItemBorderAndBackground(e, item, row);

            // compute the rectangle for the content
            RectangleF contentRectangle = GetItemContentRectangle(row);

            // compute the rectangle to draw the sub title
            RectangleF subTitleRectangle = contentRectangle;

            // draw the title using the title font.
            SizeF titleSize = e.Graphics.MeasureString(item.Title, TitleFont, (int)contentRectangle.Width, stringFormat);
            // Drawn into the whole content rectangle; the measured height is what positions the
            // subtitle under it.
            e.Graphics.DrawString(item.Title, TitleFont, textBrush, contentRectangle, stringFormat);

            // draw the subtitle
            // intended to word wrap in the remaining rectangle of the item. This is always drawn using the control's font.
            subTitleRectangle.Y = contentRectangle.Y;

            // move content rectangle down to the next row
            contentRectangle.Y += _rowHeight;

            // move the subtitle rectangle below the title's height.
            subTitleRectangle.Y += titleSize.Height;

            // and finally draw the subtitle text if theres anything left to draw.
            if (subTitleRectangle.Y >= contentRectangle.Y) continue;

            // adjust the height appropriately
            subTitleRectangle.Height = contentRectangle.Height - titleSize.Height;

            // draw it
            e.Graphics.DrawString(item.SubTitle, Font, textBrush, subTitleRectangle, stringFormat);
        }
    }

    private void DrawItemBorderAndBackground(PaintEventArgs e, StepListItem item, int row)
    {
        // get the rectangle of the item to draw the borders/backgrounds
        Rectangle bounds = GetItemBorderRectangle(row);

        // inset the rectangle by half the border width so the border is not clipped
        if (BorderWidth > 1)
        {
            // A pen draws centered on its path, so half the width lies outside the shape. With
            // width 2, the box shrinks 1 pixel on each side.
            int inset = BorderWidth / 2;
            bounds.Inflate(-inset, -inset);
        }

        using Pen borderPen = new(BorderColor, BorderWidth);
        if (item.Selected)
        {
            // draw selected item with an arrow.
            Point[] pts = new Point[5];
            pts[0] = new Point(bounds.X, bounds.Y);
            pts[1] = new Point(bounds.X + bounds.Width, bounds.Y);
            // The tip sits near the control's right edge, reaching into the ArrowWidth strip
            // beyond the box width, vertically centered in the box.
            pts[2] = new Point(bounds.X + ClientRectangle.Width - BorderWidth, bounds.Y + bounds.Height / 2);
            // The -1 keeps the bottom edge inside the row, the same way DrawRectangle's extra
            // pixel falls on the bottom row.
            pts[3] = new Point(bounds.X + bounds.Width, bounds.Y + bounds.Height - 1);
            pts[4] = new Point(bounds.X, bounds.Y + bounds.Height - 1);

            using SolidBrush fillBrush = new(SelectedItemBackColor);
            e.Graphics.FillPolygon(fillBrush, pts);
            e.Graphics.DrawPolygon(borderPen, pts);
        }
        else
        {
            // draw regular items.
            using SolidBrush fillBrush = new(ItemBackColor);
            e.Graphics.FillRectangle(fillBrush, bounds);
            e.Graphics.DrawRectangle(borderPen, bounds);
        }
    }

    /// <summary>
    /// Items from _topRow on, at most _visibleRows of them; fewer when the list ends first.
    /// </summary>
    private List<StepListItem> GetVisibleItems()
    {
        List<StepListItem> items = new(_visibleRows);

        // if we have items to display then iterate through the visible rows and add that item to the visibleItems List
        for (int visibleRow = 0; visibleRow < _visibleRows; visibleRow++)
        {
            // compute what item to draw.
            int rowToDisplay = visibleRow + _topRow;

            if (rowToDisplay < Items.Count)
            {
                items.Add(Items[rowToDisplay]);
            }
            else
            {
                // we have reached the end of the display list of items, return what we've got.
                return items;
            }
        }

        return items;
    }

    private Rectangle GetItemBorderRectangle(int row)
    {
        // returns a rectangle for the border/background of the item
        return new Rectangle(ClientRectangle.X, ClientRectangle.Y + _rowHeight * row, ItemWidth, ItemHeight);
    }

    private RectangleF GetItemContentRectangle(int row)
    {
        // returns a rectangular for the content of the item.
        return new RectangleF(ClientRectangle.X + ItemPadding, ClientRectangle.Y + _rowHeight * row + ItemPadding,
            ItemWidth - ItemPadding * 2, ItemHeight - ItemPadding * 2);
    }

    private static StringAlignment TranslateAlignment(HorizontalAlignment align)
    {
        if (align == HorizontalAlignment.Left)
            return StringAlignment.Near;
        if (align == HorizontalAlignment.Right)
            return StringAlignment.Far;

        return StringAlignment.Center;
    }

    private static readonly ContentAlignment _anyBottom =
        ContentAlignment.BottomCenter | ContentAlignment.BottomLeft |
        ContentAlignment.BottomRight;

    private static readonly ContentAlignment _anyMiddle =
        ContentAlignment.MiddleCenter | ContentAlignment.MiddleLeft |
        ContentAlignment.MiddleRight;

    private StringAlignment TranslateLineAlignment(ContentAlignment align)
    {
        if ((align & _anyBottom) != 0)
            return StringAlignment.Far;

        if ((align & _anyMiddle) != 0)
            return StringAlignment.Center;

        return StringAlignment.Near;
    }

    private StringFormat StringFormatForAlignment() =>
        new() { Alignment = TranslateAlignment(_textAlignment), LineAlignment = StringAlignment.Near };

    protected override void OnPaintBackground(PaintEventArgs pevent)
    {
        base.OnPaintBackground(pevent);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
        // calculate number of visible rows
        _visibleRows = ClientRectangle.Height / _rowHeight;
        // At least one row counts as visible even when the control is shorter than a row, so the
        // selected item can still be scrolled into view.
        if (_visibleRows == 0)
            _visibleRows = 1;
        // Pull the top row back so no empty rows show at the bottom. The result can go negative
        // when there are fewer items than rows, and the next line clamps it to 0.
        if (_topRow + _visibleRows > Items.Count)
            _topRow = Items.Count - _visibleRows;
        _topRow = Math.Max(_topRow, 0);

        SetItemWidth();
        // Scroll after the row count changes, so a shrink does not leave the selected item out of
        // view.
        EnsureSelectedVisible();

        Invalidate();
        base.OnSizeChanged(e);
    }

    /// <summary>
    /// Can go negative when the control is narrower than the arrow width.
    /// </summary>
    private void SetItemWidth() => _itemWidth = ClientRectangle.Width - _arrowWidth;

    private void EnsureSelectedVisible()
    {
        // scroll to the selected item if it's not visible
        if (_selectedIndex > -1 && _selectedIndex < _topRow)
        {
            _topRow = _selectedIndex;
        }
        else if (_selectedIndex > _topRow + _visibleRows - 1)
        {
            // Puts the selected item on the last visible row. With 4 rows and selection 9, the top
            // row becomes 6.
            _topRow = _selectedIndex - _visibleRows + 1;
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        Cursor oldCursor = Cursor;
        Cursor newCursor = Cursor;
        // set the cursor to either a hand or the arrow depending on the region
        int item = GetItemIndexFromLocation(e.Location);
        if (item != -1)
        {
            if (IsClickableItem(item))
                newCursor = Cursors.Hand;
            else
                newCursor = Cursors.Default;
        }
        else
        {
            newCursor = Cursors.Default;
        }

        // Assign only on change, to avoid resetting the cursor on every mouse move.
        if (newCursor != oldCursor)
            Cursor = newCursor;
    }

    protected override void OnMouseClick(MouseEventArgs e)
    {
        // find the item that we clicked on
        int item = GetItemIndexFromLocation(e.Location);

        // Raised for any item under the pointer, not only clickable ones; the handler decides
        // whether to navigate.
        if (item != -1) ItemClicked?.Invoke(this, item);
    }

    /// <summary>
    /// Only earlier steps count as clickable; this sets the hand cursor.
    /// </summary>
    private bool IsClickableItem(int index) =>
        // only navigation to all previous steps
        index < _selectedIndex;

    private int GetItemIndexFromLocation(Point location)
    {
        // Integer division maps Y to a row. A point in the leading gap gives the row above it, and
        // the border rectangle test rejects it.
        int row = location.Y / _rowHeight;

        // make sure were over an item and not it's spacing
        if (GetItemBorderRectangle(row).Contains(location.X, location.Y))
        {
            // check that were under the visible area and actually over an item.
            if (row > _visibleRows - 1) return -1;
            // The row is relative to the visible area; adding _topRow turns it into an index into
            // Items.
            row += _topRow;
            if (row < Items.Count)
                return row;
        }

        return -1;
    }
}
