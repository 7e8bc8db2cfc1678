/*
 * Extension helpers over System.Drawing for cropping into a new bitmap and for saving JPEG at a
 * chosen quality. The JPEG encoder is found by MIME type and kept in a static field after the
 * first successful lookup.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace CalnoVia.Imaging
{
    public static class ImageExtensions
    {
        /// <summary>
        /// The caller owns and must dispose the returned bitmap. The cropArea pixels are drawn at
        /// their own size at the new bitmap's origin, so a 100x50 area at (10,20) becomes a 100x50
        /// image.
        /// </summary>
        public static Image CropImage(this Image originalImage, Rectangle cropArea)
        {
            var croppedImage = new Bitmap(cropArea.Width, cropArea.Height);
            using (Graphics g = Graphics.FromImage(croppedImage))
            {
                g.DrawImage(originalImage, new Rectangle(0, 0, cropArea.Width, cropArea.Height), cropArea, GraphicsUnit.Pixel);
            }
            return croppedImage;
        }

        public static void SaveAsJpeg(this Image image, string path, int quality)
        {
            if (quality < 0 || quality > 100)
            { 
                throw new ArgumentOutOfRangeException(nameof(quality), "quality must be between 0 and 100"); 
            }

            ImageCodecInfo jpegEncoder = GetJpegEncoder();
            using (EncoderParameters encoderParameters = new EncoderParameters(1))
            {
                encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
                image.Save(path, jpegEncoder, encoderParameters);
            }
        }

        /// <summary>
        /// The match is exact string equality on MimeType; the first match wins, and null means no
        /// encoder was found.
        /// </summary>
        public static ImageCodecInfo? GetEncoderByMimeType(string mimeType)
        {
            var imageEncoders = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < imageEncoders.Length; i++)
            {
                if (imageEncoders[i].MimeType == mimeType)
                {
                    return imageEncoders[i];
                }
            }
            return null;
        }

        public static ImageCodecInfo GetJpegEncoder()
        {
            if (_jpegEncoder != null)
            {
                return _jpegEncoder;
            }

            _jpegEncoder = GetEncoderByMimeType("image/jpeg");
            // A failed lookup leaves the field null, so the next call searches again.
            if (_jpegEncoder == null)
            {
                throw new InvalidOperationException("Unable to get 'image/jpeg' encoder");
            }
            return _jpegEncoder;
        }

        private static ImageCodecInfo? _jpegEncoder = null;
    }
}
