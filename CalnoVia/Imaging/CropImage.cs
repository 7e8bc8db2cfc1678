/*
 * Crops an image file to a pixel rectangle and saves it in the source's own format. The output
 * then gets the source's last-write time, which is read before the source is opened.
 */
using System.Drawing;
using System.IO;

namespace CalnoVia.Imaging
{
    public static class CropImage
    {
        public static void ToFile(string inputPath, Rectangle cropArea, string outputPath)
        {
            var lastWrite = File.GetLastWriteTimeUtc(inputPath);
            using (Image originalImage = Image.FromFile(inputPath))
            {
                using (Image croppedImage = ImageExtensions.CropImage(originalImage, cropArea))
                {
                    croppedImage.Save(outputPath, originalImage.RawFormat);
                    File.SetLastWriteTimeUtc(outputPath, lastWrite);
                }
            }
        }
    }
}
