using System;

namespace CalnoVia.Imaging
{
    /// <summary>
    /// An image size in pixels, also used as a box that other sizes are fitted into.
    /// </summary>
    public class ImageSize
    {
        public ImageSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        /// <summary>
        /// Fits a source size into this box keeping its aspect ratio, e.g. 4000x3000 into 2000x20000
        /// gives 2000x1500. With reduceOnly a source that already fits keeps its size.
        /// </summary>
        public ImageSize Resize(int sourceWidth, int sourceHeight, bool reduceOnly)
        {
            if (sourceWidth <= 0 || sourceHeight <= 0)
                return new ImageSize(sourceWidth, sourceHeight);
            if (reduceOnly && sourceWidth <= Width && sourceHeight <= Height)
                return new ImageSize(sourceWidth, sourceHeight);
            double scale = Math.Min((double)Width / sourceWidth, (double)Height / sourceHeight);
            int width = Math.Max(1, (int)Math.Round(sourceWidth * scale));
            int height = Math.Max(1, (int)Math.Round(sourceHeight * scale));
            return new ImageSize(width, height);
        }
    }
}
