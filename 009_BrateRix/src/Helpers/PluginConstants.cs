/*
 * Holds the interface names that LoaderHelper matches as strings, plus the temp and settings
 * folders handed to plug-ins. Each name must equal a plug-in interface's simple name, or no class
 * will ever match it.
 */
using System.IO;
using Helium.SharedResources;

namespace BrateRix.Helpers
{
    public static class PluginConstants
    {
        public const string PLUGIN_BASE_NAME = "IPlugin";
        public const string PLUGIN_CONFIG_TYPE_NAME = "IPluginConfig";
        public const string PLUGIN_ARTIST_TYPE_NAME = "IArtistPlugin";
        public const string PLUGIN_ARTIST_PICTURE_TYPE_NAME = "IArtistPicture";
        public const string PLUGIN_ALBUM_PICTURE_TYPE_NAME = "IAlbumPicture";
        public const string PLUGIN_TRACKINFO_NAME = "ITrackInformationPlugin";
        public const string PLUGIN_LABEL_TYPE_NAME = "ILabelPlugin";
        public const string PLUGIN_LABEL_PICTURE_TYPE_NAME = "ILabelPicture";
        public const string PLUGIN_LYRICS_TYPE_NAME = "ILyrics";

        public static string TempPath
        {
            get
            {
                // The folder is checked, and created when absent, on every read, so callers can
                // write into it at once; SettingsPath makes no such check.
                var tempPath = CommonFolderHelpers.GetTempFolder();
                if (!Directory.Exists(tempPath))
                    Directory.CreateDirectory(tempPath);
                return tempPath;
            }
        }

        public static string SettingsPath => CommonFolderHelpers.GetAppDataFolder();
    }
}
