/*
 * Immutable record of one optimization step: output file name, whether it was modified, byte
 * length, JPEG quality, pixel size, and whether the source was converted to JPEG.
 */
using System.Text;

namespace CalnoVia.Imaging
{
    public sealed class OptimizeResults
    {
        public OptimizeResults(string filename, bool modified, long length, int quality, int width, int height, bool convertedToJpeg)
        {
            FileName = filename;
            Length = length;
            Quality = quality;
            Width = width;
            Height = height;
            Modified = modified;
            ConvertedToJpeg = convertedToJpeg;
        }

        public string FileName { get; }
        public long Length { get; }
        public int Quality { get; }
        public int Width { get; }
        public int Height { get; }
        public bool Modified { get; }
        public bool ConvertedToJpeg { get; }

        /// <summary>
        /// Builds a compact one-line form without the file name, such as M=True, L=153600, Q=60,
        /// W=2000, H=1333, C=False.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();

            buffer.Append("M=").Append(Modified);
            buffer.Append(", L=").Append(Length);
            buffer.Append(", Q=").Append(Quality);
            buffer.Append(", W=").Append(Width);
            buffer.Append(", H=").Append(Height);
            buffer.Append(", C=").Append(ConvertedToJpeg);

            return buffer.ToString();
        }
    }
}
