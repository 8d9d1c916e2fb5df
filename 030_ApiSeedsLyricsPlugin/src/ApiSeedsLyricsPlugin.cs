/*
 * Fetches lyrics for one artist and title from an HTTP lyrics service and reports them through a
 * callback. Each call re-reads the API key from the settings file, builds the request URL,
 * downloads the JSON and maps it through the response models to the lyric text. A missing key or
 * any failure returns without calling the callback, so the host sees no result. ConfigurePlugin
 * opens the settings dialog and saves its values afterward.
 */
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Interfaces;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ApiSeedsLyricsPlugin
{
    public class ApiSeedsLyricsPlugin : IPlugin, ILyrics, IPluginConfig
    {
        public string Name
        {
            get
            {
                return "ApiSeeds plugin";
            }
        }

        public string Version
        {
            get
            {
                return "1.0";
            }
        }

        /// <summary>
        /// Root of the lyrics service; HELIUM_APISEEDS_URL points it elsewhere (e.g. a local stand-in server).
        /// </summary>
        public static string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("HELIUM_APISEEDS_URL") ?? "https://orion.apiseeds.com";



        public async Task GetLyrics(PluginLyricsInput input, CancellationToken ct, Action<PluginLyricsResult> updateAction)
        {

            ApiSeedSettings settings = SettingsHelper.GetSettings();

            if (string.IsNullOrEmpty(settings.ApiKey))
            {
                return;
            }

            // Escaping keeps names from breaking the URL path; for example, "AC/DC" becomes
            // "AC%2FDC" instead of adding a path segment.
            string artist = Uri.EscapeDataString(input.Artist);
            string title = Uri.EscapeDataString(input.Title);

            string url = $"{BaseUrl.TrimEnd('/')}/api/music/lyric/{artist}/{title}?apikey={settings.ApiKey}";

            try
            {
                HttpClient httpClient = new HttpClient();
                string result = await httpClient.GetStringAsync(url);

                ApiSeedsResponseModel apiSeedsResponseModel = JsonConvert.DeserializeObject<ApiSeedsResponseModel>(result);

                updateAction(new PluginLyricsResult { Artist = input.Artist, Title = input.Title, FoundByPlugin = Name, Lyrics = apiSeedsResponseModel.Result.Track.Text });
            }
            catch (Exception)
            {
                return;
            }



        }

        public void ConfigurePlugin()
        {
            SettingsForm settingsForm = new SettingsForm();
            settingsForm.ShowDialog();
            // Settings are saved whatever way the dialog was closed, since the ShowDialog result
            // is not checked.
            settingsForm.SaveSettings();
        }
    }
}
