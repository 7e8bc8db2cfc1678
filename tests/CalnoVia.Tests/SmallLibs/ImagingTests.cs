/*
 * Builds real image files in a fresh temporary folder and checks the imaging helpers by reading
 * their output back with ImageMetadata. MakeImage writes a bitmap that is the same on every run.
 * For the metadata test, InsertApp1 splices in either an EXIF block from Exif or an XMP packet, so
 * the reader meets tags the test chose. The optimize, thumbnail and crop tests compare reported
 * and read-back sizes and file types. Each test ends by deleting its folder recursively.
 */
using System.Drawing;
using System.Drawing.Imaging;
using CalnoVia.Imaging;
using Xunit;

namespace CalnoVia.Tests.SmallLibs;

public class ImagingTests
{
    private static string NewFolder()
    {
        // The GUID in "N" format (32 hex digits, no hyphens) gives each call its own folder, so
        // files from different tests never meet.
        string folder = Path.Combine(Path.GetTempPath(), "imaging-" + Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>Saves a noisy width x height image, so JPEG quality changes its length.</summary>
    private static string MakeImage(string path, int width, int height, ImageFormat format)
    {
        // The fixed seed makes every run draw the same pixels, so file lengths and quality steps
        // repeat from run to run.
        var random = new Random(1);
        using var bitmap = new Bitmap(width, height);
        for (int y = 0; y < height; y++)
            for (int x = 0; x < width; x++)
                bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), (x * 255) / width, random.Next(256)));
        bitmap.Save(path, format);
        return path;
    }

    /// <summary>Puts an APP1 segment (EXIF or XMP) right after the JPEG start marker.</summary>
    private static void InsertApp1(string path, byte[] payload)
    {
        byte[] jpeg = File.ReadAllBytes(path);
        // A JPEG segment length counts its own two length bytes but not the FF E1 marker, and it
        // is stored big-endian, so the payload must stay at or below 65533 bytes.
        int length = payload.Length + 2;
        byte[] segment = [0xFF, 0xE1, (byte)(length >> 8), (byte)length, .. payload];
        // The first two bytes are the FF D8 start-of-image marker, so the new segment goes right
        // after it, ahead of every existing segment.
        File.WriteAllBytes(path, [.. jpeg.Take(2), .. segment, .. jpeg.Skip(2)]);
    }

    /// <summary>A little-endian EXIF block with one IFD0 holding (tag, type, bytes) entries.</summary>
    private static byte[] Exif(params (ushort Tag, ushort Type, byte[] Value)[] entries)
    {
        var data = new List<byte>();
        var ifd = new List<byte>();
        void U16(List<byte> b, int v) { b.Add((byte)v); b.Add((byte)(v >> 8)); }
        void U32(List<byte> b, int v) { U16(b, v & 0xFFFF); U16(b, v >> 16); }
        // IFD offsets count from the TIFF header that follows "Exif\0\0". That header is 8 bytes,
        // followed by the 2-byte entry count, 12 bytes per entry and the 4-byte next-IFD offset.
        // With the four entries of the metadata test, data starts at 8 + 2 + 48 + 4 = 62.
        int dataStart = 8 + 2 + entries.Length * 12 + 4;
        U16(ifd, entries.Length);
        foreach (var (tag, type, value) in entries)
        {
            // Each entry stores its value by offset into the data area. TIFF reads that field as
            // an offset only for values longer than four bytes, and every value passed here is
            // longer. For types 1 and 2 the byte length is also the element count.
            U16(ifd, tag); U16(ifd, type); U32(ifd, value.Length); U32(ifd, dataStart + data.Count);
            data.AddRange(value);
        }
        // A zero next-IFD offset ends the chain after IFD0.
        U32(ifd, 0);
        // "II" marks little-endian order, 42 is the TIFF magic number, and 8 points to IFD0 just
        // past the header.
        return [.. "Exif\0\0"u8.ToArray(), (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0, .. ifd, .. data];
    }

    /// <summary>
    /// EXIF ASCII values end in a NUL, and that NUL is counted in their length.
    /// </summary>
    private static byte[] Ascii(string s) => Encoding.ASCII.GetBytes(s + "\0");

    [Fact]
    public void ImageMetadata_ReadsSizeTypeAndTagsItWrites()
    {
        string folder = NewFolder();
        string exifFile = MakeImage(Path.Combine(folder, "exif.jpg"), 40, 30, ImageFormat.Jpeg);
        // Tags 270, 306 and 315 are ImageDescription, DateTime and Artist. Tag 40093 carries a
        // UTF-16 author stored as type 1 bytes.
        InsertApp1(exifFile, Exif(
            (270, 2, Ascii("A caption")),
            (306, 2, Ascii("2020:05:17 10:11:12")),
            (315, 2, Ascii("Artist Name")),
            (40093, 1, Encoding.Unicode.GetBytes("Ann Author\0"))));
        string xmpFile = MakeImage(Path.Combine(folder, "xmp.jpg"), 20, 10, ImageFormat.Jpeg);
        InsertApp1(xmpFile, Encoding.UTF8.GetBytes("http://ns.adobe.com/xap/1.0/\0"
            + "<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">"
            + "<rdf:Description rdf:about=\"\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:xmp=\"http://ns.adobe.com/xap/1.0/\""
            + " xmlns:Iptc4xmpCore=\"http://iptc.org/std/Iptc4xmpCore/1.0/xmlns/\" xmp:CreateDate=\"2019-03-04T05:06:07\">"
            + "<dc:description><rdf:Alt><rdf:li xml:lang=\"x-default\">XMP caption</rdf:li></rdf:Alt></dc:description>"
            + "<Iptc4xmpCore:AltTextAccessibility><rdf:Alt><rdf:li xml:lang=\"x-default\">Alt words</rdf:li></rdf:Alt></Iptc4xmpCore:AltTextAccessibility>"
            + "</rdf:Description></rdf:RDF></x:xmpmeta>"));
        string pngFile = MakeImage(Path.Combine(folder, "plain.png"), 12, 8, ImageFormat.Png);

        var exif = new ImageMetadata(exifFile);
        var xmp = new ImageMetadata(xmpFile);
        var png = new ImageMetadata(pngFile);

        Assert.Equal((40, 30, MetadataExtractor.Util.FileType.Jpeg), (exif.Width, exif.Height, exif.FileType));
        // Author comes from the UTF-16 tag rather than from Artist, and the EXIF date-time is
        // compared by its date alone.
        Assert.Equal(("Ann Author", "A caption", new DateTime(2020, 5, 17)), (exif.Author, exif.Caption, exif.Date));
        // DateAssigned is true here, where the XMP CreateDate supplies the date, and false for the
        // PNG below, which carries no date.
        Assert.Equal(("XMP caption", "Alt words", new DateTime(2019, 3, 4), true), (xmp.Caption, xmp.AltText, xmp.Date, xmp.DateAssigned));
        Assert.Equal((12, 8, MetadataExtractor.Util.FileType.Png, false), (png.Width, png.Height, png.FileType, png.DateAssigned));
        // An exhibit's first HTML image already carries the file's alt text.
        var exhibit = new CalnoVia.Genealogy.ImageExhibit { IsExternal = true, FilePath = xmpFile };
        // With FavorImageFile, the HTML image takes its alt attribute from the file's XMP alt
        // text.
        Assert.Equal("Alt words", exhibit.ToHtmlImage(CalnoVia.Genealogy.ImageCaptionPreference.FavorImageFile).AltAttribute);
        System.IO.Directory.Delete(folder, true);
    }

    [Fact]
    public void OptimizeImage_ShrinksToTargetWidthAndStepsQualityDown()
    {
        string folder = NewFolder();
        string input = MakeImage(Path.Combine(folder, "big.png"), 300, 200, ImageFormat.Png);
        // A TargetLength of one byte can never be met, so the quality keeps stepping down; the
        // expected Quality 0 is where the steps end. JpegOnly = false lets the PNG input be
        // converted.
        var optimize = new OptimizeImage(folder) { TargetWidth = 150, TargetLength = 1, JpegOnly = false };

        OptimizeResults results = optimize.Optimize(input, "small.jpg");

        var output = new ImageMetadata(Path.Combine(folder, "small.jpg"));
        // Width 150 keeps the aspect ratio: 200 * 150 / 300 = 100.
        Assert.Equal((true, true, 150, 100, 0), (results.Modified, results.ConvertedToJpeg, results.Width, results.Height, results.Quality));
        Assert.Equal((150, 100, MetadataExtractor.Util.FileType.Jpeg), (output.Width, output.Height, output.FileType));
        Assert.False(new OptimizeImage(folder).Optimize(input, "other.jpg").Modified); // JpegOnly leaves a PNG alone
        System.IO.Directory.Delete(folder, true);
    }

    [Fact]
    public void OptimizeImage_CachesResultAndKeepsAnInputFromTheCache()
    {
        string folder = NewFolder();
        string cache = Path.Combine(folder, "cache");
        System.IO.Directory.CreateDirectory(cache);
        string input = MakeImage(Path.Combine(folder, "photo.jpg"), 300, 200, ImageFormat.Jpeg);
        System.IO.Directory.CreateDirectory(Path.Combine(folder, "other"));
        string sameName = MakeImage(Path.Combine(folder, "other", "photo.jpg"), 300, 150, ImageFormat.Jpeg);
        string cached = MakeImage(Path.Combine(cache, "small.jpg"), 30, 20, ImageFormat.Jpeg);
        // With a CacheDirectory set, each optimized result is also kept in that folder under a
        // photo-*.jpg style name.
        var optimize = new OptimizeImage(folder) { TargetWidth = 150, CacheDirectory = cache };

        OptimizeResults results = optimize.Optimize(input, "out.jpg");
        // This input already lies in the cache directory; it is expected to come back unmodified
        // and to stay on disk.
        OptimizeResults fromCache = optimize.Optimize(cached, "out2.jpg");
        optimize.Optimize(sameName, "out3.jpg");

        Assert.Equal((true, 150, 100), (results.Modified, results.Width, results.Height));
        Assert.True(File.Exists(Path.Combine(folder, "out.jpg")));
        // An image of the same name from another folder has its own cache entry.
        Assert.Equal(2, System.IO.Directory.GetFiles(cache, "photo-*.jpg").Length);
        // The same-named 300 by 150 input gets its own result rather than the first photo's cached
        // one: 150 * 150 / 300 = 75.
        Assert.Equal(75, new ImageMetadata(Path.Combine(folder, "out3.jpg")).Height);
        Assert.False(fromCache.Modified);
        Assert.True(File.Exists(cached), "the input in the cache was deleted");
        System.IO.Directory.Delete(folder, true);
    }

    [Fact]
    public void ThumbnailAndCropImage_WriteSizedFiles()
    {
        string folder = NewFolder();
        string input = MakeImage(Path.Combine(folder, "pic.png"), 60, 40, ImageFormat.Png);
        // A fixed past time lets the last assertion tell the input's write time apart from the
        // time the thumbnail was made.
        File.SetLastWriteTimeUtc(input, new DateTime(2021, 1, 2, 3, 4, 5, DateTimeKind.Utc));

        // The name is the input's base name followed by width and height padded to four digits.
        // Here it ends in .jpg although the input is a PNG.
        string name = Thumbnail.Create(input, folder, new ImageSize(30, 20));
        // The rectangle is x 10, y 5, width 20, height 10, so the crop is 20 by 10 and stays a
        // PNG.
        CropImage.ToFile(input, new Rectangle(10, 5, 20, 10), Path.Combine(folder, "crop.png"));

        Assert.Equal("pic-0030-0020.jpg", name);
        var thumb = new ImageMetadata(Path.Combine(folder, name));
        var crop = new ImageMetadata(Path.Combine(folder, "crop.png"));
        Assert.Equal((30, 20, MetadataExtractor.Util.FileType.Jpeg), (thumb.Width, thumb.Height, thumb.FileType));
        Assert.Equal((20, 10, MetadataExtractor.Util.FileType.Png), (crop.Width, crop.Height, crop.FileType));
        Assert.Equal(File.GetLastWriteTimeUtc(input), File.GetLastWriteTimeUtc(Path.Combine(folder, name)));
        System.IO.Directory.Delete(folder, true);
    }
}
