/*
 * Identifies an image's format by comparing its leading bytes with fixed signatures, and turns the
 * detected format into a MIME type string. The two methods are used in sequence: the format from
 * the first feeds the second.
 */
namespace ZalreLia.Helpers
{
    /// <summary>
    /// Tells a picture's format from its first bytes.
    /// </summary>
    public static class ImageFormatHelpers
    {
        public enum ImageFormat
        {
            Unknown,
            Jpeg,
            Png,
            Gif,
            Bmp,
            Tiff
        }

        public static ImageFormat GetImageFormat(byte[] data)
        {
            // The four-byte minimum applies to every check, so even a two-byte "BM" array returns
            // Unknown.
            if (data == null || data.Length < 4)
                return ImageFormat.Unknown;
            // Only three bytes are compared for JPEG, so any data starting FF D8 FF counts as
            // JPEG.
            if (data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF)
                return ImageFormat.Jpeg;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
                return ImageFormat.Png;
            if (data[0] == 'G' && data[1] == 'I' && data[2] == 'F' && data[3] == '8')
                return ImageFormat.Gif;
            // Just two bytes decide BMP, so any other data that starts with "BM" is also reported
            // as BMP.
            if (data[0] == 'B' && data[1] == 'M')
                return ImageFormat.Bmp;
            // Both TIFF byte orders: "II" followed by 42 as a little-endian 16-bit value, or "MM"
            // followed by 42 big-endian.
            if ((data[0] == 'I' && data[1] == 'I' && data[2] == 42 && data[3] == 0) ||
                (data[0] == 'M' && data[1] == 'M' && data[2] == 0 && data[3] == 42))
                return ImageFormat.Tiff;
            return ImageFormat.Unknown;
        }

        /// <summary>
        /// MIME type of a format; an empty string for Unknown.
        /// </summary>
        public static string GetMimeFromFormat(ImageFormat format)
        {
            // The default branch covers Unknown and any value cast into the enum that names no
            // member.
            switch (format)
            {
                case ImageFormat.Jpeg:
                    return "image/jpeg";
                case ImageFormat.Png:
                    return "image/png";
                case ImageFormat.Gif:
                    return "image/gif";
                case ImageFormat.Bmp:
                    return "image/bmp";
                case ImageFormat.Tiff:
                    return "image/tiff";
                default:
                    return string.Empty;
            }
        }
    }
}
