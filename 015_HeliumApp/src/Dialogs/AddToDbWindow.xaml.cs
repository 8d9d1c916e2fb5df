/*
 * Collects folders from the list or by drag and drop, or takes a ready list of files, then finds
 * media files not yet in the database plus any pictures beside them, and hands both lists to the
 * add-to-database worker. In direct mode InitDirectAdd fills the lists before the window loads,
 * and the Loaded handler starts StartAddOperation at once. Otherwise StartAddOperation scans the
 * chosen root folders on a background thread first. The window is the worker's progress updater
 * and cancellation source, so _cancelTokenSource and _progress are both set in StartAddOperation
 * before the worker is called. Progress reports become localized step text, two progress rings and
 * the taskbar value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shell;
using Helium.Abstractions.Constants;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Infrastructure.Wpf;

using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Core.Utils.Win;
using Helium.Models;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using FileFilterConstants = Helium.Abstractions.Constants.FileFilterConstants;
using Helium.App.Infrastructure.Interfaces;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for AddToDbWindow.xaml
    /// </summary>
    public partial class AddToDbWindow : ICancellation, IProgressUpdater, IAddToDbApp
    {
        /// <summary>
        /// Created anew on each StartAddOperation call; the Task.Run calls, GetCancellationToken
        /// and the cancel button all read it.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;
        private readonly AddToDbVm _vm;
        /// <summary>
        /// Holds a Progress&lt;T&gt; built on the UI thread in StartAddOperation, so reports sent
        /// from the worker's background thread run the handler on that thread.
        /// </summary>
        private IProgress<AddProgressReport> _progress;
        private IAddToDbBusiness _worker;
        /// <summary>
        /// Copy of the view model's root folders taken when the add starts; DoScanForFiles scans it
        /// and the worker receives it.
        /// </summary>
        private List<String> _rootFolders;
        /// <summary>
        /// Filled by InitDirectAdd in direct mode or by DoScanForFiles otherwise, and handed to the
        /// worker as FilesToAdd.
        /// </summary>
        private readonly List<String> _filesToAdd = new List<String>();
        private readonly List<String> _picturesToAdd = new List<String>();
        /// <summary>
        /// Becomes true when the worker's OkAdd is false after adding, which triggers the cancel or
        /// error message.
        /// </summary>
        private bool _errorDuringAdd;
        /// <summary>
        /// Set only by InitDirectAdd; it skips the folder scan and makes the Loaded handler start
        /// adding straight away.
        /// </summary>
        private bool _directMode;
        /// <summary>
        /// Written by the worker's per-file callback and appended to the step 0 progress text.
        /// </summary>
        private string _currentPath;
        public System.Windows.Shell.TaskbarItemInfo TaskbarItemInfo { get; set; }
        public bool DirectMode => _directMode;

        /// <summary>
        /// Makes the main window the owner and creates the view model with this window as its app
        /// callback. It shows the folder grid, hides the progress grid and wires the focus and drop
        /// handlers.
        /// </summary>
        public AddToDbWindow()
        {
            InitializeComponent();
            ServiceLocator.Instance.Log.Debug("AddToDbWindow::ctor");
            Owner = (ContentControl)Application.Current.MainWindow;
            _vm = new AddToDbVm(this, ServiceLocator.Instance.CollectionVolumeCache, ServiceLocator.Instance.Log);
            _vm.Owner = this;
            DataContext = _vm;

            FoldersListBox.ItemsSource = _vm.Folders;
            MainGrid.Visibility = System.Windows.Visibility.Visible;
            ProgressGrid.Visibility = System.Windows.Visibility.Collapsed;

            AddPicturesFromTags.IsChecked = HeliumGlobal.Instance.AddPicturesFromTags;

            // Update fonts.
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;

            // The view model raises SetFocus to put the keyboard on the folder list and select its
            // first entry.
            _vm.SetFocus += () =>
                {
                    FoldersListBox.Focus();
                    FoldersListBox.SelectedIndex = 0;
                };
            ServiceLocator.Instance.Log.Debug("AddToDbWindow::AddDropHandler");

            // Takes folders from two drag formats: "DraggedData" wrappers from inside the app and
            // "FileDrop" path arrays from the shell. Paths that are not existing directories are
            // skipped. Index is the list count at the moment of adding, so with two folders
            // listed, dropping one file and one folder adds a single entry with Index 2.
            DragDropManager.AddDropHandler(FoldersListBox, (object sender, Telerik.Windows.DragDrop.DragEventArgs args) =>
            {
                var data = (System.Windows.IDataObject)args.Data;
                var formats = data.GetFormats().ToList();
                if (formats.Contains("DraggedData"))
                {
                    var dataObject = data.GetData("DraggedData") as IEnumerable<FileSystemInfoWrapper>;
                    foreach (var wrapper in dataObject)
                    {
                        if (!Directory.Exists(wrapper.Path)) continue;

                        _vm.Folders.Add(new AddToDbFolder
                        {
                            FullPath = wrapper.Path,
                            Index = _vm.Folders.Count
                        });
                    }
                }

                // Checked separately from the first format, so a drop carrying both formats adds
                // folders from both. Neither block compares against folders already listed.
                if (formats.Contains("FileDrop"))
                {
                    var dataObject = (string[])data.GetData("FileDrop");
                    foreach (var wrapper in dataObject)
                    {
                        if (!Directory.Exists(wrapper)) continue;

                        _vm.Folders.Add(new AddToDbFolder
                        {
                            FullPath = wrapper,
                            Index = _vm.Folders.Count
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Records each file and builds the distinct set of parent folders with an ordinal IndexOf.
        /// For example, C:\a\1.mp3, C:\a\2.mp3 and C:\b\3.flac give two folders, C:\a and C:\b,
        /// each scanned once. Must run before the window loads so the Loaded handler sees direct
        /// mode.
        /// </summary>
        public void InitDirectAdd(List<string> files)
        {
            var folders = new List<string>();
            foreach (var file in files)
            {
                _filesToAdd.Add(file);
                var directoryName = Path.GetDirectoryName(file);
                if (folders.IndexOf(directoryName) == -1)
                {
                    folders.Add(directoryName);
                }
            }

            // Only the picture list is reset here; files are appended to whatever _filesToAdd
            // already holds.
            _picturesToAdd.Clear();
            var scanner = new RecursiveScan();
            foreach (var folder in folders)
            {
                // The scan is recursive, so pictures in subfolders of each parent folder are
                // included too.
                var foundPics = scanner.RecursiveScanPath(FileSystemHelper.IncludeTrailingBackslash(folder), FileFilterConstants.AllPictureFilesFilterList);
                _picturesToAdd.AddRange(foundPics);
            }
            _directMode = true;
            // Sets a global flag in HeliumGlobal for direct adds; this window never reads it
            // again.
            HeliumGlobal.Instance.HasQueuedMeRefresh = true;
        }


        private void FoldersListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast yields null when the selection is cleared, so the view model's SelectedItem
            // can be null.
            _vm.SelectedItem = (AddToDbFolder)FoldersListBox.SelectedItem;
        }

        /// <summary>
        /// Runs the scan on the thread pool. It returns false only when an
        /// OperationCanceledException escapes, either because the token was already cancelled
        /// before the task started or because the scan threw one. Any other exception reaches
        /// StartAddOperation.
        /// </summary>
        private async Task<bool> PerformFileScan()
        {
            try
            {
                await Task.Run(() =>
                {
                    DoScanForFiles();
                }, _cancelTokenSource.Token);

                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reloads the artist, album-artist mapping, album-artist, track and album caches, then
        /// computes user track fields and maps artists onto tracks. Tracks are cached before the
        /// two track passes run. The Wait calls block, which is acceptable here because this only
        /// runs inside the Task.Run in PerformAddFiles.
        /// </summary>
        private static void RebuildCache()
        {
            var artistBus = ServiceLocator.Instance.ArtistViewBusiness;
            artistBus.CacheAllArtists();
            artistBus.CacheAllAlbumArtistsMappings();
            artistBus.CacheAllAlbumArtists();
            var trackBus = ServiceLocator.Instance.TrackViewBusiness;
            trackBus.CacheAllTracks().Wait();
            ServiceLocator.Instance.AlbumViewBusiness.CacheAllAlbums();
            trackBus.CalculateAllUserTrackFields(ServiceLocator.Instance.TagToString);
            trackBus.MapArtistsToTracksAsync(null).Wait();

        }

        /// <summary>
        /// Copied from the worker only after a successful add, and shown in the "could not be
        /// added" message.
        /// </summary>
        private string ErrorLogFilename { get; set; }

        /// <summary>
        /// Returns true at once when there is nothing to add. Otherwise the worker adds files on a
        /// background thread, then progress is reported as step 13 (value 1 of 1, so 100%) while
        /// caches are rebuilt, and as step 14 when done. Any exception leads to a false result.
        /// </summary>
        private async Task<bool> PerformAddFiles()
        {
            try
            {
                if (_filesToAdd.Count == 0) return true;
                await Task.Run(() =>
                {
                    _worker.AddFilesToDatabase((string s) =>
                    {
                        _currentPath = s;
                    }, out var addedFiles);
                    _worker.ProgressUpdater.UpdateUiMultipleSteps(1, 1, 13);
                    RebuildCache();
                    _worker.ProgressUpdater.UpdateUiMultipleSteps(1, 1, 14);
                    ((App)Application.Current).SetAddedFiles(addedFiles);
                }, _cancelTokenSource.Token);
                ErrorLogFilename = _worker.ErrorLogFilename;
                return true;
            }
            catch (AggregateException ae)
            {
                // Exceptions from the blocking Wait calls arrive wrapped. Every inner exception up
                // to the first cancellation is logged, and a cancellation also makes the worker
                // cancel synchronously.
                foreach (var e in ae.InnerExceptions)
                {
                    // Let's handle it!
                    ServiceLocator.Instance.Log.Error("Aggregate exception in PerformAddFiles.", e);
                    if (e is TaskCanceledException)
                    {
                        _worker.CancelAddAsync().Wait();
                        break;
                    }
                }
                return false;
            }
            catch (TaskCanceledException)
            {
                ServiceLocator.Instance.Log.Warning("A task was cancelled.");
                return false;
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Error("Error in PerformAddFiles.", ex);
                // Dispatcher.Invoke shows the message box on the UI thread whichever thread
                // reaches this handler.
                GeneralAppHelpers.CurrentDispatcher.Invoke(() => { MessageBoxWindow.ShowErrorMessage(this.GetType().FullName, ex); });
                return false;
            }
        }

        /// <summary>
        /// Loads every known database file once, then runs two recursive scans per root folder: one
        /// with the view model's active filters and one for pictures. Only files absent from the
        /// known list are queued, while every picture found is queued. For example, a folder
        /// holding a known a.mp3, a new b.mp3 and cover.jpg queues b.mp3 and cover.jpg.
        /// </summary>
        private void DoScanForFiles()
        {
            var business = new GeneralBusiness();
            var knownFiles = business.GetAllFiles();

            var scanner = new RecursiveScan();
            var scannerPics = new RecursiveScan();

            foreach (var folder in _rootFolders)
            {
                var foundFiles = scanner.RecursiveScanPath(folder, _vm.ActiveFileFilters, this);
                var foundPics = scannerPics.RecursiveScanPath(folder, FileFilterConstants.AllPictureFilesFilterList, this);

                var actuallyFoundFiles = new List<string>();
                foreach (var file in foundFiles)
                {
                    if (!knownFiles.Contains(file))
                    {
                        actuallyFoundFiles.Add(file);
                    }
                }
                _filesToAdd.AddRange(actuallyFoundFiles);
                _picturesToAdd.AddRange(foundPics);
            }
        }

        #region General window methods

        /// <summary>
        /// Gets the cancellation token.
        /// </summary>
        /// <value>
        /// The get cancellation token.
        /// </value>
        public CancellationToken GetCancellationToken => _cancelTokenSource.Token;

        /// <summary>
        /// Single-value progress is rejected, so anything that reports through this window must
        /// call UpdateUiMultipleSteps.
        /// </summary>
        public void UpdateUi(int value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Updates the Status and progress bars.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="totalSteps">Total steps.</param>
        /// <param name="currentStep">Current step.</param>
        public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0)
        {
            // subValue and subTotal are ignored; only the value, its total and the step number
            // reach the UI handler.
            var reportObj = new AddProgressReport
            {
                Progress = value,
                TotalSteps = totalSteps,
                TotalProgress = currentStep
            };

            _progress.Report(reportObj);
        }

        public async Task StartAddOperation()
        {
            // From here the dialog shows only the progress grid; the folder list stays hidden for
            // the rest of the operation.
            MainGrid.Visibility = System.Windows.Visibility.Collapsed;
            ProgressGrid.Visibility = System.Windows.Visibility.Visible;

            _cancelTokenSource = new CancellationTokenSource();
            _worker = ServiceLocator.Instance.AddToDbBusiness;
            _rootFolders = _vm.RootFolders;
            var canContinue = false;
            if (_directMode)
            {
                canContinue = true;
            }
            else
            {
                // When the scan is cancelled, canContinue stays false and the whole block below is
                // skipped, leaving the window open on the progress grid.
                canContinue = await PerformFileScan();
            }

            if (canContinue)
            {
                MainProgressPanel.Visibility = System.Windows.Visibility.Visible;
                TaskbarItemInfo.ProgressState = TaskbarItemProgressState.Normal;
                var p = new Progress<AddProgressReport>(value =>
                {
                    // Gives the percentage of the current step, truncated. For example, 37 of 200
                    // gives 18.5, which becomes 18. Values below 0 or above 100 both become 0.
                    int percent = (int)Math.Truncate((double)(value.Progress / (double)value.TotalSteps * 100));
                    if (percent < 0) percent = 0;
                    if (percent > 100) percent = 0;
                    string text = string.Empty;
                    // Steps 1, 3, 5 and 13 switch the step ring to indeterminate, and steps 2, 4
                    // and 8 switch it back. The album-calculation text is set only on the step 1
                    // report that turns spinning on. Later step 1 reports get empty text, because
                    // case 1 sets nothing.
                    if (value.TotalProgress == 1 && !ProgressRing.IsIndeterminate)
                    {
                        text = TranslationHelper.GetString("AddFiles_CalculatingAlbums");
                        ProgressRing.IsIndeterminate = true;
                    }

                    if (value.TotalProgress == 2 && ProgressRing.IsIndeterminate) { ProgressRing.IsIndeterminate = false; }

                    if (value.TotalProgress == 3 && !ProgressRing.IsIndeterminate) { ProgressRing.IsIndeterminate = true; }

                    if (value.TotalProgress == 4 && ProgressRing.IsIndeterminate) { ProgressRing.IsIndeterminate = false; }

                    if (value.TotalProgress == 5 && !ProgressRing.IsIndeterminate) { ProgressRing.IsIndeterminate = true; }
                    if (value.TotalProgress == 8 && ProgressRing.IsIndeterminate) { ProgressRing.IsIndeterminate = false; }

                    if (value.TotalProgress == 13 && !ProgressRing.IsIndeterminate) { ProgressRing.IsIndeterminate = true; }

                    // Maps the step number to its localized text; step 0 also shows the path of
                    // the file being added.
                    if (string.IsNullOrEmpty(text))
                    {
                        switch (value.TotalProgress)
                        {
                            case 0:
                                text = string.Format(TranslationHelper.GetString("AddFiles_AddingFiles"), percent);
                                text = text + " (" + _currentPath + ")";
                                break;
                            case 1:
                                break;
                            case 2:
                            case 3:
                                text = string.Format(TranslationHelper.GetString("AddFiles_CreatingAlbums"), percent);
                                break;
                            case 4:
                                text = string.Format(TranslationHelper.GetString("AddFiles_UpdatingAlbumInformation"), percent);
                                break;
                            case 5:
                                text = string.Format(TranslationHelper.GetString("AddFiles_CreatingGenres"), percent);
                                break;
                            case 6:
                                text = string.Format(TranslationHelper.GetString("AddFiles_CreatingLabels"), percent);
                                break;
                            case 7:
                                text = TranslationHelper.GetString("AddFiles_PrecalcArtistInfo");
                                break;
                            case 8:
                                text = TranslationHelper.GetString("AddFiles_UpdateArtistInfo");
                                break;
                            case 9:
                                text = string.Format(TranslationHelper.GetString("AddFiles_CreateAcoustIds"), percent);
                                break;
                            case 10:
                                text = string.Format(TranslationHelper.GetString("AddFiles_CreatePuids"), percent);
                                break;
                            case 11:
                                text = string.Format(TranslationHelper.GetString("AddFiles_CreateMbids"), percent);
                                break;
                            case 12:
                                text = string.Format(TranslationHelper.GetString("AddFiles_CreateAccurateRipIds"), percent);
                                break;
                            case 13:
                                text = TranslationHelper.GetString("RebuildingCache");
                                break;
                            case 14:
                                text = TranslationHelper.GetString("AddFiles_Completed");
                                break;
                        }
                    }

                    // Steps are shown counting from one, so TotalProgress 4 reads "Step 5/14";
                    // step 0 gets no suffix.
                    if (value.TotalProgress > 0) text += $" - {TranslationHelper.GetString("Step")} {value.TotalProgress + 1}/14";
                    CurrentStepTextBox.Text = text;
                    // The step ring shows sub-progress only while it is determinate, and the
                    // overall ring always shows step + 1 out of 14.
                    if (!ProgressRing.IsIndeterminate)
                    {
                        ProgressRing.UpdateProgress(value.Progress, value.TotalSteps);
                    }
                    TotalProgressRing.UpdateProgress(value.TotalProgress + 1, 14);
                    // During step 0 the taskbar shows the share of files added, so 50 of 200 gives
                    // 0.25. Later steps use step/14, so step 7 gives 0.5.
                    if (value.TotalProgress == 0)
                    {
                        TaskbarItemInfo.ProgressValue = value.Progress / (double)value.TotalSteps;
                    }
                    else TaskbarItemInfo.ProgressValue = value.TotalProgress / 14d;
                });
                _progress = p;

                _errorDuringAdd = false;

                // The worker is given the lists and this window as progress updater and
                // cancellation source before adding. With nothing found, the dialog just reports
                // success and the worker is never called.
                if (_filesToAdd.Count > 0)
                {
                    _worker.RootFoldersToAdd = _rootFolders;
                    _worker.FilesToAdd = _filesToAdd;
                    _worker.FoundPictures = _picturesToAdd;
                    _worker.ProgressUpdater = this;
                    _worker.Cancellation = this;

                    canContinue = await PerformAddFiles();
                    // The error flag comes from the worker's OkAdd, separate from PerformAddFiles'
                    // return value.
                    _errorDuringAdd = !_worker.OkAdd;
                    TaskbarItemInfo.ProgressState = TaskbarItemProgressState.None;
                    DialogResult = canContinue;
                    // The views reload the library and the main window shows what was added.
                    if (canContinue) ServiceLocator.Instance.EventAggregator.Publish(new Helium.App.Infrastructure.Events.FilesAddedEvent());
                }
                else
                {
                    DialogResult = true;
                    _errorDuringAdd = false;
                }

                if (_errorDuringAdd)
                {
                    // A requested cancellation and any other failure show different messages.
                    if (_cancelTokenSource.IsCancellationRequested)
                    {
                        MessageBoxWindow.ShowMessage(TranslationHelper.GetString("AddCancelled"), "");
                    }
                    else
                    {
                        MessageBoxWindow.ShowMessage("One or more files could not be added. Please see the log-file for further details.\n" + ErrorLogFilename, "");
                    }
                }
                // A failure to clean temp files is only logged, so the window still closes.
                try
                {
                    CleanupTempFiles();
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Error("Could not clean temp: " + ex.Message);
                }
                Close();
            }
        }
        #endregion



        /// <summary>
        /// Writes straight to the global setting, so the choice persists even when no add is run.
        /// </summary>
        private void AddPicturesFromTags_Checked(object sender, RoutedEventArgs e)
        {
            HeliumGlobal.Instance.AddPicturesFromTags = true;
        }

        private void AddPicturesFromTags_Unchecked(object sender, RoutedEventArgs e)
        {
            HeliumGlobal.Instance.AddPicturesFromTags = false;
        }

        /// <summary>
        /// Like the picture-from-tags toggle, this changes the global setting immediately.
        /// </summary>
        private void PrioritizePicturesFromTags_Checked(object sender, RoutedEventArgs e)
        {
            HeliumGlobal.Instance.PriorotizePicturesFromTags = true;
        }

        private void PrioritizePicturesFromTags_Unchecked(object sender, RoutedEventArgs e)
        {
            HeliumGlobal.Instance.PriorotizePicturesFromTags = false;
        }

        /// <summary>
        /// Syncs the priority checkbox from settings. In direct mode it resets the added-file count
        /// and starts the add through the dispatcher, showing any exception in an error box.
        /// Otherwise it clears the previous add information and restores the saved window
        /// placement.
        /// </summary>
        private void AddToDbWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            PrioritizePicturesFromTags.IsChecked = HeliumGlobal.Instance.PriorotizePicturesFromTags;
            if (_directMode)
            {
                DispatcherHelper.RunOnMainThread(async () =>
                {
                    try
                    {
                        ((App)Application.Current).SetAddedFiles(0);
                        await StartAddOperation();

                    }
                    catch (Exception ex)
                    {
                        MessageBoxWindow.ShowErrorMessage(this.GetType().FullName, ex);
                    }
                });
            }
            else
            {
                ((App)Application.Current).ClearAddUpdateInformation();
                GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
            }
        }

        private void MinimizeButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Minimizes the application's main window, which is this dialog's owner, not the
            // dialog itself.
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }

        private void AddToDbWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
        {
            // Saves the selected formats and the window placement each time the window is about to
            // close.
            _vm.StoreSelectedFormats();
            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
        }

        private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Passing true makes Cancel throw at once if a registered callback throws. The token
            // reaches Task.Run and the worker through GetCancellationToken.
            _cancelTokenSource.Cancel(true);
        }

        private void CleanupTempFiles()
        {
            // Deletes files in the temp folder that match "h12_*.*". Each delete failure is
            // swallowed, so a locked file is simply left behind.
            var tempfiles = System.IO.Directory.GetFiles(System.IO.Path.GetTempPath(), "h12_*.*"); // For Extraction.
            foreach (var s in tempfiles)
            {
                try
                {
                    System.IO.File.Delete(s);
                }
                catch { }
            }
        }

        /// <summary>
        /// Lets the view model close the window through the IAddToDbApp interface.
        /// </summary>
        void IAddToDbApp.Close()
        {
            this.Close();
        }
    }
}
