/*
 * Shows the sync folders that the update-library business object reports, with options that are
 * written to global settings, and runs the library update when StartUpdateOperation is called.
 * That method switches to the progress panel and registers the window as the worker's progress
 * updater and cancellation source. It then runs the update and recaches the affected albums and
 * tracks on a pool thread, and closes with DialogResult set to the outcome. Worker progress goes
 * through UpdateUiMultipleSteps into a Progress<T>, which posts each report to ReportProgress on
 * the context it was built on. The cancellation token exists only once StartUpdateOperation has
 * created it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shell;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;

using Helium.Models;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Abstractions.Interfaces;
using Helium.Business.Interfaces;
using Helium.Abstractions.Constants;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Interfaces;

namespace Helium.App.Dialogs
{
   
    /// <summary>
    /// Interaction logic for UpdateLibraryWindow.xaml
    /// </summary>
    public partial class UpdateLibraryWindow : RadWindow, IUpdateLibraryApp, ICancellation, IProgressUpdater
    {
        #region Properties

        /// <summary>
        /// Progress-disc animation looked up from resources; started and stopped by the view
        /// model's TogglePanelAction as IsBusy changes.
        /// </summary>
        private Storyboard _sb;
        /// <summary>
        /// Created fresh in StartUpdateOperation; stays null until then, so GetCancellationToken
        /// and PerformUpdateLibrary rely on that call coming first.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;

        /// <summary>
        /// Built in StartUpdateOperation, so reports are marshalled to the context that was current
        /// there.
        /// </summary>
        private IProgress<AddProgressReport> _progress;
        private readonly IUpdateLibraryBusiness _worker;
        private readonly UpdateLibraryVm _vm;
        public TaskbarItemInfo TaskbarItemInfo { get; set; }

        /// <summary>
        /// Rebuilds the folder list as new view-model containers copied from the worker's sync
        /// folders; with reset the list box is unbound and rebound so it shows the replacement
        /// collection.
        /// </summary>
        private void UpdateFolders(bool reset = false)
        {

            var folders = _worker.GetSyncFolders();

            var newCollection = new ObservableCollection<UpdateLibraryVm.AddToDbFolderContainer>();
            foreach (var folder in folders)
            {
                newCollection.Add(new UpdateLibraryVm.AddToDbFolderContainer()
                {
                    FullPath = folder.FullPath,
                    Id = folder.Id,
                    Index = folder.Index,
                    Selected = folder.Selected
                });
            }
            // Clearing ItemsSource first makes the later reassignment a real change, so the list
            // box picks up the new collection.
            if (reset) FoldersListBox.ItemsSource = null;
            _vm.Folders = newCollection;

            if (reset) FoldersListBox.ItemsSource = _vm.Folders;
        }
        /// <summary>
        /// Holds the list returned by the worker's PerformUpdate once an update has run; empty
        /// before that.
        /// </summary>
        public List<string> NewFiles = new List<string>();
        #endregion

        public UpdateLibraryWindow()
        {
            this.InitializeComponent();
            _vm = new UpdateLibraryVm(this);
            // The main window becomes the owner of this dialog.
            Owner = (System.Windows.Controls.ContentControl) Application.Current.MainWindow;
            var log = ServiceLocator.Instance.Resolve<Helium.Abstractions.Interfaces.ILog>();
            log.SetClassName("UpdateLibraryWindow");
            _worker = ServiceLocator.Instance.UpdateLibraryBusiness;
            // Folder changes made through the view model rebuild the list with a rebind.
            _vm.UpdateFolderAction += () => { this.UpdateFolders(true); };
            // Fills _vm.Folders before DataContext and ItemsSource are set on the next lines.
            this.UpdateFolders(false);
            this.DataContext = _vm;
            this.FoldersListBox.ItemsSource = _vm.Folders;
            MainGrid.Visibility = Visibility.Visible;
            ProgressGrid.Visibility = Visibility.Collapsed;
            _sb = FindResource("ProgressDiscStoryboardUl") as Storyboard;
            // Hides the main grid and runs the disc animation while the view model is busy, and
            // reverses both when it is not.
            _vm.TogglePanelAction += () =>
            {
                if (_vm.IsBusy)
                {
                    MainGrid.Visibility = Visibility.Collapsed;
                    GeneralAppHelpers.SetAnimationState(true, _sb);
                }
                else
                {
                    MainGrid.Visibility = Visibility.Visible;
                    GeneralAppHelpers.SetAnimationState(false, _sb);
                }
            };
            // Checkbox states start from the stored global settings; the Checked/Unchecked
            // handlers write changes back.
            RemoveUnavailable.IsChecked = HeliumGlobal.Instance.UpdateLibraryRemoveUnavailable;
            RemoveUnavailableRoots.IsChecked = HeliumGlobal.Instance.UpdateLibraryRemoveUnavailableRoots;
            ForceSync.IsChecked = HeliumGlobal.Instance.UpdateLibraryForceSync;
            VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;
            GaTracker.Instance.ScreenHit(GaScreenNames.UpdateLibrary);
        }
        #region Event Handlers

        private void FoldersListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _vm.SelectedItem = (UpdateLibraryVm.AddToDbFolderContainer)FoldersListBox.SelectedItem;
        }

        #endregion
        #region public methods

        /// <summary>
        /// Logik zum hinzufügen der Titel
        /// </summary>
        private async Task<bool> PerformUpdateLibrary()
        {
            try
            {
                // The token passed here only stops the delegate from starting if already
                // cancelled; cancellation during the work depends on the worker reading
                // GetCancellationToken.
                await Task.Run( async() =>
                {
                    List<string> result = await _worker.PerformUpdate(_vm.SelectedFolders, FileFilterConstants.AllAudioFilesFilterList);
                    var albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
                    // Recaching uses the album and track ids the worker collected during
                    // PerformUpdate, so it must come after that await.
                    albumViewBusiness.RecacheAlbums(_worker.AffectedAlbumIds.ToList());
                    var trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
                    await trackViewBusiness.RecacheTracksAsync(_worker.AffectedTrackIds, false);
                    NewFiles = result;

                    ((App)Application.Current).SetUpdatedFiles(_worker.AffectedTrackIds.Count);
                    ((App)Application.Current).SetRemovedFiles(_worker.DeletedFiles);
                }, _cancelTokenSource.Token);
                
                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation yields false without an error message; any other exception is shown
                // to the user and also yields false.
                return false;
            }
            catch (Exception ex)
            {
                MessageBoxWindow.ShowErrorMessage(this.GetType().FullName, ex);
            }
            return false;
        }
        
        /// <summary>
        /// Beginnt den Hinzufüge-/Entfernvorgang
        /// </summary>
        public async void StartUpdateOperation()
        {
            // Main grid is hidden and progress grid shown before any work starts.
            MainGrid.Visibility = Visibility.Collapsed;
            ProgressGrid.Visibility = Visibility.Visible;

            _cancelTokenSource = new CancellationTokenSource();
            TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;

            // Sets the denominator for the "step n/14" text in ReportProgress.
            this.ProgressBarTotal.Maximum = 14;

            _progress = new Progress<AddProgressReport>(ReportProgress);

            //Task starten, dann sicherstellen, dass der Codeblock hier erst nach Beendigung des Tasks weiter läuft
            CancelButton.IsEnabled = false;

            // Must be set before PerformUpdateLibrary so the worker can report progress and read
            // the token.
            _worker.ProgressUpdater = this;
            _worker.Cancellation = this;

            bool result = await PerformUpdateLibrary();
            bool success = result;
            TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
            // DialogResult is true only when the update finished without cancellation or error.
            DialogResult = success;
            Close();
        }
        #endregion

        #region Public


        public CancellationToken GetCancellationToken
        {
            get { return _cancelTokenSource.Token;  }
        }

        public void UpdateUi(int value)
        {
        }

        /// <summary>
        /// Forwards value, totalSteps and currentStep as Progress, TotalSteps and TotalProgress;
        /// the Progress&lt;T&gt; routes the report to ReportProgress.
        /// </summary>
        public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0)
        {
            _progress.Report(new AddProgressReport { Progress = value, TotalSteps = totalSteps, TotalProgress = currentStep });
        }

        #endregion

        private void RemoveUnavailable_OnChecked(object sender, RoutedEventArgs e)
        {
            HeliumGlobal.Instance.UpdateLibraryRemoveUnavailable = true;
        }

        private void RemoveUnavailable_OnUnchecked(object sender, RoutedEventArgs e)
        {
            HeliumGlobal.Instance.UpdateLibraryRemoveUnavailable = false;
        }

        private void ForceSync_OnChecked(object sender, RoutedEventArgs e)
        {
            HeliumGlobal.Instance.UpdateLibraryForceSync = true;
        }

        private void ForceSync_OnUnchecked(object sender, RoutedEventArgs e)
        {
            HeliumGlobal.Instance.UpdateLibraryForceSync = false;
        }

        private void RemoveUnavailableRoots_OnChecked(object sender, RoutedEventArgs e)
        {
            HeliumGlobal.Instance.UpdateLibraryRemoveUnavailableRoots = true;
        }

        private void RemoveUnavailableRoots_OnUnchecked(object sender, RoutedEventArgs e)
        {
            HeliumGlobal.Instance.UpdateLibraryRemoveUnavailableRoots = false;
        }

        /// <summary>
        /// Options changed through the checkboxes are persisted here.
        /// </summary>
        private void UpdateLibraryWindow_OnClosed(object sender, WindowClosedEventArgs e)
        {
            HeliumGlobal.SaveSettings();
        }

        private void UpdateLibraryWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Window state is restored and saved under the class name as key.
            GeneralAppHelpers.RestoreWindowState(this, this.GetType().Name);
        }

        private void UpdateLibraryWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, this.GetType().Name);
        }

        /// <summary>
        /// Runs on the UI context; example: Progress 30 with TotalSteps 120 sets Maximum to 120,
        /// giving 0.25 and a percent of 25.
        /// </summary>
        private void ReportProgress(AddProgressReport value)
        {
            ProgressBarCurrent.Value = value.Progress;

            if (value.TotalSteps != ProgressBarCurrent.Maximum)
                ProgressBarCurrent.Maximum = value.TotalSteps;

            var fs = value.Progress / ProgressBarCurrent.Maximum;
            fs = Math.Truncate(fs * 100);
            int percent = (int)fs;
            string msg = string.Empty;
            // Steps 2 and 7 swap to the indeterminate bar and steps 3 and 8 swap back; the
            // visibility checks make each swap happen only once per transition.
            if (value.TotalProgress == 2 && IndeterminateProgressBar.Visibility == Visibility.Collapsed)
            {
                IndeterminateProgressBar.Visibility = Visibility.Visible;
                ProgressBarCurrent.Visibility = Visibility.Collapsed;
            }
            if (value.TotalProgress == 3 && IndeterminateProgressBar.Visibility == Visibility.Visible)
            {
                IndeterminateProgressBar.Visibility = Visibility.Collapsed;
                ProgressBarCurrent.Visibility = Visibility.Visible;
            }
            if (value.TotalProgress == 7 && IndeterminateProgressBar.Visibility == Visibility.Collapsed)
            {
                IndeterminateProgressBar.Visibility = Visibility.Visible;
                ProgressBarCurrent.Visibility = Visibility.Collapsed;
            }
            if (value.TotalProgress == 8 && IndeterminateProgressBar.Visibility == Visibility.Visible)
            {
                IndeterminateProgressBar.Visibility = Visibility.Collapsed;
                ProgressBarCurrent.Visibility = Visibility.Visible;
            }
            // Steps without a case (for example 5 or 6) leave msg empty, so only the step suffix
            // is shown.
            switch (value.TotalProgress)
            {
                case 0:
                    msg = String.Format(TranslationHelper.GetString("UL_ScanningExistingFiles"), percent);
                    break;
                case 1:
                    msg = String.Format(TranslationHelper.GetString("UL_UpdatingExistingFiles"), percent);
                    break;
                case 2:
                    msg = TranslationHelper.GetString("UpdatingMetadata");
                    break;
                case 3:
                    msg = String.Format(TranslationHelper.GetString("UL_SearchingForNewFiles"), percent);
                    break;
                case 4:
                    msg = String.Format(TranslationHelper.GetString("UL_RemovingFiles"), percent);
                    break;
                case 7:
                    msg = TranslationHelper.GetString("AddFiles_PrecalcArtistInfo");
                    break;
                case 8:
                    msg = TranslationHelper.GetString("AddFiles_UpdateArtistInfo");
                    break;
            }
            // Step index is shown one-based: TotalProgress 3 with a total of 14 gives " - Step
            // 4/14" using the translated word.
            msg += string.Format(" - {2} {0}/{1}", value.TotalProgress + 1, ProgressBarTotal.Maximum , TranslationHelper.GetString("Step"));
            CurrentStepTextBox.Text = msg;
            double progress = value.TotalProgress;
            // Taskbar progress is the step divided by 8, so step 4 shows 0.5 and step 8 shows 1.0.
            TaskbarItemInfo.ProgressValue = progress / 8;
        }
    }
}
