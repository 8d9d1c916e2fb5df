/*
 * Runs a WPF dialog that splits one source audio file into the tracks listed in its track list,
 * encodes each part, tags it, optionally normalizes its gain, and then hands the resulting file
 * names back to its caller. The constructor restores the saved splitter settings and wires two
 * DispatcherTimers: one redraws the waveform after resizing stops, and one moves the playback
 * marker. Pressing OK checks that tracks are selected, has the view model build the split list,
 * and then calls PerformSplitting. PerformSplitting saves the settings, fills the shared
 * ConversionParameters, creates a fresh CancellationTokenSource and awaits PerformTask.
 * PerformTask runs the converter in parallel on a worker task. The converter calls back into this
 * dialog through IProgressUpdater and ICancellation, so progress and cancellation flow through the
 * dialog's own fields. After the dialog closes, the caller reads NewFiles, AddToLibrary and
 * FileToDelete.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Features.CDRipperDownload;
using Helium.App.Features.TagDownloader;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Core.Utils.Win.Convert;
using Helium.Splitter;
using ZalreLia;

namespace Helium.App.Features.Splitter
{
    public partial class SplitterDialog : ImBaseWindow, IProgressUpdater, ICancellation
    {
        /// <summary>
        /// Null until PerformSplitting creates a new source for each run. GetCancellationToken and
        /// the cancel button both read it, so they rely on a split having started.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;
        /// <summary>
        /// Created in PerformTask before its first await, which happens on the UI thread.
        /// Progress&lt;T&gt; therefore posts each report back to the UI thread, even though
        /// UpdateUiMultipleSteps calls Report from worker threads.
        /// </summary>
        private IProgress<AddProgressReport> _progress;
        /// <summary>
        /// PerformSplitting fills this on the UI thread, and the parallel workers in PerformTask
        /// then only read it.
        /// </summary>
        private readonly ConversionParameters _conversionParameters = new ConversionParameters();
        private readonly SplitterViewModel _vm = new SplitterViewModel();
        /// <summary>
        /// Filled only after a successful split, with the final file name of each split item. A
        /// cancelled or failed run leaves it empty.
        /// </summary>
        public List<string> NewFiles = new List<string>();

        /// <summary>
        /// Reads the view model's flag, which the constructor seeded from HeliumGlobal and
        /// PerformSplitting saved back.
        /// </summary>
        public bool AddToLibrary
        {
            get { return _vm.AddToLibrary; }
        }

        /// <summary>
        /// UpdatePositionMarker clears this once playback passes the selected track's end offset
        /// while the player is playing.
        /// </summary>
        private bool _playLoopOnly;
        /// <summary>
        /// Debounces resizing: every SizeChanged restarts it, so the waveform is redrawn once, 250
        /// ms after the last size change.
        /// </summary>
        private readonly DispatcherTimer _resizeTimer;
        /// <summary>
        /// Polls the player position every 25 ms. The view model's PlayerTimerStateAction turns it
        /// on and off.
        /// </summary>
        private readonly DispatcherTimer _playerTimer;
        private readonly IBassPlayer _player;

        public SplitterDialog()
        {
            InitializeComponent();

            _player = (IBassPlayer)ServiceLocator.Instance.BassPlayer;

            Owner = (ContentControl)Application.Current.MainWindow;

            TrackListControl.SetViewMode(TracklistViewMode.Splitter);

            ConversionModeComboBox.ItemsSource = _vm.ConversionItems;
            // Loaded here so that the normalize flags PerformTask reads later come from the saved
            // encoder settings file.
            ServiceLocator.Instance.EncoderSettings.LoadSettings(Helium.App.Models.Helpers.TalrofenHelpers.EncoderSettingsFile);
            // When the saved mode number matches none of the items, the first item is used.
            ConversionComboItem convMode = _vm.ConversionItems.FirstOrDefault(x => (int)x.Mode == HeliumGlobal.Instance.SplitterEncodingMode)
                                           ?? _vm.ConversionItems[0];
            // Lets the view model close the tracks drop-down without holding a reference to the
            // button.
            _vm.CloseMenuAction = () =>
                  {
                      TracksButton.IsOpen = false;
                  };
            // These three values restore the choices saved by the previous run; PerformSplitting
            // writes them back to HeliumGlobal.
            _vm.AddToLibrary = HeliumGlobal.Instance.SplitterAddToDatabase;
            _vm.OutputToSameFolder = HeliumGlobal.Instance.SplitterOutputToSamePath;
            _vm.RemoveSourceFile = HeliumGlobal.Instance.SplitterRemoveSourceFile;

            CheckBoxSameDir.IsChecked = HeliumGlobal.Instance.SplitterOutputToSamePath;
            _vm.SelectedConversionComboItem = convMode;
            _vm.TrackListControl = TrackListControl;
            // Stays disabled until SetActiveFile is given a path that exists on disk.
            AddTracksButton.IsEnabled = false;
            this.DataContext = _vm;

            _resizeTimer = new DispatcherTimer
                          {
                              Interval = TimeSpan.FromMilliseconds(250),
                          };
            // Stopping first makes the tick fire only once per burst of resizes; the next
            // SizeChanged starts the timer again.
            _resizeTimer.Tick += (_, __) => {
                _resizeTimer.Stop();
                GeneralAppHelpers.InvokeOnUiThread(RedrawWaveForm);
            };

            // hook tag editor to show download info window with extra data
            TagEditorVm tagEditor = TrackListControl.ViewModel;
            // Adds to the existing delegate instead of replacing it, so any handler the tag editor
            // already had still runs. The downloader starts at the row of the first selected cell,
            // or at row 0 when nothing is selected, and covers as many tracks as there are
            // selected rows.
            tagEditor.DownloadInfoAction = tagEditor.DownloadInfoAction + (() => {
                int firstSelectedIndex = TrackListControl.ViewModel.SelectedCells != null && TrackListControl.ViewModel.SelectedCells.Count > 0 ? TrackListControl.ViewModel.SelectedCells.First().Row : 0;
                int numTracks = TrackListControl.ViewModel.SelectedRows.Count;
                CdRipperDownloadWindow.InvokeCdRipDownloader(TrackListControl.ViewModel, TagDownloaderSource.Discogs, string.Empty, 0, false, numTracks, firstSelectedIndex, true);
            });

            // Redraws the waveform after every cell edit in the track list, so the display tracks
            // the current track values.
            TrackListControl.OnCellChangedEvent = TrackListControl.OnCellChangedEvent + ((_, _) => {
                RedrawWaveForm();
            });

            _playerTimer = new DispatcherTimer
                            {
                                Interval = TimeSpan.FromMilliseconds(25)
                            };
            // The marker moves only while the player is not stopped. When the player is stopped,
            // the tick does nothing.
            _playerTimer.Tick += (_, __) => {
                GeneralAppHelpers.InvokeOnUiThread(() => {
                    if (!_player.IsStopped)
                    {
                        UpdatePositionMarker();
                    }
                });
            };

            // Appended to any existing handler. When playback stops, polling is switched off and
            // the marker is hidden, so a stale position is not left on the waveform.
            _vm.PlayerTimerStateAction = _vm.PlayerTimerStateAction + ((bool playing) => {
                                                                           _playerTimer.IsEnabled = playing;
                                                                           if (!playing)
                                                                           {
                                                                               SplitterWaveFormUserControl.HidePositionMarker();
                                                                           }
                                                                       });
        }

        /// <summary>
        /// Returns an empty string when the user did not ask to remove the source, and the active
        /// file otherwise. The caller should act on it only after a successful split.
        /// </summary>
        public string FileToDelete
        {
            get
            {
                if (!_vm.RemoveSourceFile)
                {
                    return string.Empty;
                }
                return _vm.ActiveFile;
            }
        }

        public void SetActiveFile(string filename)
        {
            _vm.ActiveFile = filename;
            // The add-tracks button reflects whether the chosen path exists at the time of the
            // call.
            AddTracksButton.IsEnabled = File.Exists(filename);
        }

        /// <summary>
        /// With output to the same folder, the destination path box is disabled because its value
        /// does not apply.
        /// </summary>
        private void UpdateCheckedState(bool isChecked)
        {
            _vm.OutputToSameFolder = isChecked;
            TextBoxDestPath.IsEnabled = !_vm.OutputToSameFolder;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            UpdateCheckedState(true);
        }

        private void CheckBoxSameDir_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateCheckedState(false);
        }

        /// <summary>
        /// Walks up from the menu item that raised the event to its parent drop-down button and
        /// closes it. If the source is not a RadMenuItem or has no such parent, nothing happens.
        /// </summary>
        private static void CloseDropDown(RoutedEventArgs e)
        {
            RadDropDownButton dropDownButton = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
            if (dropDownButton != null)
            {
                dropDownButton.IsOpen = false;
            }
        }

        private void RemoveTracksButton_Click(object sender, RoutedEventArgs e)
        {
            CloseDropDown(e);
            TrackListControl.DeleteSelectedTracks();
        }

        private void SelectNoneButton_Click(object sender, RoutedEventArgs e)
        {
            CloseDropDown(e);
            TrackListControl.SelectNone();
        }

        private void SelectAllButton_Click(object sender, RoutedEventArgs e)
        {
            CloseDropDown(e);
            TrackListControl.SelectAll();
        }

        /// <summary>
        /// Unlike the other menu handlers, this one leaves the drop-down open.
        /// </summary>
        private void SelectColumns_Click(object sender, RoutedEventArgs e)
        {
            TrackListControl.SelectColumns();
        }

        /// <summary>
        /// Requires at least one track marked for splitting; otherwise it shows a message and
        /// builds nothing.
        /// </summary>
        private void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (!TrackListControl.ViewModel.AnyItemsSelectedForSplitting)
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("NoTracksSelected", StringCasing.Normal), "");
                return;
            }

            // Runs before PerformSplitting, which copies _vm.SplitList into the conversion
            // parameters.
            _vm.CreateSplitFiles();
            PerformSplitting();
        }

        /// <summary>
        /// async void because it is started from a click handler. PerformTask catches its own
        /// exceptions and reports failure as false, so none escape here.
        /// </summary>
        private async void PerformSplitting()
        {
            // The settings are saved before the run starts, so they persist even if the split is
            // cancelled or fails.
            HeliumGlobal.Instance.SplitterEncodingMode = (int)_vm.SelectedConversionComboItem.Mode;
            HeliumGlobal.Instance.SplitterAddToDatabase = _vm.AddToLibrary;
            HeliumGlobal.Instance.SplitterOutputToSamePath = _vm.OutputToSameFolder;
            HeliumGlobal.Instance.SplitterRemoveSourceFile = _vm.RemoveSourceFile;

            // Swaps the editing grid for the progress grid for the rest of the dialog's life.
            this.MainGrid.Visibility = Visibility.Collapsed;
            this.ProgressGrid.Visibility = Visibility.Visible;

            _conversionParameters.ConversionMode = _vm.SelectedConversionComboItem.Mode;
            _conversionParameters.SplitMode = true;
            _conversionParameters.SplitSourceFile = _vm.ActiveFile;
            _conversionParameters.SplitList = _vm.SplitList;

            // A new source for each run, so a cancellation from an earlier run cannot carry over.
            _cancelTokenSource = new CancellationTokenSource();

            // A cancelled or failed run closes the dialog with DialogResult false, so the caller neither adds
            // files nor removes the source.
            if (!await PerformTask())
            {
                // Reached on cancellation or error. NewFiles stays empty in that case.
                this.DialogResult = false;
                return;
            }

            // The caller reads NewFiles, AddToLibrary and FileToDelete once the dialog has closed; setting the
            // result closes it, so the files are listed first.
            foreach (SplitCueItem item in _vm.SplitList)
            {
                NewFiles.Add(item.Filename);
            }
            this.DialogResult = true;
        }

        private async Task<bool> PerformTask()
        {
            try
            {
                // Shows the step in progress as a 1-based number, clamped to the total. For
                // example, currentStep 2 of 5 shows 3/5, while currentStep 5 of 5 would give 6 and
                // so stays at 5/5.
                _progress = new Progress<AddProgressReport>(value => {

                                                                int progressValue = value.TotalProgress + 1;
                                                                if (progressValue > value.TotalSteps)
                                                                {
                                                                    progressValue = value.TotalProgress;
                                                                }

                                                                this.TotalProgressRing.UpdateProgress(progressValue, value.TotalSteps);
                                                                this.TotalMessageLabel.Text = $"{TranslationHelper.GetString("ExtractingFile", StringCasing.Normal)} {progressValue}/{value.TotalSteps}";
                                                            });


                // Task.Run and Parallel.ForEach both observe the token. A cancellation surfaces as
                // an OperationCanceledException, which the catch below turns into false.
                await Task.Run(() => {
                                   // This lambda runs on a pool thread, so control updates are
                                   // marshalled to the UI thread.
                                   GeneralAppHelpers.InvokeOnUiThread(() => {
                                                                          CancelOperationButton.IsEnabled = true;
                                                                          this.TotalMessageLabel.Text = TranslationHelper.GetString("ApplyingTags", StringCasing.Normal);
                                                                      });

                                   IEncoderSettings encoderSettings = ServiceLocator.Instance.EncoderSettings;
                                   bool applyGain = false;
                                   bool trackGain = false;
                                   // Any mode not listed here leaves both flags false, so no gain
                                   // is applied at all.
                                   switch (_conversionParameters.ConversionMode)
                                   {
                                       case ConversionModes.MP3:
                                           applyGain = encoderSettings.Mp3UseNormalize;
                                           trackGain = encoderSettings.Mp3TrackNormalization;
                                           break;
                                       case ConversionModes.FLAC:
                                           applyGain = encoderSettings.FlacUseNormalize;
                                           trackGain = true; // always true for FLAC
                                           break;
                                       case ConversionModes.Ogg:
                                           applyGain = encoderSettings.OggUseNormalize;
                                           trackGain = true; // always true for OGG
                                           break;
                                       case ConversionModes.WavPack:
                                           applyGain = encoderSettings.WavPackUseNormalize;
                                           trackGain = encoderSettings.WavPackTrackNormalization;
                                           break;
                                   }

                                   // Album gain is used only when normalizing is on and per-track
                                   // gain is off. For example, MP3 with normalize on and track
                                   // normalization off uses album gain. FLAC and Ogg force
                                   // trackGain, so they never use album gain.
                                   bool useAlbumGain = applyGain && !trackGain;

                                   // One converter instance is shared by all parallel iterations.
                                   // It reports progress through UpdateUiMultipleSteps and obtains
                                   // cancellation through GetCancellationToken.
                                   ConvertFile converter = ServiceLocator.Instance.Resolve<ConvertFile>();
                                   converter.ProgressUpdater = this;
                                   converter.Cancellation = this;

                                   Stopwatch sw = new Stopwatch();
                                   sw.Start();

                                   // Uses one core fewer than the machine has, clamped to between
                                   // 1 and 2. For example, 1 core gives 0 and becomes 1, 2 cores
                                   // give 1, and 8 cores give 7, capped at 2.
                                   int numCores = Environment.ProcessorCount - 1;
                                   if (numCores == 0)
                                   {
                                       numCores = 1;
                                   }
                                   if (numCores > 2)
                                   {
                                       numCores = 2;
                                   }
                                   // A shared counter. Interlocked.Increment gives each item a
                                   // unique 1-based number, although threads may take items out of
                                   // list order.
                                   int iterator = 0;

                                   ParallelOptions parallelOptions = new ParallelOptions
                                                                     {
                                                                         MaxDegreeOfParallelism = numCores,
                                                                         CancellationToken = _cancelTokenSource.Token
                                                                     };
                                   // Each item is split, tagged, track-gained if configured, and
                                   // then moved to its final name unless album gain needs all
                                   // parts first. Items whose temp file does not exist after
                                   // splitting are skipped silently.
                                   Parallel.ForEach(_conversionParameters.SplitList, parallelOptions, (item) => {
                                                                                                          int iter = Interlocked.Increment(ref iterator);
                                                                                                          converter.PerformSplitFileEx(_vm.ActiveFile, _conversionParameters, item, iter);

                                                                                                          if (File.Exists(item.TempFilename))
                                                                                                          {
                                                                                                              // apply tags to temp file
                                                                                                              IMAudioFile tf = AudioFileFactory.GetInstance(false);
                                                                                                              tf.LoadFile(item.TempFilename, false);
                                                                                                              try
                                                                                                              {
                                                                                                                  // A tagging failure is only logged, and the untagged
                                                                                                                  // file continues through gain and copying.
                                                                                                                  tf.WriteTagsToFile(item.TempFilename, item.Id3V2Filename, item.Id3V1Filename, string.Empty, false);
                                                                                                              }
                                                                                                              catch (Exception ex)
                                                                                                              {
                                                                                                                  ServiceLocator.Instance.Log.Error($"Splitter: PerformTask: {ex.Message}\n{ex.StackTrace}");
                                                                                                              }

                                                                                                              // Track gain runs per file here. The album-gain case
                                                                                                              // is handled after all parts exist.
                                                                                                              if (applyGain)
                                                                                                              {
                                                                                                                  if (trackGain)
                                                                                                                  {
                                                                                                                      ConvertFile.ApplyTrackGain(item.TempFilename, CustomGainSettings.Instance, ServiceLocator.Instance.Log);
                                                                                                                  }
                                                                                                              }

                                                                                                              // With album gain the temp files stay in place,
                                                                                                              // because the gain must be computed across every
                                                                                                              // part; the second pass copies them.
                                                                                                              if (useAlbumGain)
                                                                                                              {
                                                                                                                  // copy after applying Gain later
                                                                                                                  return;
                                                                                                              }
                                                                                                              // else output is now OK, move to final name:
                                                                                                              if (File.Exists(item.TempFilename))
                                                                                                              {
                                                                                                                  try
                                                                                                                  {
                                                                                                                      // Copies with overwrite and then deletes the temp
                                                                                                                      // file and both tag side files. Any failure is
                                                                                                                      // swallowed, so a partly moved item is not reported.
                                                                                                                      File.Copy(item.TempFilename, item.Filename, true);

                                                                                                                      File.Delete(item.TempFilename);
                                                                                                                      File.Delete(item.Id3V1Filename);
                                                                                                                      File.Delete(item.Id3V2Filename);
                                                                                                                  }
                                                                                                                  catch
                                                                                                                  {
                                                                                                                      // Ignore
                                                                                                                  }
                                                                                                              }
                                                                                                          }
                                                                                                      });

                                   // Without album gain, the first pass has already moved every
                                   // file to its final name.
                                   if (!useAlbumGain)
                                   {
                                       return;
                                   }

                                   // Apply album gain
                                   GeneralAppHelpers.InvokeOnUiThread(() => {
                                                                          CancelOperationButton.IsEnabled = false;
                                                                          this.TotalMessageLabel.Text = TranslationHelper.GetString("ApplyingTags", StringCasing.Normal);
                                                                      });

                                   // Lists every item's temp name, including items whose temp file
                                   // was never created.
                                   List<string> tempFilenames = new List<string>();
                                   foreach (SplitCueItem item in _conversionParameters.SplitList)
                                   {
                                       tempFilenames.Add(item.TempFilename);
                                   }

                                   // Runs once over all parts together and must finish before any
                                   // file is copied in the next pass.
                                   ConvertFile.ApplyAlbumGain(tempFilenames, CustomGainSettings.Instance, ServiceLocator.Instance.Log);

                                   // Same copy-then-delete step as the first pass, with errors
                                   // likewise ignored.
                                   Parallel.ForEach(_conversionParameters.SplitList, parallelOptions, (item) => {
                                                                                                          if (File.Exists(item.TempFilename))
                                                                                                          {
                                                                                                              // Copy gained file to final destination
                                                                                                              try
                                                                                                              {
                                                                                                                  File.Copy(item.TempFilename, item.Filename, true);

                                                                                                                  File.Delete(item.TempFilename);
                                                                                                                  File.Delete(item.Id3V1Filename);
                                                                                                                  File.Delete(item.Id3V2Filename);
                                                                                                              }
                                                                                                              catch
                                                                                                              {
                                                                                                                  // Ignore
                                                                                                              }
                                                                                                          }
                                                                                                      });
                               }, _cancelTokenSource.Token);
                // True only when every pass finished without throwing. Individual file-copy
                // failures do not affect this result.
                return true;
            }
            catch (OperationCanceledException)
            {
                // User cancelled
                return false;
            }
            catch (Exception ex)
            {
                // The error is shown on the UI thread because it may have come from the worker
                // task.
                GeneralAppHelpers.InvokeOnUiThread(() => {
                    MessageBoxWindow.ShowErrorMessage(this.GetType().FullName, ex);
                });
                return false;
            }
        }

        private void BrowseSourceFileButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // The file dialog starts in the active file's folder. It starts with no folder when
            // there is no active file, or when that folder is the bare root "\" or does not exist.
            string initialPath = string.Empty;
            if (!string.IsNullOrEmpty(_vm.ActiveFile))
            {
                initialPath = Path.GetDirectoryName(_vm.ActiveFile);
                if (initialPath == "\\" || !Directory.Exists(initialPath))
                {
                    initialPath = string.Empty;
                }
            }

            if (GeneralToolHelpers.OpenFileDialogNew(out string filename, initialPath))
            {
                SetActiveFile(filename);
            }
        }

        #region IProgressUpdater

        /// <summary>
        /// Single-value updates are dropped; only multi-step reports reach the progress ring.
        /// </summary>
        public void UpdateUi(int value)
        {
            // ignore this
        }

        public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0)
        {
            // Only TotalSteps and TotalProgress drive the display. Progress is carried but not
            // shown by the _progress callback.
            AddProgressReport progressReport = new AddProgressReport
                                              {
                                                  Progress = value,
                                                  TotalSteps = totalSteps,
                                                  TotalProgress = currentStep

                                              };
            _progress.Report(progressReport);
        }

        #endregion IProgressUpdater

        /// <summary>
        /// Returns the token of the current run's source, which the converter polls to stop work.
        /// </summary>
        public CancellationToken GetCancellationToken
        {
            get
            {
                return _cancelTokenSource.Token;
            }
        }

        private void CancelSplitButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Cancels the current run. Parallel.ForEach stops starting new items, and PerformTask
            // reports false.
            _cancelTokenSource.Cancel();
        }

        private async void SplitterDialog_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Restores the saved window placement, then applies the saved waveform visibility and
            // renders the waveform of the current ActiveFile from the origin.
            GeneralAppHelpers.RestoreWindowState(this, this.GetType().Name);
            SplitterWaveFormUserControl.Visibility = HeliumGlobal.Instance.HideWaveFormInSplitter ? Visibility.Collapsed : Visibility.Visible;
            WaveformPaneButton.IsChecked = !HeliumGlobal.Instance.HideWaveFormInSplitter;
            await SplitterWaveFormUserControl.RenderWaveform(_vm.ActiveFile, new Point(0d, 0d));
        }

        private void SplitterDialog_OnClosed(object sender, WindowClosedEventArgs e)
        {
            // Stops main-player playback so audio does not continue after the dialog closes, then
            // saves the window placement.
            GeneralAppHelpers.StopFileInMainPlayer();
            GeneralAppHelpers.SaveWindowState(this, this.GetType().Name);
        }

        private void RedrawWaveForm()
        {
            // Falls back to the origin when no track is selected. The width is truncated to whole
            // pixels.
            Point point = new Point(0d, 0d);
            if (_vm.SelectedTrack != null)
            {
                point = _vm.SelectedTrack.SelectedPoint;
            }
            SplitterWaveFormUserControl.RedrawSoft((int)SplitterWaveFormUserControl.ActualWidth, point);
        }

        private void UpdatePositionMarker()
        {
            // Lets the player stop an ended stream before its position is read.
            _player.CheckIfStreamShouldBeStopped();
            double pos = _player.MixerPositionAsDouble;
            SplitterWaveFormUserControl.UpdatePositionMarker(pos);
            // SelectedTrack is dereferenced only when loop-only playback is set and the position
            // is past zero.
            if (_playLoopOnly && pos > 0 && pos > _vm.SelectedTrack.EndOffsetAsDouble)
            {
                if (_player.IsPlaying)
                {
                    _playLoopOnly = false;
                }
            }
        }

        private void WaveformPaneButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Flips the saved flag and keeps the pane visibility and the toggle button in step
            // with it.
            HeliumGlobal.Instance.HideWaveFormInSplitter = !HeliumGlobal.Instance.HideWaveFormInSplitter;
            SplitterWaveFormUserControl.Visibility = HeliumGlobal.Instance.HideWaveFormInSplitter ? Visibility.Collapsed : Visibility.Visible;
            WaveformPaneButton.IsChecked = !HeliumGlobal.Instance.HideWaveFormInSplitter;
        }

        private void AddTrackButton_Click(object sender, RoutedEventArgs e)
        {
            CloseDropDown(e);
            TrackListControl.AddSoleTrack();
        }

        private void ImBaseWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Guards against a SizeChanged arriving before the constructor has created the timer.
            if (_resizeTimer == null)
            {
                return;
            }
            // Stop followed by Start restarts the 250 ms interval, which delays the redraw until
            // resizing pauses.
            _resizeTimer.Stop();
            _resizeTimer.Start();
        }
    }
}
