using System;
using System.IO;
using Newtonsoft.Json;

namespace ApiSeedsLyricsPlugin
{
    /// <summary>
    /// The plug-in's settings dialog, without a window toolkit so the plug-in also loads where no
    /// desktop UI exists: ShowDialog asks for the API key on the console (an empty line, or no
    /// console input at all, keeps the current key) and SaveSettings writes apiseed.json.
    /// </summary>
    public class SettingsForm
    {
        private readonly ApiSeedSettings _settings;

        public SettingsForm()
        {
            _settings = SettingsHelper.GetSettings();
        }

        public void ShowDialog()
        {
            Console.Write(string.IsNullOrEmpty(_settings.ApiKey) ? "ApiSeeds API key: " : "ApiSeeds API key (empty keeps the current one): ");
            string line = Console.In.ReadLine();
            if (!string.IsNullOrWhiteSpace(line))
            {
                _settings.ApiKey = line.Trim();
            }
        }

        public void SaveSettings()
        {
            string settingsPath = SettingsHelper.GetSettingsFilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(settingsPath));
            File.WriteAllText(settingsPath, JsonConvert.SerializeObject(_settings, Formatting.Indented));
        }
    }
}
