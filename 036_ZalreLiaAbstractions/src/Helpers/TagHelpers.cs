using ZalreLia.Abstractions.Types;

namespace ZalreLia.Abstractions.Helpers
{
    /// <summary>
    /// Picture helpers shared by the tag formats: file extensions and picture type names.
    /// </summary>
    public static class TagHelpers
    {
        // Display names of the picture types, in the order of their byte values (0x00..0x14);
        // APEv2 stores them as the item key of a picture.
        private static readonly string[] PictureTypeNames =
        {
            "Cover Art (Other)",
            "Cover Art (Icon)",
            "Cover Art (Other Icon)",
            "Cover Art (Front)",
            "Cover Art (Back)",
            "Cover Art (Leaflet)",
            "Cover Art (Media)",
            "Cover Art (Lead Artist)",
            "Cover Art (Artist)",
            "Cover Art (Conductor)",
            "Cover Art (Band)",
            "Cover Art (Composer)",
            "Cover Art (Lyricist)",
            "Cover Art (Recording Location)",
            "Cover Art (During Recording)",
            "Cover Art (During Performance)",
            "Cover Art (Video Capture)",
            "Cover Art (Fish)",
            "Cover Art (Illustration)",
            "Cover Art (Band Logotype)",
            "Cover Art (Publisher Logotype)"
        };

        /// <summary>
        /// file extension (without dot) for a picture MIME type, "jpg" when unknown
        /// </summary>
        public static string GetFileExtensionForPicture(string mimeType)
        {
            if (string.IsNullOrEmpty(mimeType))
            {
                return "jpg";
            }
            switch (mimeType.ToLowerInvariant())
            {
                case "image/png":
                case "png":
                    return "png";
                case "image/bmp":
                case "bmp":
                    return "bmp";
                case "image/gif":
                case "gif":
                    return "gif";
                case "image/tiff":
                case "tiff":
                    return "tiff";
                default:
                    return "jpg";
            }
        }

        public static string PictureTypeDisplayName(ImPictureTypes pictureType)
        {
            var idx = (int)pictureType;
            return idx < PictureTypeNames.Length ? PictureTypeNames[idx] : "Cover Art (Undefined)";
        }

        /// <summary>
        /// reverse of PictureTypeDisplayName; unknown names give Other
        /// </summary>
        public static ImPictureTypes GetPictureTypeFromString(string name)
        {
            var idx = Array.FindIndex(PictureTypeNames, k => k.Equals(name, StringComparison.OrdinalIgnoreCase));
            return idx >= 0 ? (ImPictureTypes)idx : ImPictureTypes.Other;
        }
    }
}
