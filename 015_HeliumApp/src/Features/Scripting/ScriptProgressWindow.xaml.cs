/*
 * Runs one or more C# script files against the current library selection and shows progress while
 * they run. In immediate mode, entered through ExecScript, a single script from the app scripts
 * folder is queued, the selection panel is hidden and the Loaded handler starts execution;
 * otherwise the user adds files and presses OK. ExecScripts builds the script host from the
 * selected tracks, albums and artists, runs the queue in order and stops at the first failure. It
 * then reports the outcome and closes the window. The noAbortMessage flag suppresses the abort and
 * completion messages and the ScriptExecutedEvent.
 */
using System.Collections.ObjectModel;
using System.IO;
using Helium.App.Classes;
using Helium.App.Classes.Scripting;
using Helium.Models;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using NeonScripting;
using NeonScripting.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Scripting
{
    public partial class ScriptProgressWindow
    {
        /// <summary>
        /// Set only by ExecScript. It decides whether Loaded starts execution or restores the saved
        /// window state.
        /// </summary>
        private bool ImmidiateMode { get; set; }
        private bool _noAbortMessage;

        public ScriptProgressWindow ()
        {
            InitializeComponent ();
            Owner = System.Windows.Application.Current.MainWindow;

            ScriptsLb.ItemsSource = _scripts;
        }

        private readonly ObservableCollection<string> _scripts = new ObservableCollection<string>();

        public void PushScript (string filename)
        {
            // The queue is cleared first, so it holds just this one script. Path.Combine returns
            // filename unchanged when it is already a rooted path.
            _scripts.Clear();
            _scripts.Add((Path.Combine(Models.Helpers.TalrofenHelpers.AppScriptsFolder, filename)));
        }


        /// <summary>
        /// Opens a script and executes it right away. The script selection is not shown in such cases.
        /// </summary>
        public static void ExecScript (string filename, bool noAbortMessage = false)
        {
            var window = new ScriptProgressWindow { _noAbortMessage = noAbortMessage };
            window.PushScript(filename);
            window.SelectStackPanel.Visibility = System.Windows.Visibility.Hidden;
            window.ImmidiateMode = true;
            window.ShowDialog();
        }

        private async Task<INeonScriptHost> GetScriptHost ()
        {
            // The shared host is reset and refilled on every run. The cast requires the concrete
            // NeonScriptHost type.
            var scriptHost = ServiceLocator.Instance.NeonScriptHost;
            var sfl = ServiceLocator.Instance.SelectedFilesLocator;
            var nsh = (NeonScriptHost) scriptHost ;

            // Cleared so that a return message left by an earlier run is not reported for this
            // one.
            scriptHost.ReturnMessage = String.Empty;
            
            List<NeonScriptTrack> tracks = await GetScriptTracks (sfl); 
            nsh.SetTracks(tracks);


            List<NeonScriptAlbum> albums = GetScriptAlbums(sfl);
            nsh.SetAlbums(albums);

            List<NeonScriptArtist> artists = GetScriptArtists(sfl);
            nsh.SetArtists(artists);


            // Cleared when no album is selected.
            var hAlbum = (HeliumAlbum) sfl.SelectedAlbum;
            if (hAlbum != null)
            {
                nsh.SelectedAlbum = hAlbum.ToScriptAlbum();
            }
            else
            {
                nsh.SelectedAlbum = null;
            }


            // Progress events may arrive off the UI thread, so the text box is updated through the
            // UI thread helper.
            nsh.OnProgressUpdate += (_, _) =>
            {
                GeneralAppHelpers.InvokeOnUiThread(() => { tbUserProgress.Text = nsh.ProgressText; });
            };

            return scriptHost;
        }

        private async Task ExecScripts ()
        {
            ServiceLocator.Instance.Resolve<Infrastructure.Startup.IGlobalState>().ScriptOwnerWindow = this;
            MainView.Visibility = System.Windows.Visibility.Hidden;
            ProgressView.Visibility = System.Windows.Visibility.Visible;
            var scriptService = ServiceLocator.Instance.Resolve<IRunScriptService> ();

            var idx = 1;

            var scriptHost = await GetScriptHost ();

            // Starts true, so an empty queue counts as success and shows the completion message in
            // immediate mode.
            bool retVal = true;
            string errMess = string.Empty;
            foreach (var script in _scripts)
            {
                tbProgress.Text = $"Processing script {idx}/{_scripts.Count}";

                retVal = await scriptService.ExecuteScriptFile (script, scriptHost);
                // The error text is read from a static property after each script. A false result
                // is logged as an error entry and ends the loop, so later scripts do not run.
                errMess = RunScriptService.ErrorMessage;
                if (!retVal)
                {
                    ServiceLocator.Instance.Resolve<IScriptLogViewModel>().AddToLog(errMess, true);
                    break;
                }

                idx++;
            }


            if (!retVal)
            {
                // A failure with no error text is treated as an abort: the host's ReturnMessage is
                // shown, or "Aborted" when that is empty.
                if (!string.IsNullOrEmpty (errMess))
                {
                    MessageBoxWindow.ShowMessage (errMess, "Error");
                }
                else
                {
                    if (!_noAbortMessage)
                    {
                        MessageBoxWindow.ShowMessage (string.IsNullOrEmpty (scriptHost.ReturnMessage) ? "Aborted" : scriptHost.ReturnMessage, "");
                    }
                }
            }

            // In immediate mode a second message follows: the completion dialog on success, or the
            // return message or translated errors text on failure. A failed run therefore shows
            // two messages in a row here.
            if (ImmidiateMode)
            {
                if (!_noAbortMessage)
                {
                    if (retVal) {
                        ShowScriptCompletedMessage (scriptHost);
                    } else {
                        MessageBoxWindow.ShowMessage (string.IsNullOrEmpty (scriptHost.ReturnMessage) ? TranslationHelper.GetString ("ScriptCompletedWithErrors") : scriptHost.ReturnMessage, "");
                    }
                }
            }

            // The event is published only when messages are not suppressed. The window closes in
            // every case, including after a failure.
            if (!_noAbortMessage)
            {
                await ServiceLocator.Instance.EventAggregator.PublishAsync(new ScriptExecutedEvent());
            }
            Close();
        }

        private static void ShowScriptCompletedMessage (INeonScriptHost sh)
        {
            // With no return message, a dialog keyed SCRIPTOK that the user can turn off is shown
            // instead of a plain message box.
            if (string.IsNullOrEmpty (sh.ReturnMessage))
            {
                DoNotShowAgainDialog.ShowDoNotShowAgainDialog("SCRIPTOK", "ScriptCompletedSuccessfully", "Script executed ok",
                    false, "");
                return;
           }

            MessageBoxWindow.ShowMessage (sh.ReturnMessage, "");
        }

        private static async Task<List<NeonScriptTrack>> GetScriptTracks (Infrastructure.Interfaces.ISelectedFilesLocator sfl)
        {
            var trackBusiness = ServiceLocator.Instance.TrackViewBusiness;
            var tracks = new List<NeonScriptTrack>();
            // A null locator or a null track list yields an empty list rather than an error.
            if (sfl != null && sfl.Tracks != null)
            {
                var items = sfl.Tracks.ToList();
                // Extra data is fetched in one batch for all selected tracks and then looked up by
                // DetailId.
                var extras = await trackBusiness.GetExtraDataForTracksAsync(items.Select(t => t.DetailId));
                foreach (var track in items)
                {
                    var t = track.ToScriptTrack ();
                    if (extras.TryGetValue(track.DetailId, out var extra))
                    {
                        // Extras only fill gaps: a Quality of 0 or an empty Biography or Lyrics is
                        // replaced. For example, Quality 0 with an extra Quality of 4 becomes 4,
                        // while a nonzero Quality is kept.
                        if (t.Quality == 0) t.Quality = extra.Quality;
                        if (string.IsNullOrEmpty(t.Biography)) t.Biography = extra.Biography;
                        if (string.IsNullOrEmpty(t.Lyrics)) t.Lyrics = extra.Lyrics;
                    }
                    tracks.Add(t);
                }
            }

            return tracks;
        }

        private static List<NeonScriptArtist> GetScriptArtists (Infrastructure.Interfaces.ISelectedFilesLocator sfl)
        {
            var artists = new List<NeonScriptArtist> ();
            if (sfl != null && sfl.Artists != null)
            {
                foreach (var art in sfl.Artists)
                {
                    // Every selected artist must be a HeliumArtist, or the cast throws
                    // InvalidCastException. The albums below follow the same rule with
                    // HeliumAlbum.
                    artists.Add (((HeliumArtist) art).ToScriptArtist ());
                }
            }

            return artists;
        }

        private static List<NeonScriptAlbum> GetScriptAlbums (Infrastructure.Interfaces.ISelectedFilesLocator sfl)
        {
            var albums = new List<NeonScriptAlbum> ();
            if (sfl != null && sfl.Albums != null)
            {
                foreach (var alb in sfl.Albums)
                {
                    albums.Add (((HeliumAlbum) alb).ToScriptAlbum ());
                }
            }

            return albums;
        }

        private async void OKButtonBase_OnClick (object sender, System.Windows.RoutedEventArgs e)
        {
            await ExecScripts();
        }

        private void AddButtonBase_OnClick (object sender, System.Windows.RoutedEventArgs e)
        {
            // Only .cs files are offered. The chosen full path is appended without checking for
            // duplicates, so the same file can be queued twice.
            if (GeneralToolHelpers.OpenFileDialogNew (out var openFileName, "", "", "All supported files|*.cs", "*.cs"))
            {
                _scripts.Add(openFileName);
            }
        }

        private async void ScriptProgressWindow_OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Immediate mode starts running as soon as the window loads and does not restore the
            // saved size and position. The state is still saved on close in both modes.
            if (ImmidiateMode)
            {
                await ExecScripts ();
            }
            else
            {
                GeneralAppHelpers.RestoreWindowState (this, GetType().FullName);
            }
        }

        private void ScriptProgressWindow_OnPreviewClosed(object? sender, WindowPreviewClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, GetType().FullName);
        }
    }
}
