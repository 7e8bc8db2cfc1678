/*
 * Edits a property whose value is an image file path: a read-only text box shows the path, a
 * button opens a file dialog, and a picture box previews the image scaled to fit a maximum size.
 * Setting PropertyValue writes the text box and then FindAndLoadImage resolves relative paths
 * through the context's input-file path. If the file exists it is loaded, and its folder becomes
 * the dialog's next starting directory unless the folder is forced. LoadImage sizes the picture
 * box through ResizePictureBox before assigning a copied bitmap. It then sets the control's height
 * to the picture plus the bottom padding recorded in the constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalnoVia.Properties;
using CalnoVia.Text;

namespace CalnoVia.PropertyControls
{
    public class PropertyControlImage : PropertyControl
    {
        /// <summary>
        /// Gap between the picture box bottom and the control bottom, measured once in the
        /// constructor and reapplied by LoadImage whenever the picture height changes.
        /// </summary>
        private readonly int _bottomRightPadding;
        private readonly string _defaultDirectoryPath;
        private readonly string _fileFilter;
        /// <summary>
        /// When true, choosing or setting a file never moves _lastDirectoryPath, so the dialog
        /// keeps opening in _defaultDirectoryPath.
        /// </summary>
        private readonly bool _forceDirectoryPath;
        private readonly int _maxHeight;
        private readonly int _maxWidth;
        /// <summary>
        /// Starting folder for the file dialog: reset to the default when the value is cleared,
        /// otherwise the folder of the last image found.
        /// </summary>
        private string _lastDirectoryPath;
        private IContainer components;
        private FlatCake.Controls.FlatButton openFileDialogButton;
        private FlatCake.Controls.FlatTextBox textBox1;
        private PictureBox pictureBox1;

        public PropertyControlImage(PropertiesContext pc, PropertyDefinitionImage pd) : base(pc, pd)
        {
            InitializeComponent();
            _defaultDirectoryPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            _forceDirectoryPath = false;

            // -1 means no limit was given, so the picture box's designer size (200x200) becomes
            // the maximum.
            _maxHeight = pd.MaxDisplayHeight == -1 ? pictureBox1.Height : pd.MaxDisplayHeight;
            _maxWidth = pd.MaxDisplayWidth == -1 ? pictureBox1.Width : pd.MaxDisplayWidth;
            ResizeControl();

            _fileFilter = pd.Filter;
            // Only a non-empty folder path replaces My Documents, and only then is the force flag
            // taken from the definition.
            if (!pd.FolderPath.IsNullOrEmpty())
            {
                _defaultDirectoryPath = pd.FolderPath;
                _forceDirectoryPath = pd.ForceFolderPath;
            }

            _lastDirectoryPath = _defaultDirectoryPath;

            // Measured after ResizeControl, which keeps the gap unchanged; with designer sizes
            // this is 250 - (45 + 200) = 5.
            _bottomRightPadding = Height - (pictureBox1.Top + pictureBox1.Height);
            SetNameFromProperty();
        }

        private void ResizeControl()
        {
            // Nothing to resize when the maximum equals the current picture size, as with both
            // limits at -1.
            if (_maxHeight == pictureBox1.Height && _maxWidth == pictureBox1.Width)
            {
                return;
            }

            // Keeping the same gap below the picture makes the control grow or shrink by exactly
            // the picture's height change.
            int padding = Height - (pictureBox1.Top + pictureBox1.Height);
            pictureBox1.Height = _maxHeight;
            pictureBox1.Width = _maxWidth;
            Height = pictureBox1.Top + pictureBox1.Height + padding;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            // Stacks button, path text and picture in one column starting at LabelWidth, each
            // separated by VerticalSpacingPixels.
            openFileDialogButton.Location = new Point(LabelWidth, 0);
            textBox1.Location = new Point(LabelWidth, openFileDialogButton.Top + openFileDialogButton.Height + VerticalSpacingPixels);
            pictureBox1.Location = new Point(LabelWidth, textBox1.Top + textBox1.Height + VerticalSpacingPixels);
            base.OnLayout(e);
        }

        public override string PropertyValue
        {
            get { return textBox1.Text; }
            set
            {
                textBox1.Text = value;
                // Clearing the value removes the preview and restores the default starting folder.
                if (string.IsNullOrEmpty(value))
                {
                    _lastDirectoryPath = _defaultDirectoryPath;
                    pictureBox1.Image = null;
                    return;
                }

                string filepath = FindAndLoadImage();
                // An empty result means no file was found, and the last folder then stays as it
                // was.
                if (!filepath.IsNullOrEmpty() && !_forceDirectoryPath)
                {
                    _lastDirectoryPath = System.IO.Path.GetDirectoryName(filepath);
                }
            }
        }

        public override void RefreshUserInterface()
        {
            SetNameFromProperty();
        }

        protected void SetNameFromProperty()
        {
            openFileDialogButton.Text = _pd.Name + "...";
        }

        private void TextBox1_TextChanged(object sender, EventArgs e)
        {
            DoPropertyValueChanged();
        }

        private void OpenFileDialogButton_Click(object sender, EventArgs e)
        {
            string filter = _fileFilter;
            // A filter beginning with '@' is a name key: the text after '@' is passed to
            // _pc.GetName to get the actual filter string.
            if (filter.StartsWith('@'))
            {
                string tmp = filter.Substring(1);
                filter = _pc.GetName(tmp);
            }
            
            using (OpenFileDialog dialog = new OpenFileDialog
            {
                InitialDirectory = _lastDirectoryPath,
                Filter = filter,
                FilterIndex = 0,
                Multiselect = false
            })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Assigning PropertyValue loads the preview and updates the last folder before
                    // listeners are notified.
                    PropertyValue = dialog.FileName;
                    DoPropertyValueChanged();
                }
            }
        }

        /// <summary>
        /// If the property value is a valid filepath then load it in the picture box and
        /// return its path.
        /// </summary>
        private string FindAndLoadImage()
        {
            string filepath = PropertyValue;
            // Relative paths are resolved through _pc.Paths.InputFile before the existence check.
            if (!System.IO.Path.IsPathRooted(filepath))
            {
                filepath = _pc.Paths.InputFile(filepath);
            }

            if (!string.IsNullOrEmpty(filepath) && System.IO.File.Exists(filepath))
            {
                LoadImage(filepath);
                return filepath;
            }

            pictureBox1.Image = null;
            // For a missing file the control's height shrinks to the picture box top, hiding the
            // preview area.
            Height = pictureBox1.Top;
            return string.Empty;
        }

        private void LoadImage(string imageFilePath)
        {
            // Resets the box to the full maximum size in Normal mode, so an image that already
            // fits is shown unscaled in a max-sized box.
            pictureBox1.Image = null;
            pictureBox1.SizeMode = PictureBoxSizeMode.Normal;
            pictureBox1.Size = new Size(_maxWidth, _maxHeight);
            ResizePictureBox(imageFilePath);
            pictureBox1.Image = GetImageFromFile(imageFilePath);
            Height = pictureBox1.Top + pictureBox1.Height + _bottomRightPadding;
        }

        private static Bitmap GetImageFromFile(string path)
        {
            // Load the image without locking it
            using (Image tempImage = Image.FromFile(path))
            {
                return new Bitmap(tempImage);
            }
        }

        /// <summary>
        /// Shrinks the box along the side that overflows more, keeping the aspect ratio. With max
        /// 200x200, an 800x400 image gives widthDiff 600 &gt;= heightDiff 200 and ratio 4, so the
        /// box becomes 200x100. A 100x500 image takes the height branch with ratio 2.5, giving
        /// 40x200.
        /// </summary>
        private void ResizePictureBox(string imageFilePath)
        {
            using (Image image = Image.FromFile(imageFilePath))
            {
                int width = image.Width;
                int height = image.Height;

                int widthDiff = width - _maxWidth;
                int heightDiff = height - _maxHeight;

                double ratio = 0;

                if (width > _maxWidth && widthDiff >= heightDiff)
                {
                    ratio = GetRatio(width, _maxWidth);
                    width = _maxWidth;
                    height = (int) (height/ratio);
                }
                else if (height > _maxHeight)
                {
                    ratio = GetRatio(height, _maxHeight);
                    height = _maxHeight;
                    width = (int) (width/ratio);
                }

                // A ratio of 0 means the image fits within both limits, so the box keeps the size
                // and mode LoadImage set.
                if (ratio != 0)
                {
                    pictureBox1.Width = width;
                    pictureBox1.Height = height;
                    pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
                }
            }
        }

        /// <summary>
        /// Returns how many times length exceeds maxLength; the other side is divided by it.
        /// </summary>
        private static double GetRatio(int length, int maxLength)
        {
            return (length/(double) maxLength);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            openFileDialogButton = new FlatCake.Controls.FlatButton();
            textBox1 = new FlatCake.Controls.FlatTextBox();
            pictureBox1 = new PictureBox();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            //
            // openFileDialogButton
            //
            openFileDialogButton.AutoSize = true;
            openFileDialogButton.IconPadding = new Padding(0, 4, 0, 4);
            openFileDialogButton.IconText = "E8E5";
            openFileDialogButton.Location = new Point(149, 0);
            openFileDialogButton.MaximumSize = new Size(0, 0);
            openFileDialogButton.MinimumSize = new Size(0, 21);
            openFileDialogButton.Name = "openFileDialogButton";
            openFileDialogButton.Padding = new Padding(3, 1, 3, 1);
            openFileDialogButton.Size = new Size(68, 21);
            openFileDialogButton.TabIndex = 1;
            openFileDialogButton.Text = "openFileDialogButton";
            openFileDialogButton.Click += OpenFileDialogButton_Click;
            //
            // textBox1
            //
            textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBox1.BorderStyle = FlatCake.Drawing.FlatLabelBorderStyle.None;
            textBox1.ReadOnly = true;
            textBox1.Location = new Point(150, 24);
            textBox1.Margin = new Padding(0);
            textBox1.MinimumSize = new Size(200, 18);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(204, 18);
            textBox1.TabIndex = 2;
            //
            // pictureBox1
            //
            pictureBox1.Location = new Point(149, 45);
            pictureBox1.MaximumSize = new Size(400, 400);
            pictureBox1.MinimumSize = new Size(32, 32);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(200, 200);
            pictureBox1.TabIndex = 4;
            pictureBox1.TabStop = false;
            //
            // PropertyControlImage
            //
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.None;
            AutoSize = true;
            Controls.Add(pictureBox1);
            Controls.Add(openFileDialogButton);
            Controls.Add(textBox1);
            Margin = new Padding(0);
            MinimumSize = new Size(350, 32);
            Name = "PropertyControlImage";
            Size = new Size(356, 250);
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
