namespace ZalreLia.TagFormats
{
    /// <summary>
    /// This enumerator is used to specify text encodings used in ID3v2 tags and 
    /// frames.
    /// </summary>
    public enum Id3V2TextEncoding
    {
        /// <summary>
        /// Text Encoding has not been defined.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Text is encoded using ISO-8859-1, or ASCII character set.
        /// </summary>
        ASCII = 0x00,
        /// <summary>
        /// Text is encoded using a UTF-16 encoding with byte order mark.
        /// </summary>
        Unicode = 0x01,
        /// <summary>
        /// This option is not recommended
        /// </summary>
        UnicodeNoBOM = 0x02,
        /// <summary>
        /// Text is encoded using a UTF-8 encoding. UTF-8 is recommended.
        /// </summary>
        UTF8 = 0x03,
    }
}
