/*
 * Groups telemetry event names as string constants in nested static classes, read as
 * TelemetryConstants.Group.Name. The General, Convert and CdRipper values carry their group name
 * and an underscore as a prefix, which keeps the two IllegalPath names distinct as strings. Being
 * const, the values are copied into compiled callers, so changing one means rebuilding those
 * callers.
 */
namespace Helium.App.Classes;

public static class TelemetryConstants
{
    public static class General
    {
        public const string StartupEvent = "General_Startup";

        public const string CouldNotLoadMusicKeyEngine = "General_CouldNotLoadMusicKeyEngine";
        public const string BetaExpired = "General_BetaExpired";
        public const string MissingFile = "General_MissingFile";
    }

    /// <summary>
    /// Inside TelemetryConstants the simple name Convert resolves to this nested class, so code
    /// placed in this class must write System.Convert out in full.
    /// </summary>
    public static class Convert
    {
        public const string IllegalPath = "Convert_IllegalPath";
    }

    public static class CdRipper
    {
        public const string IllegalPath = "CdRipper_IllegalPath";
    }

    public static class Views
    {
        /// <summary>
        /// Unlike the groups above, these values carry no prefix; each equals its own constant
        /// name.
        /// </summary>
        public const string Albums = "Albums";
        public const string AlbumDetails = "AlbumDetails";
        public const string Artists = "Artists";
        public const string ArtistDetails = "ArtistDetails";
        public const string Labels = "Labels";
        public const string LabelDetails = "LabelDetails";
        public const string Tracks = "Tracks";
        public const string PlayQueue = "PlayQueue";
        public const string SimilarArtists = "SimilarArtists";
        public const string Playlists = "Playlists";
        public const string Statistics = "Statistics";
        public const string PlayedThisDay = "PlayedThisDay";
        public const string SimilarAlbums = "SimilarAlbums";
        public const string MusicExplorer = "MusicExplorer";
        public const string TrackDetails = "TrackDetails";
        public const string Genres = "Genres";
        public const string Years = "Years";
        public const string TopStatistics = "TopStatistics";
        public const string MyComputer = "MyComputer";
        public const string AddWebRadioChannel = "AddWebRadioChannel";
        public const string EditWebRadioChannel = "EditWebRadioChannel";
        public const string RemoveWebRadioChannel = "RemoveWebRadioChannel";
        public const string PlayWebRadioChannel = "PlayWebRadioChannel";
    }
}
