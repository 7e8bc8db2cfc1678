/*
 * Lists the subfolders of a named parent folder in a dropdown and stores the chosen folder's name
 * as the value. After a choice, it looks inside that folder for an image with the definition's
 * base file name and a .png, .gif or .jpg extension. If one is found, it is shown in a picture box
 * under the dropdown and the control grows to fit. Otherwise the control shrinks to end above the
 * picture. Setting PropertyValue selects the matching item, or clears the selection and hides the
 * picture when nothing matches.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using FlatCake.Controls;
using CalnoVia.Controls;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.PropertyControls;

public partial class PropertyControlFolder : PropertyControl
{
    private readonly PropertyDefinitionFolder _pdFolder;
    /// <summary>
    /// Space left below a shown picture. It is measured from the designer layout and is never less
    /// than 15, so a picture whose bottom meets the control's bottom still gets 15 pixels.
    /// </summary>
    private readonly int _bottomRightPadding;

    private string _folderName;

    public PropertyControlFolder(PropertiesContext pc, PropertyDefinitionFolder pd) : base(pc, pd)
    {
        _pdFolder = pd;

        InitializeComponent();
        CanRestoreDefault = true;

        SetLabelText(label, _pd.Name);

        // This is measured right after InitializeComponent, before any image loading changes the
        // heights.
        _bottomRightPadding = Math.Max(Height - (picture.Top + picture.Height), 15);
        _folderName = string.Empty;

        LoadSubfolders(pc, pd);
    }

    protected override void OnLayout(LayoutEventArgs levent)
    {
        label.MaximumSize = new Size(LabelWidth, 0);
        label.MinimumSize = label.MaximumSize;

        dropbox.Location = new Point(LabelWidth, 0);
        // The picture always sits one VerticalSpacingPixels gap below the dropdown, in line with
        // it after the label.
        picture.Location = new Point(LabelWidth, dropbox.Top + dropbox.Height + VerticalSpacingPixels);
        int controlWidth = ChooseControlWidth(Width - LabelWidth, dropbox.MaximumSize.Width);
        if (dropbox.Width != controlWidth)
        {
            dropbox.Width = controlWidth; ;
        }

        base.OnLayout(levent);
    }


    public override string PropertyValue 
    { 
        get 
        { 
            return _folderName; 
        }
        set
        {
            UpdateValue(value);
        }
    }

    private void UpdateValue(string value)
    {
        // Select the item in the list with our folder name
        if (dropbox.FindItem(value, false) is object item)
        {
            _folderName = value;
            dropbox.SelectedItem = item;
        }
        else
        {
            _folderName = string.Empty;
            dropbox.SelectedIndex = -1;
            UpdatePictureVisibility(false);
        }
    }

    public override void RefreshUserInterface()
    {
        SetLabelText(label, _pd.Name);
    }

    private void ComboBox_SelectedIndexChanged(object? sender, EventArgs e)
    {
        bool foundImage = false;
        // The value is the item's display text, the folder's own name, and not the full path held
        // in its Tag.
        string? newValue = dropbox.GetItemText(dropbox.SelectedItem);

        if (newValue != null)
        {
            this._folderName = newValue;
            foundImage = FindAndLoadImage();
        }

        // even though we show the image, we haven't actually finalized our change
        // to this value yet, do that now
        DoPropertyValueChanged();
        // Visibility is applied after the change is raised. A folder with no matching image hides
        // any picture left from the previous choice.
        UpdatePictureVisibility(foundImage);
    }

    /// <summary>
    /// Returns true only when an image file exists for the current folder and has been loaded into
    /// the picture box.
    /// </summary>
    private bool FindAndLoadImage()
    {
        if (!string.IsNullOrEmpty(_pdFolder.ImageFileName))
        {
            string editingImageFilePath = GetImageFilePath(_pdFolder.ParentFolderName, _pdFolder.ImageFileName);
            if (!string.IsNullOrEmpty(editingImageFilePath))
            {
                picture.Load(editingImageFilePath);
                return true;
            }
        }
        return false;
    }

    private void UpdatePictureVisibility(bool foundImage)
    {
        picture.Visible = foundImage;
        if (!foundImage)
        {
            picture.Image = null;
            // Collapsing to the picture's top makes the control end just below the dropdown and
            // its spacing gap.
            Height = picture.Top;
        }
        else
        {
            Height = picture.Top + picture.Height + _bottomRightPadding;
        }
    }

    private string GetImageFilePath(string parentFolderName, string imageFileName)
    {
        // Extensions are tried in this order and the first existing file wins, so "preview.png" is
        // chosen over "preview.jpg".
        var validExt = new string[] { ".png", ".gif", ".jpg" };
        // The path is the current folder under the parent folder, joined with the base file name.
        // The extension is appended in the loop below.
        string imagePathNoExt = Path.Combine(_pc.FolderSet
            .NewFolderSetForSubFolder(parentFolderName, false).GetSubFolder(_folderName), imageFileName);

        // find an existing file that matches our filter
        foreach (string ext in validExt)
        {
            if (File.Exists(imagePathNoExt + ext))
            {
                return imagePathNoExt + ext;
            }
        }
        return string.Empty;
    }

    private void LoadSubfolders(PropertiesContext propertiesContext, PropertyDefinitionFolder pdFolder)
    {
        loadingProperty = true;
        dropbox.Items.Clear();

        if (pdFolder.AddInherit)
        {
            var item = new ListDataItem("inherit");
            // The tag equals the text, so choosing this entry stores the literal word "inherit".
            item.Tag = item.Text;
            dropbox.Items.Add(item);
        }

        foreach (string folderPath in propertiesContext.FolderSet
            .NewFolderSetForSubFolder(pdFolder.ParentFolderName, false).GetSubFolders(true, ""))
        {
            // The text is the last segment of the path, which is what the value stores. The full
            // path is kept in the Tag.
            var item = new ListDataItem(Path.GetFileName(folderPath))
            {
                Tag = folderPath
            };
            dropbox.Items.Add(item);
        }

        loadingProperty = false;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
