/*
 * Loads the plugin's settings from an "apiseed.json" file in the host's plugin settings folder,
 * deserializing it with Json.NET. A missing file yields an empty settings object with a null
 * ApiKey, which the lyrics lookup treats as "not configured".
 */
using BrateRix.Abstractions.Helpers;
using Newtonsoft.Json;
using System.IO;

namespace ApiSeedsLyricsPlugin
{
    public class ApiSeedSettings
    {
        public string ApiKey { get; set; }

    }

    public static class SettingsHelper
    {
        public static string GetSettingsFilePath()
        {
            return Path.Combine(PluginPathHelper.SettingsPath, "apiseed.json");
        }
        public static ApiSeedSettings GetSettings()
        {
            string settingsPath = GetSettingsFilePath();

            if (File.Exists(settingsPath))
            {

                string rawSettings = File.ReadAllText(settingsPath);
                return JsonConvert.DeserializeObject<ApiSeedSettings>(rawSettings);

            }
            else
            {
                return new ApiSeedSettings();
            }
        }
    }
}
