namespace DiscogsPlugin.Types
{
    /// <summary>
    /// A release document (/releases/{id}) with its track list and credits.
    /// </summary>
    public class TrackResponse
    {
        public int id { get; set; }
        public int year { get; set; }
        public string title { get; set; }
        public string uri { get; set; }
        public string resource_url { get; set; }
        public Artist[] artists { get; set; }
        public Label[] labels { get; set; }
        public Series[] series { get; set; }
        public Format[] formats { get; set; }
        public Identifier[] identifiers { get; set; }
        public Image[] images { get; set; }
        public string[] styles { get; set; }
        public string[] genres { get; set; }
        public Tracklist[] tracklist { get; set; }
        public Extraartist[] extraartists { get; set; }
    }

    /// <summary>
    /// A release document read only for its images.
    /// </summary>
    public class AlbumDetailsResponse
    {
        public Image[] images { get; set; }
    }

    /// <summary>
    /// A credited artist; join is the text that links it to the next one (e.g. "&amp;").
    /// </summary>
    public class Artist
    {
        public int id { get; set; }
        public string name { get; set; }
        public string role { get; set; }
        public string join { get; set; }
        public string resource_url { get; set; }
    }

    public class Label
    {
        public string name { get; set; }
        public string catno { get; set; }
        public string resource_url { get; set; }
    }

    public class Series
    {
        public string name { get; set; }
    }

    public class Extraartist
    {
        public int id { get; set; }
        public string name { get; set; }
        public string role { get; set; }
    }

    /// <summary>
    /// One row of the track list; type_ is "track", "heading" or "index". current_cd is not in the
    /// document: the track-list parsing fills it.
    /// </summary>
    public class Tracklist
    {
        public string position { get; set; }
        public string type_ { get; set; }
        public string title { get; set; }
        public string duration { get; set; }
        public Artist[] artists { get; set; }
        public Extraartist[] extraartists { get; set; }
        public Tracklist[] sub_tracks { get; set; }
        public int current_cd { get; set; }
    }
}
