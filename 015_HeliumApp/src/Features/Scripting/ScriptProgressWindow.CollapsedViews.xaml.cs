/*
 * Runs a queue of script files against the current selection and shows progress while they run. In
 * immediate mode, ExecScript queues one script from the app scripts folder, shows the window
 * modally and starts at once on load. Otherwise the user adds files and presses OK. ExecScripts
 * loads the selected tracks, albums, artists and the selected album into the locator's script
 * host. It then runs the scripts in order through the run-script service, stops at the first
 * failure, reports the outcome in message boxes, publishes a ScriptExecutedEvent and closes the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Classes.Scripting;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Startup;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Microsoft.Win32;
using NeonScripting;
using NeonScripting.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Scripting;

public partial class ScriptProgressWindow
{
    /// <summary>
    /// Full paths of the scripts to run, in order. The list box is bound to this collection, so
    /// every addition shows up in the UI.
    /// </summary>
    private readonly ObservableCollection<string> _scripts = 
    [ 
    ];

    /// <summary>
    /// ExecScript sets this before ShowDialog so the Loaded handler runs the scripts at once
    /// instead of waiting for OK.
    /// </summary>
    private bool ImmidiateMode { get; set; } = false;

    /// <summary>
    /// When true, ExecScripts shows no abort message, no immediate-mode result message and no
    /// ScriptExecutedEvent. Error text from the run service is still shown.
    /// </summary>
    private bool _noAbortMessage = false;

    public ScriptProgressWindow()
    {
        InitializeComponent();

        // Set the owner of the window
        Owner = Application.Current.MainWindow;

        ScriptsLb.ItemsSource = _scripts;
    }

    /// <summary>
    /// This method add a single script to the list of scripts
    /// to process
    /// </summary>
    /// <param name="filename"></param>
    public void PushScript(string filename)
    {
        // Replaces anything already queued, so exactly one path remains. Under Path.Combine, a
        // rooted filename is used as it is.
        _scripts.Clear();
        _scripts.Add(Path.Combine(TalrofenHelpers.AppScriptsFolder, filename));
    }

    public static void ExecScript(string filename, bool noAbortMessage = false)
    {
        ScriptProgressWindow w = new ScriptProgressWindow()
        {
            _noAbortMessage = noAbortMessage
        };

        // push the script workd and got for it
        w.PushScript(filename);
        // ImmidiateMode must be set before ShowDialog, because the Loaded handler reads it.
        // ShowDialog then blocks until ExecScripts calls Close.
        w.SelectStackPanel.Visibility = Visibility.Collapsed;
        w.ImmidiateMode = true;
        w.ShowDialog();
    }

    private async Task<INeonScriptHost> GetScriptHost()
    {
        INeonScriptHost scriptHost = ServiceLocator.Instance.NeonScriptHost;
        ISelectedFilesLocator sfl = ServiceLocator.Instance.SelectedFilesLocator;

        // The concrete type is needed for the setters below. A host of any other type throws
        // InvalidCastException here.
        NeonScriptHost nsh = (NeonScriptHost)scriptHost;

        // Cleared so that a return message left over from an earlier run is not reported as this
        // run's result.
        scriptHost.ReturnMessage = string.Empty;

        // Tracks are awaited first because they need a repository lookup. Albums and artists are
        // converted synchronously.
        var tracks = await GetScriptTracks(sfl);
        nsh.SetTracks(tracks);

        var albums = GetScriptAlbums(sfl);
        nsh.SetAlbums(albums);

        var artists = GetScriptArtists(sfl);

        nsh.SetArtists(artists);
        // A null selection passes the cast and clears the host's album; an album that is not a
        // HeliumAlbum throws.
        var album = (HeliumAlbum)sfl.SelectedAlbum;
        if (album != null)
        {
            nsh.SelectedAlbum = album.ToScriptAlbum();
        }
        else
        {
            nsh.SelectedAlbum = null;
        }

        // The host may raise progress from a non-UI thread, so the text update goes through
        // InvokeOnUiThread.
        nsh.OnProgressUpdate += (_, _) =>
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                tbUserProgress.Text = nsh.ProgressText;
            });
        };

        return scriptHost;
    }

    private async Task ExecScripts()
    {
        var globalState = ServiceLocator.Instance.Resolve<IGlobalState>();
        globalState.ScriptOwnerWindow = this;

        // Swaps the script list view for the progress view before any script starts.
        MainView.Visibility = Visibility.Collapsed;
        ProgressView.Visibility = Visibility.Visible;

        IRunScriptService runScriptService = ServiceLocator.Instance.Resolve<IRunScriptService>();

        // A 1-based counter for the progress text. While the second of three scripts runs, it
        // reads "Processing script 2/3".
        int idx = 1;
        var scriptHost = await GetScriptHost();

        bool scriptOk = true;
        string scriptErrorMessage = string.Empty;
        foreach (var script in _scripts)
        {
            tbProgress.Text = $"Processing script {idx}/{_scripts.Count}";

            scriptOk = await runScriptService.ExecuteScriptFile(script, scriptHost);
            // The error text comes from a static property read right after each run, so it
            // describes only the latest script.
            scriptErrorMessage = RunScriptService.ErrorMessage;
            if (!scriptOk) 
            {
                ServiceLocator.Instance.Resolve<IScriptLogViewModel>().AddToLog(scriptErrorMessage, true);
                // Stops at the first failing script. Later scripts in the queue are not run.
                break;
            }
            
            idx++;
        }

        if (!scriptOk)
        {
            // A failure with error text shows that text. A failure without text counts as an abort
            // and shows the host's return message, or "Aborted" if that is empty, unless
            // suppressed.
            if (!string.IsNullOrEmpty(scriptErrorMessage))
            {
                MessageBoxWindow.ShowMessage(scriptErrorMessage, "Error");
            }
            else if (!_noAbortMessage)
            {
                MessageBoxWindow.ShowMessage(string.IsNullOrEmpty(scriptHost.ReturnMessage) ? "Aborted" : scriptHost.ReturnMessage, "");
            }
        }

        // Immediate mode adds a second message. On success it shows the completion message. On
        // failure it shows the return message or the translated completed-with-errors text. An
        // immediate abort without error text therefore shows two message boxes.
        if (ImmidiateMode && !_noAbortMessage)
        {
            if (scriptOk)
            {
                ShowScriptCompletedMessage(scriptHost);
            }
            else
            {
                MessageBoxWindow.ShowMessage(string.IsNullOrEmpty(scriptHost.ReturnMessage) ? TranslationHelper.GetString("ScriptCompletedWithErrors") : scriptHost.ReturnMessage, "");
            }
        }
        
        if (!_noAbortMessage)
        {
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new ScriptExecutedEvent());
        }
        
        // The window closes after every run, whether it succeeded or failed, and this ends
        // ShowDialog in immediate mode.
        Close();
    }

    private static void ShowScriptCompletedMessage(INeonScriptHost sh)
    {
        // Success without a return message uses the do-not-show-again dialog keyed "SCRIPTOK". A
        // return message is always shown.
        if (string.IsNullOrEmpty(sh.ReturnMessage))
        {
            DoNotShowAgainDialog.ShowDoNotShowAgainDialog("SCRIPTOK", "ScriptCompletedSuccessfully", "Script executed ok");
        }
        else
        {
            MessageBoxWindow.ShowMessage(sh.ReturnMessage, "");
        }
    }

    private static async Task<List<NeonScriptTrack>> GetScriptTracks(ISelectedFilesLocator sfl)
    {
        var trackBusiness = ServiceLocator.Instance.TrackViewBusiness;
        var tracks = new List<NeonScriptTrack>();

        // With no locator or no tracks, the method returns an empty list and skips the repository
        // query.
        if (sfl?.Tracks == null) return tracks;

        var trackInterfaces = sfl.Tracks.ToList();
        var detailIds = trackInterfaces.Select(t => t.DetailId).ToList();
        // Extra data for every track is fetched in one call, keyed by DetailId.
        var extraDataDict = await trackBusiness.GetExtraDataForTracksAsync(detailIds);

        foreach (var t in trackInterfaces)
        {
            var scriptTrack = HeliumTrackConverter.ToScriptTrack(t);

            // Merge extra data from repository
            if (extraDataDict.TryGetValue(t.DetailId, out var extraData))
            {
                // Repository values only fill gaps. A zero quality, an empty biography or empty
                // lyrics from the converter is replaced, and set values are kept. Tracks with no
                // dictionary entry are added unchanged.
                if (scriptTrack.Quality == 0) scriptTrack.Quality = extraData.Quality;
                if (string.IsNullOrEmpty(scriptTrack.Biography)) scriptTrack.Biography = extraData.Biography;
                if (string.IsNullOrEmpty(scriptTrack.Lyrics)) scriptTrack.Lyrics = extraData.Lyrics;
            }

            tracks.Add(scriptTrack);
        }

        return tracks;
    }

    private static List<NeonScriptArtist> GetScriptArtists(ISelectedFilesLocator sfl)
    {
        List<NeonScriptArtist> artists = new List<NeonScriptArtist>();

        if (sfl is { Artists: not null })
        {
            foreach (var artist in sfl.Artists)
            {
                // Each artist must be a HeliumArtist, and any other type throws
                // InvalidCastException.
                artists.Add(((HeliumArtist)artist).ToScriptArtist());
            }
        }

        return artists;
    }

    private static List<NeonScriptAlbum> GetScriptAlbums(ISelectedFilesLocator sfl)
    {
        List<NeonScriptAlbum> albums = new List<NeonScriptAlbum>();

        if(sfl is { Albums: not null })
        {
            foreach (var album in sfl.Albums)
            {
                // Each album must be a HeliumAlbum, and any other type throws
                // InvalidCastException.
                albums.Add(((HeliumAlbum)album).ToScriptAlbum());
            }
        }
        return albums;
    }

    private async void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Shows progress
        await ExecScripts();
    }

    private void AddButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // The picked path is queued as it is, so it may lie outside the app scripts folder.
        // Duplicates are allowed.
        if (GeneralToolHelpers.OpenFileDialogNew(out var fileName, "", "", "All supported files|*.cs", "*.cs"))
        {
            _scripts.Add(fileName);
        }
    }

    private async void ScriptProgressWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Immediate mode runs at once and skips restoring placement. Placement is still saved on
        // close, keyed by the full type name.
        if (ImmidiateMode)
        {
            await ExecScripts();  
        }
        else
        {
            GeneralAppHelpers.RestoreWindowState(this, GetType().FullName);
        }
    }

    private void ScriptProgressWindow_OnPreviewClosed(object? sender, WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().FullName);
    }
}
