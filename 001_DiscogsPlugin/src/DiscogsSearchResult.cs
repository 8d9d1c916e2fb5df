namespace DiscogsPlugin
{
    /// <summary>
    /// One artist or label search hit: its title and the resource address to load it from.
    /// </summary>
    public class DiscogsSearchResult
    {
        public string Title { get; set; }
        public string URI { get; set; }
        public string Summary { get; set; }
    }
}
