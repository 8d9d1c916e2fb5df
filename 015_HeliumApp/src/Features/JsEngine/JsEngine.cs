/*
 * Runs a user's JavaScript file with Jint against the currently selected tracks, albums and
 * artists. RunScript builds script models for these, hands them to InitEngine together with
 * logging, progress, remote-call and database objects as script globals, runs the file, then calls
 * its generalScript function and reads the result as a boolean. Script failures go to the script
 * log and a message box and yield false. RemoteCalls is set at the start of each run, before
 * InitEngine reads it.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Features.Scripting;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Models;
using Helium.Business.Interfaces;
using Jint;
using Jint.Runtime;
using Jint.Runtime.Interop;
using NeonScripting;
using NeonScripting.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Helium.App.Features.JsEngine;

public class JsEngine : IJsEngine
{
    public JsEngine(IImLog log, INeonScriptHost neonScriptHost)
    {
        Log = log;
        NeonScriptHost = neonScriptHost;
    }


    private IImLog Log { get; }
    private INeonScriptHost NeonScriptHost { get; }
    /// <summary>
    /// Set at the start of each RunScript; calling InitEngine before that would expose the previous
    /// run's value, or null on the first run.
    /// </summary>
    private INeonRemoteCalls RemoteCalls { get; set; }

    /// <summary>
    /// Exposed to scripts as log: writes a timestamped line to the application log and the plain
    /// text to the script log view, where a null argument shows as "no data".
    /// </summary>
    private void CustomLog(object arg)
    {
        Log?.Info($"[Script][{DateTime.Now}]{arg}");

        var log = ServiceLocator.Instance.Resolve<IScriptLogViewModel>();
        var text = arg != null ? arg.ToString() : "no data";
        log.AddToLog(text);
    }

    private void UpdateProgress(string data)
    {
        NeonScriptHost.UpdateProgress(data);
    }




    /// <summary>
    /// AllowClr lets scripts use the exposed .NET objects and types, TaskInterop lets them work
    /// with tasks, and the one-minute timeout stops scripts that run too long. The type references
    /// give scripts a List&lt;string&gt; constructor and the two enum types.
    /// </summary>
    private Engine InitEngine(List<NeonScriptTrack> tracks, List<NeonScriptAlbum> albums, List<NeonScriptArtist> artists, INeonScriptDatabase neonScriptDatabase)
    {
        var engine = new Engine(opts =>
        {
            opts.AllowClr();
            opts.ExperimentalFeatures = ExperimentalFeature.TaskInterop;
            opts.TimeoutInterval(TimeSpan.FromMinutes(1));
        });

        engine.SetValue("tracks", tracks);
        engine.SetValue("albums", albums);
        engine.SetValue("artists", artists);
        engine.SetValue("log", new Action<object>(CustomLog));
        engine.SetValue("ListOfString", TypeReference.CreateTypeReference(engine, typeof(List<string>)));
        engine.SetValue("remote", RemoteCalls);
        engine.SetValue("database", neonScriptDatabase);
        engine.SetValue("UpdateProgress", new Action<string>(UpdateProgress));
        engine.SetValue("ScriptTagDeleteTypes", TypeReference.CreateTypeReference(engine, typeof(ScriptTagDeleteTypes)));
        engine.SetValue("ScriptAttachedPictureTypes", TypeReference.CreateTypeReference(engine, typeof(ScriptAttachedPictureTypes)));
        return engine;
    }

    /// <summary>
    /// The result follows JavaScript truthiness, so a generalScript that returns nothing gives
    /// false. Gathering data and building the engine happen outside the try, so their exceptions
    /// reach the caller.
    /// </summary>
    public async Task<bool> RunScript(string filename, IEnumerable<NeonScriptTrack> defaultTracks = null)
    {
        RemoteCalls = ServiceLocator.Instance.NeonScriptHost.RemoteCalls;
        var tracks = await GetTracks(defaultTracks);
        var albums = GetScriptAlbums(ServiceLocator.Instance.SelectedFilesLocator);
        var artists = GetScriptArtists(ServiceLocator.Instance.SelectedFilesLocator);
        var neonScriptDatabase = ServiceLocator.Instance.NeonScriptHost.Database;
        var engine = InitEngine(tracks, albums, artists, neonScriptDatabase);


        // A missing or unreadable file throws here, outside the catch, instead of showing a
        // message box.
        var generalScriptContents = File.ReadAllText(filename);

        try
        {
            // Runs the file's top-level code, which must define generalScript; if it doesn't,
            // Invoke throws and the catch below reports it.
            engine.Execute(generalScriptContents);

            var hasChangeWorthyResult = TypeConverter.ToBoolean(engine.Invoke("generalScript", Array.Empty<object>()));
            
            return hasChangeWorthyResult;

        }
        catch (Exception ex)
        {
            // For script errors the JavaScript stack trace, when present, is appended so the log
            // shows where in the script it failed.
            var message = ex is JavaScriptException jsEx ? jsEx.Message : ex.Message;

            if (ex is JavaScriptException jsException && jsException.JavaScriptStackTrace != null)
            {
                message += Environment.NewLine + jsException.JavaScriptStackTrace;
            }

            ServiceLocator.Instance.Resolve<IScriptLogViewModel>().AddToLog(message, error: true);

            MessageBox.Show(message);
            return false;
        }
    }


    /// <summary>
    /// Caller-supplied tracks are used as given; otherwise the selection's tracks are converted,
    /// and an empty or missing selection yields an empty list.
    /// </summary>
    private static async Task<List<NeonScriptTrack>> GetTracks(IEnumerable<NeonScriptTrack> defaultTracks)
    {
        var trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;

        List<NeonScriptTrack> tracks;

        if (defaultTracks != null)
        {
            tracks = defaultTracks.ToList();
        }
        else
        {
            tracks = new List<NeonScriptTrack>();
            var sfl = ServiceLocator.Instance.SelectedFilesLocator;
            if (sfl?.Tracks != null)
            {
                var tracksInList = sfl.Tracks.ToList();
                // Extra data for all selected tracks is fetched in one call, keyed by DetailId;
                // tracks missing from the result keep only their own fields.
                var extraDataDict = await trackViewBusiness.GetExtraDataForTracksAsync(tracksInList.Select(t => t.DetailId));

                foreach (var track in tracksInList)
                {
                    var scriptTrack = track.ToScriptTrack();
                    if (extraDataDict.TryGetValue(track.DetailId, out var extraData))
                    {
                        // Merge extra data if not already set by main track model
                        if (scriptTrack.Quality == 0) scriptTrack.Quality = extraData.Quality;
                        if (string.IsNullOrEmpty(scriptTrack.Biography)) scriptTrack.Biography = extraData.Biography;
                        if (string.IsNullOrEmpty(scriptTrack.Lyrics)) scriptTrack.Lyrics = extraData.Lyrics;
                    }
                    tracks.Add(scriptTrack);
                }
            }
        }

        return tracks;
    }

    /// <summary>
    /// Each selected artist is cast to HeliumArtist, so an item of another type throws
    /// InvalidCastException.
    /// </summary>
    private static List<NeonScriptArtist> GetScriptArtists(ISelectedFilesLocator sfl)
    {
        var artists = new List<NeonScriptArtist>();
        if (sfl?.Artists != null)
        {
            foreach (var artist in sfl.Artists)
            {
                artists.Add(((HeliumArtist)artist).ToScriptArtist());
            }
        }

        return artists;
    }

    /// <summary>
    /// Each selected album is cast to HeliumAlbum, so an item of another type throws
    /// InvalidCastException; no selection gives an empty list.
    /// </summary>
    private static List<NeonScriptAlbum> GetScriptAlbums(ISelectedFilesLocator sfl)
    { 
        var albums = new List<NeonScriptAlbum>();
        if (sfl?.Albums != null)
        {
            foreach (var album in sfl.Albums)
            {
                albums.Add(((HeliumAlbum)album).ToScriptAlbum());
            }
        }

        return albums;
    }
}
