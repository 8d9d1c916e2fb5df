namespace ZalreLia.TagFormats.Lyrics3
{
    /// <summary>
    /// This class contains constants used for Lyrics3 tags.
    /// </summary>
    public static class Lyrics3Constants
    {
        /// <summary>This constant is used when parsing the IMG fields in the editing dialog. </summary>
        public const string LYRICS3_IMG_DELIMITER = "||";
        /// <summary>
        /// Both minutes and seconds are zero.
        /// </summary>
        public const string LYRICS3_EMPTY_TIMESTAMP = "[00:00]";

        /// <summary>
        /// Same text as LYRICS3_FOOT.
        /// </summary>
        public const string LYRICS3_ID = "LYRICS200";
        /// <summary>
        /// This is the ID that is used when reading from MP3
        /// </summary>
        public const string LYRICS3_HEAD_MARKER = "LYRICSBEGIN";
        /// <summary>
        /// This is the ID that is used when writing to MP3
        /// </summary>
        public const string LYRICS3_HEAD_MARKER_WRITE = "LYRICSBEGININD00002";

        public const string LYRICS3_FOOT = "LYRICS200";

        /// <summary>
        /// 15 is a 6-digit tag size plus the 9 characters of "LYRICS200".
        /// </summary>
        public const int LYRICS3_FOOTER_SIZE = 15;

        /// <summary>
        /// Field sizes are 5 decimal digits, so no field can exceed 99999 bytes.
        /// </summary>
        public const int LYRICS3_FRAME_SIZE_LENGTH = 5;
        public const int LYRICS3_FRAME_MAX_LENGTH = 99999;

        // Lyrics3 field identifiers
        public const string LYRICS3_INDICATION = "IND";
        /// <summary>
        /// Each field is a 3-character ID, then its 5-digit size, then the data.
        /// </summary>
        public const string LYRICS3_LYRICS = "LYR";
        public const string LYRICS3_ADDITIONAL_INFORMATION = "INF";
        public const string LYRICS3_AUTHOR = "AUT";
        public const string LYRICS3_ALBUM = "EAL";
        public const string LYRICS3_ARTIST = "EAR";
        public const string LYRICS3_TITLE = "ETT";
        public const string LYRICS3_IMAGE_LINKS = "IMG";
    }
}
