namespace DiscogsPlugin.Types
{
    /// <summary>
    /// One artist search hit; cover_image ends in spacer.gif when the artist has no picture.
    /// </summary>
    public class ArtistResult
    {
        public string title { get; set; }
        public string cover_image { get; set; }
        public string resource_url { get; set; }
    }

    /// <summary>
    /// One label search hit.
    /// </summary>
    public class LabelResult
    {
        public string title { get; set; }
        public string cover_image { get; set; }
        public string resource_url { get; set; }
    }
}
