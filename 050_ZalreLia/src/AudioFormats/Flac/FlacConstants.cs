namespace ZalreLia.AudioFormats.Flac
{
    /// <summary>Common definitions. </summary>
    public static class FlacConstants
    {
        /// <summary>First 4 bytes in data stream, always "fLaC" (magic number marker). </summary>
        public const string FLAC_TAG_MARKER = "fLaC";
        /// <summary>'Magic' identifier for images. </summary>
        public const string IMAGE_TAG = "IMAGE/";

        /// <summary>
        /// Padding (made up of zeros). 0x01.
        /// </summary>
        public const int HEADER_TYPE_PADDING = 0x01;
        /// <summary>
        /// Vorbis comment header. 0x04.
        /// </summary>
        public const int HEADER_TYPE_VORBIS_COMMENT = 0x04;
        /// <summary>
        /// Picture header. 0x06.
        /// </summary>
        public const int HEADER_TYPE_PICTURE = 0x06;
    }
}
