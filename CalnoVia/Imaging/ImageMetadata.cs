/*
 * Reads an image file's author, caption, alt text, date, dimensions and file type through
 * MetadataExtractor, all in the constructor, and exposes them as read-only properties. The file is
 * opened once, its type detected, then every metadata directory is walked in the order the library
 * returns them, with each recognised directory filling or overwriting fields through the Set
 * helpers. Some sources only fill empty fields while others replace them, so final values depend
 * on that order. When no header yields a width or height, the same stream is rewound and decoded
 * with System.Drawing instead.
 */
using System.IO;
using System;
using CalnoVia.Utility;
using MetadataExtractor;
using MetadataExtractor.Formats.Xmp;
using XmpCore;
using System.Collections.Generic;
using CalnoVia.Text;

namespace CalnoVia.Imaging
{
    public sealed class ImageMetadata
    {
        public ImageMetadata(string filePath)
        {
            // Strings start empty rather than null, so SetAuthor can test Author.Length and
            // callers need no null checks.
            AltText = string.Empty;
            Author = string.Empty;
            Caption = string.Empty;
            Height = 0;
            Width = 0;
            FileType = MetadataExtractor.Util.FileType.Unknown;
            FilePath = filePath;

            using (FileStream fileStream = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
            {
                ExtractMetadata(fileStream);

                // If we didn't find the width and height in the metadata, try to use Image.FromStream to
                // determine the width and height of the image.
                if (Width == 0 && Height == 0)
                {
                    // ExtractMetadata has already read from the stream, so it is rewound before
                    // the decoder reads it from the start.
                    fileStream.Seek(0, SeekOrigin.Begin);
                    try
                    {
                        // The two false arguments turn off embedded color management and image
                        // data validation; only Width and Height are read from the result.
                        using (var image = System.Drawing.Image.FromStream(fileStream, false, false))
                        {
                            Width = image.Width;
                            Height = image.Height;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here is only logged: Width and Height stay 0, which
                        // ShouldOptimize in OptimizeImage treats as undetected dimensions.
                        log.Warn("Unable to determine width and height of {0}: {1}", FilePath, ex.Message);
                    }
                }
            }
        }

        public string AltText { get; private set; }
        public string Author { get; private set; }
        public string Caption { get; private set; }

        /// <summary>
        /// Date stays DateTime.MinValue until a source sets it; SetDate and SetXmpCaptionAndDate
        /// use that value to mean no date yet, and DateAssigned is set alongside it.
        /// </summary>
        public DateTime Date { get; private set; }
        public bool DateAssigned { get; private set; }

        public string FilePath { get; private set; }

        public int Height { get; private set; }

        public int Width { get; private set; }

        public MetadataExtractor.Util.FileType FileType {  get; private set; }

        private void ExtractMetadata(Stream stream)
        {
            // An unknown type returns before any directory is read, leaving Width and Height 0 so
            // the constructor's decoding fallback runs.
            FileType = MetadataExtractor.Util.FileTypeDetector.DetectFileType(stream);
            if (FileType == MetadataExtractor.Util.FileType.Unknown)
            {
                return;
            }

            IReadOnlyList<MetadataExtractor.Directory> metadataDirectories = ImageMetadataReader.ReadMetadata(stream);
            foreach (var metadataDirectory in metadataDirectories)
            {
                switch (metadataDirectory.Name)
                {
                    case "Exif IFD0":
                        // Both calls pass replace false, so the WinXP author, tried first, wins
                        // over Artist here, and neither overwrites an author that is already set.
                        SetAuthor(metadataDirectory, ImageMetadata.ExifIfd0TagWinXpAuthor, false);
                        SetAuthor(metadataDirectory, ImageMetadata.ExifIfd0TagNameArtist, false);
                        // SetCaption always overwrites, so the last directory in the list that
                        // carries a caption tag decides the caption.
                        SetCaption(metadataDirectory, ImageMetadata.ExifIfd0TagImageDescription);
                        {
                            // DateTimeOriginal is more accurate on JPEG files
                            MetadataExtractor.Directory? subIfdDir = GetDirectory(metadataDirectories, "Exif SubIFD");
                            if (subIfdDir != null)
                            {
                                // The SubIFD is fetched here directly because the switch has no
                                // case of its own for it.
                                SetDate(subIfdDir, ImageMetadata.ExifSubIfd0TagDateTimeOriginal, false);
                            }

                            // If we still don't have the date then use the date/time that the EXIF data
                            // was last updated.  This may end up being more inaccurate then using
                            // the image's LastWriteTime.
                            SetDate(metadataDirectory, ImageMetadata.ExifIfd0TagImageDateTime, false);
                        }
                        break;

                    case "GIF Header":
                        SetWidth(metadataDirectory, ImageMetadata.GifTagWidth);
                        SetHeight(metadataDirectory, ImageMetadata.GifTagHeight);
                        break;

                    case "IPTC":
                        // IPTC passes replace true, so its author and date override whatever was
                        // set before.
                        SetAuthor(metadataDirectory, ImageMetadata.IptcTagCaptionWriter, true);
                        SetCaption(metadataDirectory, ImageMetadata.IptcTagCaption);
                        SetDate(metadataDirectory, IptcTagDateCreated, true);
                        break;

                    case "JPEG":
                        SetWidth(metadataDirectory, ImageMetadata.JpegTagWidth);
                        SetHeight(metadataDirectory, ImageMetadata.JpegTagHeight);
                        break;

                    case "PNG-IHDR":
                        SetWidth(metadataDirectory, ImageMetadata.PngTagWidth);
                        SetHeight(metadataDirectory, ImageMetadata.PngTagHeight);
                        break;

                    case "XMP":
                        // The cast guards against a directory named XMP that is not an
                        // XmpDirectory; such a directory is skipped.
                        XmpDirectory? xmpDir = metadataDirectory as XmpDirectory;
                        if (xmpDir != null)
                        {
                            SetAltText(xmpDir);
                            // XMP values are not directory tags: caption and date come from the
                            // XMP properties. The caption overwrites an earlier one.
                            SetXmpCaptionAndDate(xmpDir);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the first directory whose name matches by EqualsIgnoreCase, or null when none
        /// does.
        /// </summary>
        private static MetadataExtractor.Directory? GetDirectory(IReadOnlyList<MetadataExtractor.Directory> directories, string name)
        {
            foreach (var directory in directories)
            {
                if (directory.Name.EqualsIgnoreCase(name))
                {
                    return directory;
                }
            }
            return null;
        }

        private void SetAltText(XmpDirectory xmpDirectory)
        {
            // A null XmpMeta leaves AltText unchanged, as do a missing property and any thrown
            // exception, which is only logged.
            IXmpMeta? xmpMeta = xmpDirectory.XmpMeta;
            if (xmpMeta != null)
            {
                try
                {
                    // Reads the x-default alternative of the IPTC Core AltTextAccessibility
                    // language-alternative property.
                    IXmpProperty? altText = xmpMeta.GetLocalizedText(
                        "http://iptc.org/std/Iptc4xmpCore/1.0/xmlns/", "AltTextAccessibility", null, "x-default");
                    if (altText != null)
                    {
                        AltText = altText.Value;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error reading XMP property AltTextAccessibility: " + ex.Message);
                }
            }
        }

        private void SetXmpCaptionAndDate(XmpDirectory xmpDirectory)
        {
            IXmpMeta? xmpMeta = xmpDirectory.XmpMeta;
            if (xmpMeta != null)
            {
                try
                {
                    // Caption changes only when dc:description exists; an empty value still
                    // replaces an earlier caption.
                    IXmpProperty? description = xmpMeta.GetLocalizedText(XmpNamespaceDublinCore, "description", null, "x-default");
                    if (description != null)
                    {
                        Caption = description.Value;
                    }
                    // As with the other sources, an earlier date is kept.
                    if (Date == DateTime.MinValue && xmpMeta.DoesPropertyExist(XmpNamespaceXmp, "CreateDate"))
                    {
                        IXmpDateTime date = xmpMeta.GetPropertyDate(XmpNamespaceXmp, "CreateDate");
                        // Only year, month and day are kept, dropping any time and offset the XMP
                        // value carries.
                        Date = new DateTime(date.Year, date.Month, date.Day);
                        DateAssigned = true;
                    }
                }
                catch (Exception ex)
                {
                    // If an exception comes after the caption was read, that caption is kept, but
                    // this source sets no date.
                    log.Error("Error reading XMP caption or date: " + ex.Message);
                }
            }
        }

        private void SetAuthor(MetadataExtractor.Directory directory, int tagType, bool replace)
        {
            // Because | binds tighter than &&, this reads as: tag present, and either no author
            // yet or a replacement requested.
            if (directory.ContainsTag(tagType) && (Author.Length == 0) | replace)
            {
                // The description decodes the WinXP author's UTF-16 bytes; for text tags it is the
                // text itself.
                Author = directory.GetDescription(tagType) ?? string.Empty;
            }
        }

        private void SetCaption(MetadataExtractor.Directory directory, int tagType)
        {
            if (directory.ContainsTag(tagType))
            {
                // A present tag with a null string value sets Caption to empty, clearing any
                // earlier caption.
                Caption = directory.GetString(tagType) ?? string.Empty;
            }
        }

        private void SetDate(MetadataExtractor.Directory directory, int tagType, bool replace)
        {
            // With replace false, an existing date wins; with replace true, a later source
            // overwrites it.
            if (!replace && Date != DateTime.MinValue)
            {
                return;
            }

            if (directory.ContainsTag(tagType))
            {
                DateTime date;
                if (directory.TryGetDateTime(tagType, out date))
                {
                    // Only the date part is stored; the time of day is dropped.
                    Date = date.Date;
                    DateAssigned = true;
                }
                else
                {
                    string? s = directory.GetString(tagType);
                    if (s != null)
                    {
                        // The string fallback is tried only for 8- or 10-character values; other
                        // lengths leave the date as it was.
                        if (s.Length == 8 || s.Length == 10)
                        {
                            Date = s.GetDate();
                            DateAssigned = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SetHeight and SetWidth leave the field untouched when the tag is absent, so a later
        /// directory without the tag keeps an earlier value.
        /// </summary>
        private void SetHeight(MetadataExtractor.Directory directory, int tagType)
        {
            if (directory.ContainsTag(tagType))
            {
                Height = directory.GetInt32(tagType);
            }
        }

        private void SetWidth(MetadataExtractor.Directory directory, int tagType)
        {
            if (directory.ContainsTag(tagType))
            {
                Width = directory.GetInt32(tagType);
            }
        }

        /// <summary>
        /// Tag ids are per directory, so the same number means different fields in different
        /// directories; for example, 0x0003 is the GIF height but the JPEG width.
        /// </summary>
        private const int IptcTagCaption = 0x0278;
        private const int IptcTagCaptionWriter = 0x027A;
        private const int IptcTagDateCreated = 0x0237;

        private const string XmpNamespaceDublinCore = "http://purl.org/dc/elements/1.1/";
        private const string XmpNamespaceXmp = "http://ns.adobe.com/xap/1.0/";

        private const int ExifIfd0TagImageDateTime = 306;
        private const int ExifIfd0TagNameArtist = 315;
        private const int ExifIfd0TagWinXpAuthor = 40093;
        private const int ExifIfd0TagImageDescription = 270;

        private const int ExifSubIfd0TagDateTimeOriginal = 36867;

        private const int GifTagWidth = 0x0002;
        private const int GifTagHeight = 0x0003;
        private const int JpegTagWidth = 0x0003;
        private const int JpegTagHeight = 0x0001;
        private const int PngTagWidth = 0x0001;
        private const int PngTagHeight = 0x0002;

        private static readonly ILogger log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());
    }
}
