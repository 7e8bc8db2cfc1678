/*
 * Writes a JPEG thumbnail of an exact size into a folder and returns the file name, not the full
 * path. The work is skipped when a file of that name already exists.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace CalnoVia.Imaging
{
    public class Thumbnail
    {
        public static string Create(string inputFilePath, string outputFolder, ImageSize thumbSize)
        {
            string phase = "loading image";
            try
            {
                // Sizes are zero-padded to four digits, so beach.png at 160x120 becomes
                // beach-0160-0120.jpg.
                string fileName = $"{Path.GetFileNameWithoutExtension(inputFilePath)}-{thumbSize.Width:d4}-{thumbSize.Height:d4}.jpg";

                string outputFilePath = Path.Combine(outputFolder, fileName);

                // Don't recreate the thumbnail if it already exists.
                if (!File.Exists(outputFilePath))
                {
                    var inputLastWrite = File.GetLastWriteTimeUtc(inputFilePath);
                    using (System.Drawing.Image img = System.Drawing.Image.FromFile(inputFilePath, true))
                    {
                        phase = "scaling image";
                        // The image is stretched to the given size without keeping its aspect
                        // ratio; the output then takes the input's last-write time.
                        using (Bitmap saveImage = new Bitmap(img, thumbSize.Width, thumbSize.Height))
                        {
                            saveImage.Save(outputFilePath, ImageFormat.Jpeg);
                            File.SetLastWriteTimeUtc(outputFilePath, inputLastWrite);
                        }
                    }
                }

                return fileName;
            }
            catch (Exception ex)
            {
                // The phase reads "loading image" for any failure before scaling starts, including
                // errors in building the name or path.
                throw new Exception($"Error {phase} while creating thumbnail for '{inputFilePath}'", ex);
            }
        }
    }
}
