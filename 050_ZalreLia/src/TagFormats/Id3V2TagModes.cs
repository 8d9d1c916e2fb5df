namespace ZalreLia.TagFormats
{
    /// <summary>
    /// Defines the modes in which an ID3v2 tag can store 
    /// its data.
    /// </summary>
    public struct Id3V2TagModes
    {
        /// <summary>
        /// Forces Id3 Tag to be compatible to a module reader
        /// Includes: Force ID3 V1 for reading and writing
        /// </summary>
        public bool CompatibleMode;
        /// <summary>
        /// Force TRUE ID3 V2.4
        /// </summary>
        public bool TrueId3V24;

        /// <summary>
        /// Supports ID3 V2.4 for writing. If set disables: SaveMMJBRating, SaveOnlyDifferingSortOrder.
        /// This is the recommended way to store tags.
        /// </summary>
        public bool SaveId3V24;
        /// <summary>
        /// Preserves and writes PCDJ's Beats per Minute. Do not use this with ID3 V2.4  
        /// </summary>
        public bool SavePCDJBPM;
        /// <summary>
        /// Saves MediaMonkey's Song Rating. Do not use this with ID3 V2.4  
        /// </summary>
        public bool SaveMMJBRating;
        /// <summary>
        /// Saves MusicBrainz's Specific AlbumArtist Sort Order. Do not use this with ID3 V2.4  
        /// </summary>
        public bool SaveOnlyDifferingSortOrder;
        /// <summary>
        /// Does not convert tags e.g. to Band... This may be required for some 3rd Party Modules.
        /// </summary>
        public bool NoFrameConversion;
        /// <summary>
        /// Forces writing of ID3V2 Text Frames in Unicode
        /// </summary>
        public bool SaveInUnicode;
        /// <summary>
        /// Forces writing of ID3V2.4 (preferred) or ID3V2.3 (not recommended)
        /// </summary>
        public bool SaveInCompatibleID3v2Mode;
    }
}
