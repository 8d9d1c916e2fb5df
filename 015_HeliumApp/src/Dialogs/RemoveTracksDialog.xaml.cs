/*
 * Runs track removal behind a modal progress dialog. The static RemoveTracks builds the dialog
 * from the tracks, delete mode and UI collection. Showing it fires Window_Loaded, which creates
 * the progress reporter and cancellation source and then awaits PerformTask. PerformTask removes
 * the tracks through the track business layer and drops them from the play queue. It can also send
 * their files to the recycle bin, then evicts removed albums, labels, tracks and artists from the
 * caches, recalculates ratings, prunes the UI list and publishes refresh events. Each stage
 * advances the shared _progressStep counter through UpdateProgress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Interfaces;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.Business.Interfaces;
using Helium.Dal.Core.Types;
using Microsoft.VisualBasic.FileIO;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for RemoveTracksDialog.xaml
    /// </summary>
    public partial class RemoveTracksDialog : RadWindow, IProgressUpdater, ICancellation
    {
        /// <summary>
        /// Assigned in Window_Loaded, and both UpdateProgress and UpdateUi report through it, so
        /// neither may run before the dialog has loaded.
        /// </summary>
        private IProgress<int> _progress;
        private CancellationTokenSource _cancelTokenSource = null;
        /// <summary>
        /// Set only by the cancel button, and it forces DialogResult to false even when PerformTask
        /// returns true.
        /// </summary>
        private bool _hardCancel = false;
        private DeleteType _deleteType;
        /// <summary>
        /// Zero-based index of the next stage. It is reported first and incremented afterwards, so
        /// the first report shows step 0.
        /// </summary>
        private int _progressStep = 0;

        public RemoveTracksDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        /// <summary>
        /// A null or empty list returns without showing anything. Otherwise the call blocks in
        /// ShowDialog until the work finishes and the dialog closes itself.
        /// </summary>
        public static void RemoveTracks(DeleteType deleteType, List<HeliumTrack> tracks, bool activeTrackDeleted, ObservableCollection<HeliumTrack> uiTracks)
        {
            if (tracks == null || tracks.Count == 0)
            {
                return;
            }

            // The object initializer can set the private field and the init-only properties
            // because it runs inside the class. Steps sets the progress bar maximum.
            var res = new RemoveTracksDialog
            {
                _deleteType = deleteType,
                Steps = 17,
                Header = TranslationHelper.GetString("RemovingTracks"),
                ProgressText = TranslationHelper.GetString("RemovingTracks"),
                Tracks = tracks,
                ActiveTrackDeleted = activeTrackDeleted,
                UiTracks = uiTracks,
            };
            res.ShowDialog();
        }

        public int Steps
        {
            set
            {
                ProgressBar.Maximum = value;
            }
        }

        /// <summary>
        /// Used as a composite format string, where {0} receives the reported step plus one and {1}
        /// receives the progress bar maximum.
        /// </summary>
        public string ProgressText { get; set; } // contains placeholders for value and max value

        private List<HeliumTrack> Tracks { get; init; }
        private bool ActiveTrackDeleted { get; init; }
        public RemoveTracksHolder DeletedResult { get; set; }
        private ObservableCollection<HeliumTrack> UiTracks { get; init; }
        public Action<IProgress<int>, CancellationToken> ExecAction
        {
            get; set;
        }

        /// <summary>
        /// Hiding the cancel button also sets CanClose to false. Showing the button leaves CanClose
        /// unchanged.
        /// </summary>
        public void SetIndeterminate(bool showCancelButton, string message)
        {
            LblMessage.Text = message;
            ProgressBar.IsIndeterminate = true;
            if (showCancelButton)
            {
                BtnCancel.Visibility = Visibility.Visible;
            }
            else
            {
                BtnCancel.Visibility = Visibility.Hidden;
            }

            if (!showCancelButton)
            {
                CanClose = false;
            }
        }

        /// <summary>
        /// The dialog closes only after PerformTask completes. DialogResult is true only when the
        /// task returned true and cancel was not clicked.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Progress<int> is created here on the UI thread, so its callback runs there. For
            // example, a report of 3 with a maximum of 17 formats the arguments as 4 and 17.
            var progress = new Progress<int>(value =>
            {
                ProgressBar.Value = value;
                LblMessage.Text = string.Format(ProgressText, value + 1, ProgressBar.Maximum);
            });
            _progress = progress;
            _cancelTokenSource = new CancellationTokenSource();

            var result = await PerformTask();
            DialogResult = result && !_hardCancel;

            Close();
        }

        /// <summary>
        /// Passed as the callback to the business methods, so they and this dialog advance the same
        /// counter. The report is marshalled to the UI thread and the counter is incremented
        /// afterwards.
        /// </summary>
        private void UpdateProgress()
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                _progress.Report(_progressStep);
            });
            _progressStep++;
        }

        /// <summary>
        /// Every return path gives true, and exceptions propagate to Window_Loaded.
        /// </summary>
        private async Task<bool> PerformTask()
        {
            // Execute actions          
            if (Tracks == null || Tracks.Count == 0)
            {
                return true;
            }
            _progressStep = 0;

            var log = ServiceLocator.Instance.Log;
            var ab = ServiceLocator.Instance.AlbumViewBusiness;            
            var arb = ServiceLocator.Instance.ArtistViewBusiness;
            var tvb = ServiceLocator.Instance.TrackViewBusiness;
            
            var sw = new Stopwatch();
            sw.Start();
             
            // The result lists the album, label and artist ids to evict from the caches and the
            // albums and artists whose ratings need updating. Progress is reported through
            // UpdateProgress.
            DeletedResult = await tvb.RemoveTracksOpt(Tracks, UpdateProgress);
            ServiceLocator.Instance.PlayQueueBusiness.RemoveItemsByDetailId(Tracks);
            var couldNotDelete = new List<string>();
            // In disc mode, only tracks whose file reached the recycle bin stay marked. Tracks
            // whose file could not be deleted therefore remain in UiTracks later.
            if (_deleteType == DeleteType.LibraryAndDisc)
            {
                PerformRemoveFromLibraryAndDisk(log, couldNotDelete);                
            }
            else
            {
                // Removed from the library only: every track leaves the list.
                Tracks.ForEach(x => x.MarkedForDelete = true);
            }
            // All failed paths are joined one per line into a single message box shown on the UI
            // thread.
            if (couldNotDelete != null && couldNotDelete.Count > 0)
            {
                var failedFiles = string.Join("\r\n", couldNotDelete);
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    MessageBoxWindow.ShowMessage("The following files could not be deleted:" + failedFiles);
                });
            }

            // Each UpdateProgress call between the cache stages moves the bar forward by one step.
            UpdateProgress();
            var tracksCache = ServiceLocator.Instance.Resolve<IHeliumTracksCache>();
            var albumCache = ServiceLocator.Instance.Resolve<IHeliumAlbumCache>();
            var artistCache = ServiceLocator.Instance.Resolve<IHeliumArtistCache>();
            
            var sw1 = new Stopwatch();
            sw1.Start();
            if (DeletedResult != null && DeletedResult.RemovedAlbums != null)
            {
                foreach (var id in DeletedResult.RemovedAlbums)
                {
                    albumCache.Remove(id);
                }
            }
            UpdateProgress();
            if (DeletedResult != null && DeletedResult.RemovedLabels != null)
            {
                foreach (var id in DeletedResult.RemovedLabels)
                {
                    ServiceLocator.Instance.LabelCache.Remove(id);
                }
            }
            UpdateProgress();
            // Every track is evicted by DetailId, including tracks whose file could not be
            // deleted.
            foreach (var track in Tracks)
            {
                tracksCache.Remove(track.DetailId);
            }
            // remove artists that have been removed
            UpdateProgress();
            if (DeletedResult != null && DeletedResult.RemovedArtists != null)
            {
                foreach (var id in DeletedResult.RemovedArtists)
                {
                    artistCache.Remove(id);
                }
            }
            UpdateProgress(); 
            if (DeletedResult != null && DeletedResult.AffectedAlbums != null)
            {
                // Ratings are recalculated for the active user, and these calls also advance the
                // bar through UpdateProgress.
                await ab.UpdateAlbumRatings(HeliumGlobal.Instance.ActiveUserId, UpdateProgress, DeletedResult.AffectedAlbums);
            }
            
            if (DeletedResult != null && DeletedResult.AffectedArtists != null)
            {
                await arb.UpdateArtistRatings(HeliumGlobal.Instance.ActiveUserId, UpdateProgress, DeletedResult.AffectedArtists, tracksCache, artistCache);
            }
            sw1.Restart();
            // Only tracks still marked for delete leave the UI collection.
            UiTracks?.RemoveAll(x => x.MarkedForDelete);
            UpdateProgress();
            HeliumGlobal.Instance.StatusBarHelper.IsSet = false;
            // The play queue refresh is published and awaited before the tracks-removed event.
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new RefreshPlayqueueEvent());    
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new TracksRemovedEvent());    

            return true;
        }

        /// <summary>
        /// Each track is marked before its file is deleted and unmarked if the delete throws
        /// IOException or UnauthorizedAccessException. Any other exception ends the loop and is
        /// logged as a warning. In that case the current track stays marked, and later tracks are
        /// neither deleted nor marked.
        /// </summary>
        private void PerformRemoveFromLibraryAndDisk(IImLog log, List<string> couldNotDelete)
        {
            try
            {
                foreach (var ht in Tracks)
                {
                    ht.MarkedForDelete = true;

                    try
                    {
                        // UIOption.OnlyErrorDialogs lets the file system show its own error dialog
                        // before the exception arrives here.
                        FileSystem.DeleteFile(ht.FullFilename, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        couldNotDelete.Add(ht.FullFilename);
                        ht.MarkedForDelete = false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warning("DeleteTracksEx(2): " + ex.Message + " st:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Sets the flag that makes DialogResult false and cancels the token handed out by
        /// GetCancellationToken.
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            _hardCancel = true;
            _cancelTokenSource?.Cancel();
        }

        #region IProgressUpdater Members
        public void UpdateUi(int value)
        {
            _progress.Report(value);
        }

        /// <summary>
        /// Usable only after Window_Loaded has created the token source.
        /// </summary>
        public CancellationToken GetCancellationToken => _cancelTokenSource.Token;

        public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0)
        {
            // not used in this dialog   
        }
        #endregion

    }
}
