/*
 * Holds one EXIF tag's numeric id, along with its key and type text, which both default to empty.
 */
namespace CalnoVia.Imaging
{
    public sealed class ExifTagDescription
    {
        public int Id
        {
            get;
            set;
        }

        public string Key { get; set; } = string.Empty;

        public string Type { get; set; } = string.Empty;
    }
}
