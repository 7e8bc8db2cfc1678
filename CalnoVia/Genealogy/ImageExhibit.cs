namespace CalnoVia.Genealogy
{
    using System;
    using System.Drawing;
    using CalnoVia.Html;
    using CalnoVia.Imaging;
    using CalnoVia.Text;
    using CalnoVia.Utility;

    /// <summary>
    /// Image exhibit.
    /// </summary>
    public sealed class ImageExhibit : Exhibit
    {
        #region Private Fields
        /// <summary>
        /// One logger is shared by every ImageExhibit instance.
        /// </summary>
        private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());

        private string _caption;
        private Rectangle _cropArea;
        private int _height;
        private int _width;
        #endregion // Private Fields

        /// <summary>
        /// Instantiates a new instance of the <see cref="ImageExhibit"/> class.
        /// </summary>
        public ImageExhibit()
            : base(ExhibitType.Image)
        {
            // Both start empty rather than null. This lets Caption and ToString test string length
            // without a null check.
            AltText = string.Empty;
            _caption = string.Empty;
        }

        /// <summary>
        /// Gets or sets the optional alt text for the image.
        /// </summary>
        /// <value>Alt text.</value>
        public string AltText { get; set; }

        /// <summary>
        /// Gets a value indicating whether the image is cropped.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the image is cropped; otherwise <c>false</c>.
        /// </returns>
        public bool IsCropped { get; private set; }

        /// <summary>
        /// Gets the file path of the cropped image.
        /// </summary>
        /// <value>File path to generate and use for a cropped image file.</value>
        public string CroppedFileName
        {
            get
            {
                // The name is derived from the crop values, so different crops of the same file
                // get different names.
                if (IsCropped)
                {
                    string extension = System.IO.Path.GetExtension(FilePath);
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(FilePath);

                    // Each value is zero-padded to five digits. For example, "photo.jpg" cropped
                    // at X=20, Y=10, Width=20, Height=10 becomes
                    // "photo-00020-00010-00020-00010.jpg".
                    return $"{fileName}-{CropArea.X:d5}-{CropArea.Y:d5}-{CropArea.Width:d5}-{CropArea.Height:d5}{extension}";
                }

                // An image that is not cropped has no separate crop file, so it returns an empty
                // name.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets an optional image map for the image.
        /// </summary>
        /// <value><see cref="HtmlImageMap"/>.</value>
        public HtmlImageMap Map { get; set; }

        /// <summary>
        /// Gets the caption for the image.
        /// </summary>
        /// <param name="captionPreference">
        /// Preference order for returning caption.
        /// </param>
        /// <returns>Image caption.</returns>
        public string Caption(ImageCaptionPreference captionPreference)
        {
            // The file's metadata may supply _caption and Title, so it has to be loaded before
            // either is chosen.
            if (_loadNeeded)
            {
                Load();
            }

            // A cropped image always puts the exhibit title before the caption read from the file.
            if (IsCropped && captionPreference == ImageCaptionPreference.FavorImageFile)
            {
                captionPreference = ImageCaptionPreference.FavorExhibit;
            }

            switch (captionPreference)
            {
                case ImageCaptionPreference.FavorExhibit:
                    // If both the title and the caption are empty, the method falls through to an
                    // empty string.
                    if (!string.IsNullOrEmpty(Title))
                    {
                        return Title;
                    }

                    if (!string.IsNullOrEmpty(_caption))
                    {
                        return _caption;
                    }

                    break;
                case ImageCaptionPreference.FavorImageFile:
                    if (!string.IsNullOrEmpty(_caption))
                    {
                        return _caption;
                    }

                    if (!string.IsNullOrEmpty(Title))
                    {
                        return Title;
                    }

                    break;
                case ImageCaptionPreference.CaptionOnly:
                    // With CaptionOnly, the title is never used.
                    if (!string.IsNullOrEmpty(_caption))
                    {
                        return _caption;
                    }

                    break;
                default:
                    break;
            }

            return string.Empty;
        }

        /// <summary>
        /// Determines whether the image file exists.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the image file exists; otherwise <c>false</c>.
        /// </returns>
        public bool FileExists()
        {
            return !FilePath.IsNullOrEmpty() && System.IO.File.Exists(FilePath);
        }

        /// <summary>
        /// Sets the default caption, used if the image file has no caption.
        /// </summary>
        /// <param name="value">Caption to set if there is no caption.</param>
        public void SetDefaultCaption(string value)
        {
            // A caption that is already set, whether from the file or an earlier call, is never
            // replaced here.
            if (string.IsNullOrEmpty(_caption))
            {
                _caption = value;
            }
        }

        /// <summary>
        /// Gets or sets the date of the image.
        /// </summary>
        /// <value>
        /// <see cref="GenDateRange"/>
        /// </value>
        public override GenDateRange Date
        {
            get
            {
                // Load can replace _date with a date from the metadata or the file name, so it has
                // to run before the value is read.
                if (_loadNeeded)
                {
                    Load();
                }

                return _date;
            }

            // Setting the date does not clear _loadNeeded. A later Load can still overwrite this
            // value.
            set => _date = value;
        }

        /// <summary>
        /// Gets the height of the cropped image.
        /// </summary>
        /// <value>Number of pixels high the cropped image is (zero if not cropped).</value>
        public int CroppedHeight
        {
            get
            {
                if (!IsCropped)
                {
                    return 0;
                }

                // This is the inclusive pixel height that ParseCropIndices stored.
                return _cropArea.Height;
            }
        }

        /// <summary>
        /// Gets the width of the cropped image.
        /// </summary>
        /// <value>Number of pixels wide the cropped image is (zero if not cropped).</value>
        public int CroppedWidth
        {
            get
            {
                if (!IsCropped)
                {
                    return 0;
                }

                return _cropArea.Width;
            }
        }

        /// <summary>
        /// Gets the cropped area in pixels.
        /// </summary>
        /// <value><see cref="Rectangle"/>.</value>
        public Rectangle CropArea => _cropArea;

        /// <summary>
        /// Returns the height of the image, either as read from the image file or
        /// the height of the cropped area.
        /// </summary>
        /// <returns>The image height, whether to cropped dimensions or uncropped.</returns>
        public int Height()
        {
            // Load fills _height from the file, so it must run before the stored height is read.
            if (_loadNeeded)
            {
                Load();
            }

            if (!IsCropped)
            {
                return _height;
            }

            return CroppedHeight;
        }

        /// <summary>
        /// Sets the width and height of the image (in pixels).
        /// </summary>
        /// <param name="width">Width of image in pixels.</param>
        /// <param name="height">Height of image in pixels.</param>
        public void UpdateDimensions(int width, int height)
        {
            // Loading first means a pending Load cannot later overwrite these values with the
            // file's dimensions.
            if (_loadNeeded)
            {
                Load();
            }

            // These are the uncropped dimensions. When IsCropped is true, Height and Width still
            // return the crop size.
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Returns the width of the image, either as read from the image file or
        /// the width of the cropped area.
        /// </summary>
        /// <returns>The image width, whether to cropped dimensions or uncropped.</returns>
        public int Width()
        {
            if (_loadNeeded)
            {
                Load();
            }

            if (!IsCropped)
            {
                return _width;
            }

            return CroppedWidth;
        }

        /// <summary>
        /// Parses the 4 crop indices: top, left, bottom and right.
        /// </summary>
        /// <param name="topLeftBottomRight">Top, left, bottom and right.</param>
        public void ParseCropIndices(ReadOnlySpan<char> topLeftBottomRight)
        {
            // An empty value leaves both the crop and IsCropped unchanged.
            if (topLeftBottomRight.Length == 0)
            {
                return;
            }

            (int top, int index) = ParseNextInt(topLeftBottomRight, 0);
            (int left, index) = ParseNextInt(topLeftBottomRight, index);
            (int bottom, index) = ParseNextInt(topLeftBottomRight, index);
            (int right, index) = ParseNextInt(topLeftBottomRight, index);

            // Any missing number parses as 0. A crop is applied only when bottom is greater than
            // top and right is greater than left; otherwise the input is ignored.
            if (top < bottom && left < right)
            {
                // Bottom and right are inclusive. For example, top=10, left=20, bottom=19 and
                // right=39 give a rectangle of 20 x 10 pixels at (20, 10).
                _cropArea = new Rectangle(left, top, 1 + right - left, 1 + bottom - top);
                IsCropped = true;
            }
        }

        private (int Result, int Index) ParseNextInt(ReadOnlySpan<char> s, int index)
        {
            // Any characters that are not digits are skipped as separators. Because of this, a
            // sign is dropped and every value is zero or more.
            while (index < s.Length && !char.IsAsciiDigit(s[index]))
            {
                ++index;
            }

            int result = 0;
            while (index < s.Length && char.IsAsciiDigit(s[index]))
            {
                // ASCII digits '0' to '9' are 0x30 to 0x39, so masking with 0xf gives their
                // numeric value.
                result = (10 * result) + (s[index] & 0xf);
                ++index;
            }

            // The returned index points just past the digits, which is where the next call starts.
            return (result, index);
        }

        /// <summary>
        /// Loads relevant information about the exhibit (like image file metadata) when requested.
        /// </summary>
        protected override void Load()
        {
            // The flag is cleared first, so a missing file or a failed read is never retried. It
            // also stops the accessors from starting Load again.
            _loadNeeded = false;
            if (!System.IO.File.Exists(FilePath))
            {
                log.Warn("File not found loading exhibit file \"{0}\"", FilePath);
                return;
            }

            string fName = System.IO.Path.GetFileName(FilePath);
            try
            {
                var info = new ImageMetadata(FilePath);
                AltText = info.AltText;
                Author = info.Author;
                // An empty file caption keeps any caption already set, including one from
                // SetDefaultCaption.
                if (!string.IsNullOrEmpty(info.Caption))
                {
                    _caption = info.Caption;
                }

                if (info.DateAssigned)
                {
                    _date = new GenDateRange(info.Date);
                }

                // Any metadata read failure lands in the catch block. The fields already assigned
                // keep their new values.
                _height = info.Height;
                _width = info.Width;
                log.Info("{0} metadata: {1}x{2}, date='{3}', author='{4}' caption='{5}'", fName, _width.ToString(), _height.ToString(), _date.Format(), Author, info.Caption);

                // A date parsed from the file name takes priority over the metadata date.
                if (GenDateRange.TryGetDate(fName, out GenDateRange fileDate))
                {
                    _date = fileDate;
                }
            }
            catch (Exception ex)
            {
                log.Error("Unable to load image meta data for '{0}': {1}", FilePath, ex.Message);
            }
        }

        /// <summary>
        /// Returns the image as an <see cref="HtmlImage"/> value.
        /// </summary>
        /// <param name="captionPreference">
        /// The caption preference: favor image file caption or
        /// favor exhibit title.
        /// </param>
        /// <returns><see cref="HtmlImage"/> equivalent to this exhibit.</returns>
        public HtmlImage ToHtmlImage(ImageCaptionPreference captionPreference)
        {
            // Height and Width give the cropped size when a crop is set. Caption can trigger Load,
            // so it comes before AltText, which Load fills.
            return new HtmlImage()
            {
                Caption = Caption(captionPreference),
                AltAttribute = AltText,
                Height = Height(),
                Map = Map,
                Note = Note,
                Width = Width(),
                ContainerClass = "gs-img",
                ScaleClass = "gs-img-scale",
                CaptionClass = "gs-caption",
            };
        }

        /// <summary>
        /// Returns a string representation of this exhibit.
        /// </summary>
        /// <returns>This <see cref="ImageExhibit"/>.</returns>
        public override string ToString()
        {
            string result = base.ToString();

            if (Map != null)
            {
                result += ", Has Image Map";
            }

            if (IsCropped)
            {
                result += $", Crop={_cropArea}";
            }

            // The size line is shown only after dimensions or a caption are known.
            if (_width != 0 || _caption?.Length > 0)
            {
                result += $"{Environment.NewLine}    Size={_width}x{_height}, Caption='{_caption}'";
            }

            return result;
        }

        /// <summary>
        /// Determines whether this image exhibit is the same as another.
        /// </summary>
        /// <param name="other">Image exhibit to evaluate.</param>
        /// <returns>
        /// <c>true</c> if this exhibit is the same as the other; otherwise <c>false</c>.
        /// </returns>
        public override bool SameAs(Exhibit other)
        {
            // An image exhibit can only be the same as another image exhibit. Beyond that,
            // base.SameAs decides.
            return
                other is ImageExhibit img
                && base.SameAs(img);
        }

        #region Static methods
        /// <summary>
        /// Gets the image caption preference enumeration from a string value.
        /// </summary>
        /// <param name="key">The preference key: "favor-image-file" or "favor-exhibit".</param>
        /// <returns>
        /// <see cref="ImageCaptionPreference.FavorExhibit"/>
        /// when key == <c>"favor-exhibit"</c>; otherwise
        /// <see cref="ImageCaptionPreference.FavorImageFile"/>.
        /// </returns>
        public static ImageCaptionPreference GetCaptionPreferenceFromKey(string key)
        {
            // Any key other than "favor-exhibit", in any letter case, selects FavorImageFile.
            return
                key.EqualsIgnoreCase("favor-exhibit")
                ? ImageCaptionPreference.FavorExhibit
                : ImageCaptionPreference.FavorImageFile;
        }
        #endregion // Static methods
    }
}
