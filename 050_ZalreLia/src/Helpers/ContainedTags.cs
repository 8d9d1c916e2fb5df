namespace ZalreLia.Helpers
{
    /// <summary>Denotes what tag formats the file does or does not contain. </summary>
    public struct ContainedTags
    {
        /// <summary>File does contain ID3V2 data. </summary>
        public bool Id3V2;
        /// <summary>File does contain ID3V1 data. </summary>
        public bool Id3V1;
        /// <summary>File does contain Vorbis Comments data. </summary>
        public bool Vorbis;
        /// <summary>File does contain ApeV2 data. </summary>
        public bool ApeV2;
        /// <summary>File does contain Lyrics3 data. </summary>
        public bool Lyrics3V2;
        /// <summary>File does contain WMA data. </summary>
        public bool WMA;
        /// <summary>File does contain M4A data. </summary>
        public bool M4A;
        /// <summary>File does contain Wave data. </summary>
        public bool Wave;
    }
}
