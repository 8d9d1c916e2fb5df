/*
 * Finds the plugin's JSON settings file in the shared plugin settings folder and loads it into a
 * settings object, falling back to defaults when no file exists.
 */
using BrateRix.Abstractions.Helpers;
using System.IO;
using System.Text.Json;

namespace DiscogsPlugin
{
    public static class DiscogsPluginSettingsHelper
    {
        public static string GetSettingsFilePath()
        {
            return Path.Combine(PluginPathHelper.SettingsPath, "discogs.json");
        }

        public static DiscogsSettings GetSettings()
        {
            var filePath = GetSettingsFilePath();
            if (File.Exists(filePath))
            {
                var json = File.ReadAllText(filePath);
                // If the file contains only the JSON literal null, the result is null.
                return JsonSerializer.Deserialize<DiscogsSettings>(json);
            }

            // A missing file gives a new default instance and writes nothing to disk.
            return new DiscogsSettings();
        }
    }
}
