/*
 * Loads user JavaScript downloader scripts from the downloaders folder and runs them through Jint
 * to get script metadata, lyrics, pictures, album, track, label and artist data. Each public
 * method builds a fresh engine with InitEngine, executes the whole script file so its functions
 * are defined, sets a "payload" or "selectedCd" global, then invokes one named script function.
 * The result is turned into a string and, for everything except lyrics, deserialized as
 * case-insensitive JSON into a model type. Any failure goes through ShowError, which shows a
 * dialog, and the method returns an empty or default value. The logger, user variables and JSON
 * options are the only state the methods share.
 */
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.App.Features.Scripting;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.Downloading;
using BrateRix.Abstractions.Entities;
using Jint.Native;
using Jint.Native.Function;
using Jint.Runtime;
using ILog = Helium.Abstractions.Interfaces.IImLog;

namespace Helium.App.Features.TagDownloader
{
    /// <summary>
    /// Runs JavaScript scripts for lyrics, artwork, and plugin information.
    /// </summary>
    public class TagDownloaderEngine : ITagDownloaderEngine
    {
        #region Fields

        /// <summary>
        /// Every call on this logger uses ?., so a null logger only skips the app-log write; script
        /// messages still reach the script log view.
        /// </summary>
        private ILog _log;
        /// <summary>
        /// Read each time InitEngine runs, so variables edited between calls are picked up by the
        /// next engine without any reload step.
        /// </summary>
        private IUserVariables _userVariables;

        /// <summary>
        /// Case-insensitive matching lets script JSON keys such as "name" or "Name" bind to the
        /// same model property.
        /// </summary>
        private readonly JsonSerializerOptions _options;

        #endregion

        #region Local Methods

        /// <summary>
        /// Downloads text from a URL, with optional User-Agent and Authorization headers.
        /// </summary>
        private static string DownloadFromUrl(string url,
            string agent = "",
            string authorization = "")
        {
            using HttpClient client = new HttpClient();
            // A 30-second cap bounds each fetch; a timeout surfaces as an exception in the try
            // below and the script receives an empty string.
            client.Timeout = TimeSpan.FromSeconds(30);
            // Empty or null values add no header, so a script calling fetch(url, "", "") sends
            // neither User-Agent nor Authorization.
            if (!string.IsNullOrEmpty(agent))
            {
                client.DefaultRequestHeaders.Add("User-Agent", agent);
            }

            if (!string.IsNullOrEmpty(authorization))
            {
                client.DefaultRequestHeaders.Add("Authorization", authorization);
            }

            try
            {
                // Blocking on Result makes fetch return the body synchronously to the calling
                // script, which has no way to await it.
                var response = client.GetStringAsync(url).Result;
                return response;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so scripts must treat an empty string as a
                // failed download.
                ServiceLocator.Instance.Log.Warning("Error downloading from: " + url + ", " + ex.Message);
                return String.Empty;
            }
        }

        /// <summary>
        /// Logs a message to the app log and the downloader log view.
        /// </summary>
        private void CustomLog(object arg)
        {
            // The "[Script]" prefix marks script output in the app log, the same prefix ShowError
            // uses for script warnings.
            _log?.Info("[Script]" + arg);
            // The view model is resolved on every call from the service locator, so each log line
            // goes to whichever instance the locator holds at that moment.
            ServiceLocator.Instance.Resolve<IScriptLogViewModel>().AddToLog(arg.ToString());
        }

        private void Alert(object obj)
        {
            // The modal dialog blocks the script until the user dismisses it.
            MessageBox.Show(obj.ToString());
        }

        /// <summary>
        /// Creates a Jint engine with Helium-specific globals and user variables.
        /// </summary>
        private Jint.Engine InitEngine()
        {
            // A new engine per call means no globals or script state carry over between scripts or
            // between calls on the same script.
            var engine = new Jint.Engine();
            engine.SetValue("log", new Action<object>(CustomLog));
            // Exposes DownloadFromUrl to scripts as fetch(url, agent, authorization), returning
            // the response text or an empty string.
            engine.SetValue("fetch", new Func<string, string, string, string>(DownloadFromUrl));
            engine.SetValue("alert", new Action<object>(Alert));

            // Search-mode enum values are exposed as globals so scripts can compare against them
            // instead of hard-coding numbers.
            engine.SetValue("searchModeAlbumArtist", SearchMode.AlbumArtist);
            engine.SetValue("searchModeBarcode", SearchMode.Barcode);
#pragma warning disable CS0618 // Type or member is obsolete
            engine.SetValue("searchModeCatalogNumber", SearchMode.CatalogNumber);
#pragma warning restore CS0618 // Type or member is obsolete

            // Script-type values let a script report its type from getScriptData in a form that
            // GetAllScripts can compare with a ScriptType.
            engine.SetValue("scriptTypeTagDownloader", ScriptType.ScriptTypeTagDownloader);
            engine.SetValue("scriptTypeLyrics", ScriptType.ScriptTypeLyrics);
            engine.SetValue("scriptTypeAlbumPicture", ScriptType.ScriptTypeAlbumPicture);
            engine.SetValue("scriptTypeArtistPicture", ScriptType.ScriptTypeArtistPicture);
            engine.SetValue("scriptTypeLabelPicture", ScriptType.ScriptTypeLabelPicture);
            engine.SetValue("scriptTypeLabelInfo", ScriptType.ScriptTypeLabelInfo);
            engine.SetValue("scriptTypeArtistInfo", ScriptType.ScriptTypeArtistInfo);
            // The script-side name scriptTypeTrackInformation maps to
            // ScriptType.ScriptTypeTrackInfo, so scripts must use the longer name.
            engine.SetValue("scriptTypeTrackInformation", ScriptType.ScriptTypeTrackInfo);

            // User variables are set after the built-in globals, so a variable whose key matches a
            // built-in name such as "log" replaces it in that engine.
            var variables = _userVariables.GetVariables();
            foreach (var key in variables.Keys)
            {
                engine.SetValue(key, variables[key]);
            }

            return engine;
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Creates a script engine with the Helium logger and variables.
        /// </summary>
        public TagDownloaderEngine(ILog log, IUserVariables userVariables)
        {
            // Both dependencies are kept for the object's lifetime; each engine built later reads
            // them.
            this._log = log;
            this._userVariables = userVariables;
            _options = new JsonSerializerOptions()
            {
                PropertyNameCaseInsensitive = true
            };
        }

        /// <summary>
        /// Reads script names and metadata from a folder, optionally filtered by type.
        /// </summary>
        public Dictionary<string, string> GetAllScripts(ScriptType? scriptType, bool useFilter = false)
        {
            // Keys are script file paths and values are the display names taken from each script's
            // metadata.
            var retVal = new Dictionary<string, string>();
            // A missing downloaders folder yields an empty dictionary rather than an exception.
            if (!Directory.Exists(TalrofenHelpers.AppDownloadersFolder))
            {
     return retVal;
            }

            // Only .js files directly in the folder are considered; subfolders are not searched.
            var filenames = Directory.GetFiles(TalrofenHelpers.AppDownloadersFolder, "*.js");
            foreach (var filename in filenames)
            {
                // Metadata comes from fully executing each script, so a broken script raises its
                // own error dialog during this scan and is then left out as invalid.
                var metadata = GetScript(filename);
                if (metadata.ValidScript)
                {
                    // if type not specified, then accept any type.
                    if (scriptType == null)
                    {
                        retVal[filename] = metadata.Name;
                    }
                    else
                    {
                        // Comparing a nullable with a value is true only when the filter has a
                        // value equal to the script's type.
                        if (metadata.ScriptType == scriptType)
                        {
                            retVal[filename] = metadata.Name;
                        }
                    }
                }
            }

            // With useFilter on, paths listed in DisabledPictureScripts are dropped using
            // current-culture case-insensitive comparison, so "Foo.js" and "foo.js" count as the
            // same entry.
            if (useFilter)
            {
                var filteredResult = new Dictionary<string, string>();
                foreach (var pair in retVal)
                {
                    if (!HeliumGlobal.Instance.DisabledPictureScripts.Contains(pair.Key, StringComparer.CurrentCultureIgnoreCase))
                    {
                        filteredResult[pair.Key] = pair.Value;
                    }
                }

                return filteredResult;
            }

            return retVal;
        }

        /// <summary>
        /// Reads metadata from a downloader script.
        /// </summary>
        public ScriptMetadata GetScript(string filename)
        {
            try
            {
                // The script body must run before Invoke so that getScriptData exists as a global
                // function.
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                // The script's return value is converted to a string and must be JSON describing a
                // ScriptMetadata.
                var json = engine.Invoke("getScriptData").ToString();
                var scriptMetaData = JsonSerializer.Deserialize<ScriptMetadata>(json, _options);
                // Any metadata object parsed from the JSON marks the script valid, even if fields
                // such as Name are missing.
                if (scriptMetaData != null)
                {
                    scriptMetaData.ValidScript = true;
                }
                // JSON text "null" deserializes to null; a placeholder marked invalid is returned
                // instead so callers never get null.
                if (scriptMetaData == null)
                {
                    scriptMetaData = new ScriptMetadata();
                    scriptMetaData.ValidScript = false;
                }

                return scriptMetaData;
            }
            catch (Exception ex)
            {
                // File read errors, script runtime errors, a missing getScriptData and malformed
                // JSON all end here as an invalid script.
                ShowError(ex, filename);
                return new ScriptMetadata()
                {
                    ValidScript = false
                };
            }
        }

        /// <summary>
        /// Gets album track results for a tag downloader script.
        /// </summary>
        public List<PluginTrackSearchResult> GetAlbumResults(TrackDownloadPayload payload, string filename)
        {
            try
            {
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                // The payload is set after Execute, so top-level script code cannot see it; only
                // the functions invoked afterward can.
                engine.SetValue("payload", payload);
                var json = engine.Invoke("getAlbumResults").ToString();
                var albumWithTracks = JsonSerializer.Deserialize<List<PluginTrackSearchResult>>(json, _options);
                // If the script returns the JSON text "null", null is returned here instead of the
                // empty list used on failure.
                return albumWithTracks;
            }
            catch (Exception ex)
            {
                ShowError(ex, filename);
                return new List<PluginTrackSearchResult>();
            }
        }

        /// <summary>
        /// Gets album and track information from a tag downloader script.
        /// </summary>
        public PluginAlbumInformation GetPluginAlbumInformation(string id, int selectedCd, string filename)
        {
            try
            {
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                // selectedCd reaches the script both as a global and as the second argument to
                // getAlbumWithTracks, after id.
                engine.SetValue("selectedCd", selectedCd);
                var json = engine.Invoke("getAlbumWithTracks", id, selectedCd).ToString();
                var albumWithTracks = JsonSerializer.Deserialize<PluginAlbumInformation>(json, _options);
                return albumWithTracks;
            }
            catch (Exception ex)
            {
                ShowError(ex, filename);
                return new PluginAlbumInformation();
            }
        }

        /// <summary>
        /// Gets lyrics text from a lyrics script.
        /// </summary>
        public string GetLyrics(LyricsDownloadPayload payload, string filename)
        {
            try
            {
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                engine.SetValue("payload", payload);
                // Lyrics are taken as plain text from the script's return value; no JSON parsing
                // is applied.
                var result = engine.Invoke("getLyrics");
                return result.ToString();
            }
            catch (Exception ex)
            {
                ShowError(ex, filename);
                // An empty string stands for both a script failure and no lyrics found.
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets album pictures from an album-picture script.
        /// </summary>
        public List<AlbumPictureResult> GetAlbumPictures(AlbumPictureDownloadPayload payload, string filename)
        {
            try
            {
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                engine.SetValue("payload", payload);
                var json = engine.Invoke("getAlbumPictures").ToString();
                // The script must return a JSON array of picture results; each entry maps to an
                // AlbumPictureResult.
                var albumPictures = JsonSerializer.Deserialize<List<AlbumPictureResult>>(json, _options);
                return albumPictures;
            }
            catch (Exception ex)
            {
                ShowError(ex, filename);
                return new List<AlbumPictureResult>();
            }
        }

        /// <summary>
        /// Gets artist pictures from an artist-picture script.
        /// </summary>
        public List<AlbumPictureResult> GetArtistPictures(ArtistPictureDownloadPayload payload, string filename)
        {
            try
            {
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                engine.SetValue("payload", payload);
                var json = engine.Invoke("getArtistPictures").ToString();
                // Artist pictures reuse the AlbumPictureResult shape, so artist scripts return the
                // same JSON fields as album-picture scripts.
                var artistPictures = JsonSerializer.Deserialize<List<AlbumPictureResult>>(json, _options);
                return artistPictures;
            }
            catch (Exception ex)
            {
                ShowError(ex, filename);
                return new List<AlbumPictureResult>();
            }
        }

        /// <summary>
        /// Gets label pictures from a label-picture script.
        /// </summary>
        public List<AlbumPictureResult> GetLabelPictures(LabelPictureDownloadPayload payload, string filename)
        {
            try
            {
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                engine.SetValue("payload", payload);
                var json = engine.Invoke("getLabelPictures").ToString();
                // Label pictures also reuse AlbumPictureResult, the same shape as album and artist
                // pictures.
                var labelPictures = JsonSerializer.Deserialize<List<AlbumPictureResult>>(json, _options);
                return labelPictures;
            }
            catch (Exception ex)
            {
                ShowError(ex, filename);
                return new List<AlbumPictureResult>();
            }
        }

        /// <summary>
        /// Gets label information from a label-info script.
        /// </summary>
        public PluginLabelInformation GetLabelInfo(LabelInfoPayload payload, string filename)
        {
            try
            {
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                engine.SetValue("payload", payload);
                // The script function getLabelInformation must return one JSON object, not an
                // array.
                var json = engine.Invoke("getLabelInformation").ToString();
                var labelInfo = JsonSerializer.Deserialize<PluginLabelInformation>(json, _options);
                return labelInfo;
            }
            catch (Exception ex)
            {
                ShowError(ex, filename);
                return new PluginLabelInformation();
            }
        }

        /// <summary>
        /// Gets artist information from an artist-info script.
        /// </summary>
        public PluginArtist GetArtistInfo(ArtistInfoPayload payload, string filename)
        {
            try
            {
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                engine.SetValue("payload", payload);
                // The script function getArtistInformation must return a single JSON object
                // describing the artist.
                var json = engine.Invoke("getArtistInformation").ToString();
                var artistInfo = JsonSerializer.Deserialize<PluginArtist>(json, _options);
                return artistInfo;
            }
            catch (Exception ex)
            {
                ShowError(ex, filename);
                return new PluginArtist();
            }
        }

        /// <summary>
        /// Gets album and track information from a track information script.
        /// </summary>
        public List<PluginAlbumInformation> GetAlbumWithTracks(AlbumPictureDownloadPayload payload, string filename)
        {
            // This method takes an AlbumPictureDownloadPayload; the script reads the same payload
            // fields that album-picture scripts see.
            try
            {
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                engine.SetValue("payload", payload);
                // Expects a JSON array, so a script may return several candidate albums, each with
                // its tracks.
                var json = engine.Invoke("getAlbumsWithTrackInformation").ToString();
                var albumWithTracks = JsonSerializer.Deserialize<List<PluginAlbumInformation>>(json, _options);
                return albumWithTracks;
            }
            catch (Exception ex)
            {
                ShowError(ex, filename);
                return new List<PluginAlbumInformation>();
            }
        }

        /// <summary>
        /// Gets album track results from a track information script.
        /// </summary>
        public List<PluginTrackSearchResult> GetAlbumResults(AlbumPictureDownloadPayload payload, string filename)
        {
            // This overload is chosen by payload type and calls the same getAlbumResults function
            // as the TrackDownloadPayload overload.
            try
            {
                var engine = InitEngine();
                var body = File.ReadAllText(filename);
                engine.Execute(body);
                engine.SetValue("payload", payload);
                var json = engine.Invoke("getAlbumResults").ToString();
                var albumWithTracks = JsonSerializer.Deserialize<List<PluginTrackSearchResult>>(json, _options);
                return albumWithTracks;
            }
            catch (Exception ex)
            {
                ShowError(ex, filename);
                return new List<PluginTrackSearchResult>();
            }
        }

        /// <summary>
        /// Gets the displayed error text from an exception.
        /// </summary>
        private static string GetErrorMessage(Exception ex)
        {
            // With no inner exception the text is the stack trace, or the message if there is no
            // trace; with one it is the message, the inner trace, then the outer trace.
            return ex.InnerException == null ?
                ex.StackTrace ?? ex.Message :
                $"{ex.Message}\n{ex.InnerException.StackTrace}\n\n{ex.StackTrace}";
        }

        /// <summary>
        /// Shows a script error dialog and logs it.
        /// </summary>
        private void ShowError(Exception ex,
            string filename)
        {
            // These exact messages are handled by key-setup dialogs and return early, so no
            // script-error dialog or log warning is produced for them.
            switch (ex.Message)
            {
                case "DiscogsConsumerKey is not defined":
                    ShowDiscogsKeyError("DiscogsConsumerKey");
                    return;
                case "DiscogsConsumerSecret is not defined":
                    ShowDiscogsKeyError("DiscogsConsumerSecret");
                    return;
                case "DiscogsToken is not defined":
                    ShowDiscogsKeyError("DiscogsToken");
                    return;
                case "DiscogsTokenSecret is not defined":
                    ShowDiscogsKeyError("DiscogsTokenSecret");
                    return;
                case "LastfmApiKey is not defined":
                    ShowLastFmError();
                    return;
            }

            // An empty string is used when there is no inner exception, so the dialog text never
            // contains "null".
            var innerStackTrace = ex.InnerException == null ? "" : ex.InnerException.StackTrace;
            // The file path is appended so the user can tell which script failed when several
            // scripts run in turn.
            MessageBox.Show($"Script error:\n{GetErrorMessage(ex)}\n{innerStackTrace}\n\nFile:{filename}");
            // Only the message text from GetErrorMessage is logged; the inner stack trace and file
            // name appear only in the dialog.
            _log?.Warning("[Script]" + GetErrorMessage(ex));
        }

        /// <summary>
        /// Explains how to create a Discogs key variable.
        /// </summary>
        private static void ShowDiscogsKeyError(string key)
        {
            // The instructions name all four Discogs variables whichever one was missing; only the
            // first line of the dialog names the specific key.
            const string keysView = "To be able to use this script you will need to:\n" +
                                    "1. Create an application from here: https://www.discogs.com/settings/developers\n" +
                                    "2. Define DiscogsConsumerKey, DiscogsConsumerSecret, DiscogsToken and DiscogsTokenSecret " +
                                    "from:\n" +
                                    "Tools >Options > Variables";
            MessageBox.Show($"{key} is not set.\n\n{keysView}");
        }

        /// <summary>
        /// Explains how to create a Last.fm key variable.
        /// </summary>
        private static void ShowLastFmError()
        {
            // Guidance shown when the LastfmApiKey variable is missing, telling the user where to
            // create a key and where to set it.
            const string keysView = "To be able to use this script you will need to:\n" +
                                    "1. Create an account from here: https://www.last.fm/api/account/create\n" +
                                    "2. Define LastfmApiKey from:\nTools >Options > Variables";
            MessageBox.Show($"LastfmApiKey is not set.\n\n{keysView}");
        }

        #endregion
    }
}
