namespace ZalreLia.AudioFormats.Ogg
{
    /// <summary>
    /// One Vorbis comment: KEY=Content.
    /// </summary>
    public class VorbisMetaField
    {
        public string Key { get; set; }
        public string Content { get; set; }
    }
}
