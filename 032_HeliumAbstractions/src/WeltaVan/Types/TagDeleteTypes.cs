namespace WeltaVan.Types
{
    /// <summary>
    /// The various ways of deleting a track's embedded tags.
    /// </summary>
    public enum TagDeleteTypes
    {
        /// <summary>
        /// ID3v1 tags.
        /// </summary>
        Id3v1,

        /// <summary>
        /// ID3v2 tags.
        /// </summary>
        Id3v2,

        /// <summary>
        /// APEv2.
        /// </summary>
        Apev2,

        /// <summary>
        /// Vorbis comments.
        /// </summary>
        Vorbis,

        /// <summary>
        /// WMA tags.
        /// </summary>
        WMA,

        /// <summary>
        /// M4A tags.
        /// </summary>
        M4A,

        /// <summary>
        /// Lyrics3 tags.
        /// </summary>
        Lyrics3,

        /// <summary>
        /// WAV.
        /// </summary>
        WAV,

        /// <summary>
        /// AIFF.
        /// </summary>
        AIFF
    }
}
