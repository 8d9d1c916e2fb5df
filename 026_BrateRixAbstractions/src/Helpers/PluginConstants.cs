/*
 * Holds the interface type names, as plain strings, for each plugin kind: base, config, artist,
 * pictures, track information, label and lyrics.
 */
namespace BrateRix.Abstractions.Helpers
{
    /// <summary>
    /// These are const fields, so their values are copied into referencing assemblies at compile
    /// time, and changing one means rebuilding those callers.
    /// </summary>
    public static class PluginConstants
    {
        // plugin type
        public const string PLUGIN_BASE_NAME = "IPlugin";
        public const string PLUGIN_CONFIG_TYPE_NAME = "IPluginConfig";

        // artist plugin
        public const string PLUGIN_ARTIST_TYPE_NAME = "IArtistPlugin";
        public const string PLUGIN_ARTIST_PICTURE_TYPE_NAME = "IArtistPicture";

        // album plugin
        public const string PLUGIN_ALBUM_PICTURE_TYPE_NAME = "IAlbumPicture";

        // track plugin
        public const string PLUGIN_TRACKINFO_NAME = "ITrackInformationPlugin";

        // label plugin
        public const string PLUGIN_LABEL_TYPE_NAME = "ILabelPlugin";
        public const string PLUGIN_LABEL_PICTURE_TYPE_NAME = "ILabelPicture";

        // lyrics plugin
        public const string PLUGIN_LYRICS_TYPE_NAME = "ILyrics";
    }
}
