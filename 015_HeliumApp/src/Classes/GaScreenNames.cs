/*
 * Declares a fixed set of twenty-five named screens, numbered 0 through 24 without gaps.
 */
namespace Helium.App.Classes {
    /// <summary>
    /// Each member has an explicit value, so reordering or inserting lines does not change the
    /// integer behind an existing name; the next unused number is 25.
    /// </summary>
    public enum GaScreenNames {
        Albums = 0,
        AlbumDetails = 1,
        Artists = 2,
        ArtistDetails = 3,
        Labels = 4,
        LabelDetails = 5,
        Tracks = 6,
        PlayQueue = 7,
        SimilarArtists = 8,
        FileProperties = 9,
        AddFiles = 10,
        UpdateLibrary = 11,
        ImportHelium11Database = 12,
        AdvancedTagEditor = 13,
        Playlists = 14,
        Statistics = 15,
        PlayedThisDay = 16,
        SimilarAlbums = 17,
        MusicExplorer = 18,
        TrackDetails = 19,
        Genres = 20,
        Years = 21,
        TopStatistics = 22,
        TagEditor = 23,
        MyComputer = 24
    }
}
