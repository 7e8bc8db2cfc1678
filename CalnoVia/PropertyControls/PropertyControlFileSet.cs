/*
 * Fills a dropdown with the files of one extension found in a named subfolder of the context's
 * folder set. Each file is shown under a title made by a filename handler loaded by name,
 * optionally with the file itself drawn as a thumbnail. Each item's Tag holds the value to store,
 * the file name with or without its extension. Choosing an item copies that tag into the value and
 * raises the change. Setting PropertyValue does not write the value directly; it only selects a
 * matching item. Thumbnails are disposed along with the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FlatCake.Controls;
using CalnoVia.Controls;
using CalnoVia.Properties;
using CalnoVia.Text;
using CalnoVia.Utility;

namespace CalnoVia.PropertyControls;

public partial class PropertyControlFileSet : PropertyControl
{
    /// <summary>
    /// Extra pixels added to the image height when the dropdown is resized for thumbnails; a
    /// 32-pixel image gives a 36-pixel dropdown.
    /// </summary>
    private const int kHeightPadding = 4;

    private string _fileName;

    private readonly IPropertyFilenameHandler _nameHandler;
    private readonly int _imageHeight;
    private readonly bool _includeExtension;

    public PropertyControlFileSet(PropertiesContext pc, PropertyDefinitionFileSet pd) : base(pc, pd)
    {
        InitializeComponent();
        CanRestoreDefault = true;

        SetLabelText(label, _pd.Name);

        _fileName = string.Empty;

        // The handler's Transform turns each file path into its shown title, and a path that
        // yields an empty title is left out of the list.
        _nameHandler = HandlerLoader<IPropertyFilenameHandler>.GetHandler(pd.NameHandlerName);

        this._includeExtension = pd.IncludeExtension;

        this._imageHeight = pd.ImageHeight;
        dropdown.MaximumImageSize = new Size(_imageHeight, _imageHeight);

        LoadFiles(pc, pd);
        if (_imageHeight > 0)
        {
            // The gap between the control and the dropdown is kept so the control grows by the
            // same amount as the dropdown. For example, with both at 30 and a 48-pixel image, the
            // dropdown becomes 52 and the control 52. AutoSize is turned off first so the new
            // height is kept, and the minimum height is raised so later layout cannot shrink it.
            int additionalHeight = Height - dropdown.Height;
            dropdown.AutoSize = false;
            dropdown.Height = _imageHeight + kHeightPadding;
            Height = dropdown.Height + additionalHeight;
            dropdown.MinimumSize = new Size(dropdown.MinimumSize.Width, dropdown.Height);
        }
    }

    protected override void OnLayout(LayoutEventArgs levent)
    {
        label.MaximumSize = new Size(LabelWidth, 0);
        label.MinimumSize = label.MaximumSize;

        dropdown.Location = new Point(LabelWidth, 0);
        // The width is the space to the right of the label, limited by the dropdown's maximum
        // width. It is assigned only when it differs, so an unchanged width causes no resize.
        int controlWidth = ChooseControlWidth(Width - LabelWidth, dropdown.MaximumSize.Width);
        if (dropdown.Width != controlWidth)
        {
            dropdown.Width = controlWidth;
        }

        base.OnLayout(levent);
    }

    public override string PropertyValue
    {
        get
        {
            return _fileName;
        }
        set
        {
            // Select the item in the list with our file name
            foreach (object obj in dropdown.Items)
            {
                // The tag is compared without regard to case. The loop does not stop at a match,
                // so if several items match, the last one stays selected. With no match, the
                // selection and the stored value are left as they were.
                if (obj is ListDataItem listDataItem 
                    && listDataItem.Tag is string tag 
                    && tag.EqualsIgnoreCase(value))
                {
                    dropdown.SelectedItem = listDataItem;
                }
            }
        }
    }

    public override void RefreshUserInterface()
    {
        SetLabelText(label, _pd.Name);
    }

    private void ComboBox_SelectedIndexChanged(object? sender, EventArgs e)
    {
        // An item without a string Tag leaves the value unchanged and raises no change.
        if (dropdown.SelectedItem is ListDataItem listDataItem
            && listDataItem.Tag is string tag)
        {
            _fileName = tag;

            DoPropertyValueChanged();
        }
    }

    private void LoadFiles(PropertiesContext propertiesContext, PropertyDefinitionFileSet pdFileSet)
    {
        // The flag stays true while the list is cleared and rebuilt, and is reset at the end.
        loadingProperty = true;
        dropdown.Items.Clear();

        // The optional "inherit" entry comes first, and its tag stores that literal word as the
        // value.
        if (pdFileSet.AddInherit)
        {
            var item = new ListDataItem("inherit")
            {
                Tag = "inherit"
            };

            dropdown.Items.Add(item);
        }

        foreach (string filePath in propertiesContext.FolderSet
            .NewFolderSetForSubFolder(pdFileSet.ParentFolderName, false).GetFilePathsByExtension(pdFileSet.Extension))
        {
            string fileTitle = _nameHandler.Transform(filePath);
            if (!string.IsNullOrEmpty(fileTitle))
            {
                var item = new ListDataItem(fileTitle);
                if (_imageHeight > 0)
                {
                    item.Image = GetImage(filePath);
                }

                // For a file "blue.png", the tag is "blue.png" with the extension included and
                // "blue" without it.
                if (_includeExtension)
                {
                    item.Tag = System.IO.Path.GetFileName(filePath);
                }
                else
                {
                    item.Tag = System.IO.Path.GetFileNameWithoutExtension(filePath);
                }

                dropdown.Items.Add(item);
            }
        }

        loadingProperty = false;
    }

    private static Bitmap GetImage(string filepath)
    {
        // The file is read into a temporary bitmap that is disposed when the block ends, and only
        // a copy is kept. This way the list item does not hold the image file open.
        using (var image = new Bitmap(filepath))
        {
            return new Bitmap(image);
        }
    }

    // a 'dispose' to handle the images
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        // Each list item owns its thumbnail, so the images are disposed here along with the
        // control.
        if (disposing)
        {
            foreach (object obj in dropdown.Items)
            {
                if (obj is ListDataItem item)
                {
                    item.Image?.Dispose();
                }
            }
        }
        base.Dispose(disposing);
    }
}
