/*
 * Runs script code against one shared script host, which is loaded with tracks, albums, artists
 * and the selected album before each run. RunScriptFile reads a file and hands its text to
 * RunScript. RunScript counts nesting in static fields, so a top-level run reports failure when
 * any script it started failed, even if its own code succeeded. GetScriptHost collects selection
 * data inside a UI-thread callback. When no tracks are passed in, it builds script tracks from the
 * selection and merges in extra data fetched in one database batch. All state is static and shared
 * by every caller.
 */
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
using Helium.App.Classes.Scripting;
using Helium.App.Features.Scripting;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Models;
using NeonScripting;
using NeonScripting.Models;

namespace Helium.App.Features.ActionManager;

public static class ActionExecutor
{
    /// <summary>
    /// Counts RunScript calls in progress; zero means the next call is top-level. It is raised
    /// before the host is prepared and lowered in the finally block.
    /// </summary>
    private static int _executionDepth = 0;
    /// <summary>
    /// Set by a failing run at any depth, cleared only when a top-level run starts, and read only
    /// for the top-level result.
    /// </summary>
    private static bool _nestedFailureOccurred = false;

    /// <summary>
    /// Cleared before each run, so after a successful run it is empty; on failure it holds the text
    /// from RunScriptService.
    /// </summary>
    public static string ErrorMessage { get; set; }

    public static async Task<bool> RunScriptFile(string filename, IEnumerable<NeonScriptTrack> tracks)
    {
        if (File.Exists(filename))
        {
            var code = await File.ReadAllTextAsync(filename);
            return await RunScript(code, tracks);
        }

        // A missing file gives false without setting ErrorMessage or writing to the log.
        return false;
    }

    public static async Task<bool> RunScript(string code, IEnumerable<NeonScriptTrack>? defaultTracks = null, Action<string>? progressCallback = null)
    {
        // Example: an outer script sees depth 0 and is top-level; a script it starts sees depth 1,
        // so its isTopLevelCall is false.
        var isTopLevelCall = _executionDepth == 0;

        if (isTopLevelCall)
        {
            _nestedFailureOccurred = false;
        }

        _executionDepth++;

        var scriptHost = await GetScriptHost(defaultTracks);

        EventHandler? progressHandler = null;

        if (progressCallback != null)
        {
            // The handler is kept in a variable so the finally block can detach it from the shared
            // host after this run.
            progressHandler = (_, _) => progressCallback(scriptHost.ProgressText);
            scriptHost.OnProgressUpdate += progressHandler;
        }

        try
        {
            var service = ServiceLocator.Instance.Resolve<IRunScriptService>();

            ErrorMessage = string.Empty;

            var success = await service.ExecuteScript(code, scriptHost);

            if (!success)
            {
                ErrorMessage = RunScriptService.ErrorMessage;
                ServiceLocator.Instance.Resolve<IScriptLogViewModel>().AddToLog(ErrorMessage, true);
                // Recorded so that the enclosing top-level call also reports failure.
                _nestedFailureOccurred = true;
            }

            // Example: the outer script succeeds but an inner one failed, so the outer call
            // returns false; nested calls return only their own result.
            return isTopLevelCall
                ? success && !_nestedFailureOccurred
                : success;
        }
        finally
        {
            if (progressHandler is not null)
            {
                scriptHost.OnProgressUpdate -= progressHandler;
            }

            _executionDepth--;
        }
    }

    private static async Task<NeonScriptHost> GetScriptHost(IEnumerable<NeonScriptTrack>? defaultTracks)
    {
        var host = ServiceLocator.Instance.NeonScriptHost;
        var selectedFilesLocator = ServiceLocator.Instance.SelectedFilesLocator;

        // The same host object is used for every run, and its tracks, albums and artists are
        // replaced each time.
        var scriptHost = (NeonScriptHost)host;
        var trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;

        // Get UI-dependent data on the UI thread
        List<INeonTrack>? selectedTracks = null;
        var albums       = new List<NeonScriptAlbum>();
        var artists      = new List<NeonScriptArtist>();
        HeliumAlbum? selectedAlbum = null;

        // The lists filled in this callback are read after the call returns.
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            // Tracks are taken from the selection only when no default tracks were given; albums,
            // artists and the selected album always come from the selection.
            if (defaultTracks == null)
            {
                selectedTracks = new List<INeonTrack>();
                if (selectedFilesLocator?.Tracks is not null)
                {
                    selectedTracks = selectedFilesLocator.Tracks.ToList();
                }
            }

            foreach (var album in selectedFilesLocator?.Albums ?? [])
            {
                var heliumAlbum = (HeliumAlbum)album;
                albums.Add(heliumAlbum.ToScriptAlbum());
            }

            foreach (var artist in selectedFilesLocator?.Artists ?? [])
            {
                var heliumArtist = (HeliumArtist)artist;
                artists.Add(heliumArtist.ToScriptArtist());
            }

            selectedAlbum = (HeliumAlbum?)selectedFilesLocator!.SelectedAlbum;
        });

        List<NeonScriptTrack> tracks;

        if (defaultTracks is not null)
        {
            // Given tracks are used as they are, with no extra data merged in.
            tracks = defaultTracks.ToList();
        }
        else
        {
            tracks = new List<NeonScriptTrack>();

            // Get extra data from database in one batch
            var extraDataDict = await trackViewBusiness.GetExtraDataForTracksAsync(selectedTracks!.Select(t => t.DetailId));

            foreach (var track in selectedTracks!)
            {
                var scriptTrack = ((INeonTrack)track).ToScriptTrack();

                // Merge in extraDetails
                if (extraDataDict.TryGetValue(track.DetailId, out ExtraMetaDataForScripts? extraData))
                {
                    if (scriptTrack.Quality == 0)
                    {
                        scriptTrack.Quality = extraData.Quality;
                    }

                    if (string.IsNullOrEmpty(scriptTrack.Biography))
                    {
                        scriptTrack.Biography = extraData.Biography;
                    }

                    if (string.IsNullOrEmpty(scriptTrack.Lyrics))
                    {
                        scriptTrack.Lyrics = extraData.Lyrics;
                    }
                }

                tracks.Add(scriptTrack);
            }
        }

        scriptHost.SetTracks(tracks);
        scriptHost.SetAlbums(albums);
        scriptHost.SetArtists(artists);

        // A null selection leaves SelectedAlbum null.
        scriptHost.SelectedAlbum = selectedAlbum?.ToScriptAlbum();

        return scriptHost;
    }
}
