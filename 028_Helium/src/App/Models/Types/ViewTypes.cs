namespace Helium.App.Models.Types
{
    /// <summary>
    /// The screen edge where a toolbar docks.
    /// </summary>
    public enum ToolbarDock
    {
        Top = 0,
        Right = 1,
        Bottom = 2,
        Left = 3
    }

    /// <summary>
    /// Layout modes for a library view. Zero, Thumbs, is the default.
    /// </summary>
    public enum ViewModes
    {
        Thumbs = 0,
        Cards = 1,
        Split = 2,
        Flow = 3,
        Details = 4,
        AlbumDetails = 5,
        Insights = 6
    }

    /// <summary>
    /// Display modes for the track list. Zero shows plain tracks.
    /// </summary>
    public enum TracklistViewModes
    {
        Tracks = 0,
        Albums = 1,
        AlbumDetails = 2,
        Cards = 3,
        Artists = 4
    }

    /// <summary>
    /// None applies no filter. The other two members keep only items with a picture or only items
    /// without one.
    /// </summary>
    public enum PictureFilters
    {
        None = 0,
        Pictures = 1,
        NoPictures = 2
    }

    /// <summary>
    /// Identifies a navigable view. CountryInsights (29) and CountryInsight (30) are distinct
    /// values.
    /// </summary>
    public enum ViewTypes
    {
        None = 0,
        MusicExplorer = 1,
        Albums = 2,
        AlbumDetails = 3,
        Artists = 4,
        ArtistDetails = 5,
        Labels = 6,
        LabelDetails = 7,
        PlayQueue = 8,
        Tracks = 9,
        SimilarArtists = 10,
        Playlists = 11,
        Genres = 12,
        SimilarAlbums = 13,
        Statistics = 14,
        SearchResults = 15,
        Years = 16,
        TrackDetails = 17,
        StatisticsDetails = 18,
        Visualizations = 19,
        PlayedOnThisDay = 20,
        MyComputerView = 21,
        TheaterView = 22,
        AlbumInsights = 23,
        ArtistInsights = 24,
        LabelInsights = 25,
        GenreInsights = 26,
        YearInsights = 27,
        TrackInsights = 28,
        CountryInsights = 29,
        CountryInsight = 30,
        /// <summary>The home page: the views' shared quick tag editor events do not apply to it.</summary>
        ImHome = 32,
        /// <summary>The selected album pictures on their own: an album menu there acts on its own album only.</summary>
        SelectedImages = 31
    }
}
