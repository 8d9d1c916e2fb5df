/*
 * Lets the user pick a target audio format and options, converts the files of the supplied file
 * list into temporary files, then tags them, copies them to their destinations and can drop the
 * originals from the library and disk. The constructor restores the dialog from the persisted
 * HeliumGlobal settings, and the OK handler writes the choices back before building one
 * ConvertItem per file. performTask converts those items concurrently while updating a progress
 * ring on the UI thread, and PostFixConvertedFiles then moves the results into place. The two
 * steps share _convertedItems, _conversionParameters and _cancelTokenSource, so FileList must be
 * set before OK is pressed and the token source exists only from then on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Helium.App.Classes;
using Helium.App.Dal;
using Helium.App.Helpers;
using Helium.App.Interfaces;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Dal;
using Helium.Models;
using Helium.Utils;
using System.Threading.Tasks;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces;
using Helium.App.Features.Convert;
using Helium.Core.Utils.Win.Convert;

namespace Helium.App.Dialogs
{
  public partial class ConvertToDialog: Helium.App.UserControls.ImBaseWindow,
      Helium.Abstractions.Interfaces.IProgressUpdater,
      Helium.Abstractions.Interfaces.ICancellation
  {

        /// <summary>
        /// Created fresh in the OK handler just before conversion starts; the Cancel button and
        /// GetCancellationToken both dereference it, so they rely on being reached only after that
        /// point.
        /// </summary>
        CancellationTokenSource _cancelTokenSource;

        /// <summary>
        /// One parameter object shared by every item in a run; the concurrent conversions all read
        /// it and write TotalSteps to it.
        /// </summary>
        private readonly ConversionParameters _conversionParameters = new ConversionParameters();
        /// <summary>
        /// The work list for one run, rebuilt on each OK click; items skipped because of a name
        /// conflict never enter it, and every later step (conversion, gain, tagging, copying,
        /// library removal, temp cleanup) walks it.
        /// </summary>
        readonly List<ConvertItem> _convertedItems = new List<ConvertItem>();

        private readonly ConvertToVm vm = new ConvertToVm();
        /// <summary>
        /// Destination paths that were copied successfully and were not already among the library's
        /// known files, filled by PostFixConvertedFiles for the caller to read after the dialog
        /// closes.
        /// </summary>
        public List<String> NewFiles = new List<string>();

        Helium.Models.Helpers.IMFileList _fileList;

        #region Progress

        /// <summary>
        /// Target of UpdateUiMultipleSteps; it is assigned only inside performTaskOl.
        /// </summary>
        private IProgress<AddProgressReport> _progress;
        /// <summary>
        /// Completed item count, total item count and their ratio (0.0 to 1.0) for the progress
        /// ring; the count and ratio are changed under _lockTarget because several conversions
        /// finish on pool threads.
        /// </summary>
        int _currentProgress;
        int _totalProgress;
        private readonly object _lockTarget = new object();
        double _doubleProgress;
              #endregion

        public ConvertToDialog()
        {
            InitializeComponent();

            this.Owner = System.Windows.Application.Current.MainWindow;

            //ConversionModeComboBox
            ConversionModeComboBox.ItemsSource = vm.ConversionItems;

            // Restores the last used format by matching the stored int against each item's Mode;
            // if nothing matches, the first entry of ConversionItems is used instead.
            var conversionMode =
               vm.ConversionItems.FirstOrDefault(
                  x => (int)x.Mode == Helium.Models.HeliumGlobal.Instance.ConvertToEncodingMode);

            if (conversionMode == null)
               conversionMode = vm.ConversionItems[0];

            // Restore the remaining persisted choices; the same settings are written back in
            // OKButtonBase_OnClick, so the dialog reopens as it was left.
            vm.AddToLibrary = Helium.Models.HeliumGlobal.Instance.ConvertToAddToDatabase;
            vm.OutputToSameFolder = Helium.Models.HeliumGlobal.Instance.ConvertToOutputToSamePath;

            CheckBoxSameDir.IsChecked = Helium.Models.HeliumGlobal.Instance.ConvertToOutputToSamePath;
            RemoveFromLibrary.IsChecked = Helium.Models.HeliumGlobal.Instance.ConvertToRemoveFromLibrary;
            DeleteSourceFiles.IsChecked = Helium.Models.HeliumGlobal.Instance.ConvertToDeleteSourceFiles;
            vm.DestPath = Helium.Models.HeliumGlobal.Instance.ConvertToDestPath;
            // If the stored value is none of the three modes, no conflict radio button is checked
            // and the OK handler then falls back to Overwrite.
            switch ((Helium.App.ViewModels.ConvertConflictMode)Helium.Models.HeliumGlobal.Instance.ConvertToConvertConflictMode)
            {
                case ConvertConflictMode.Overwrite:
                    CFOverwrite.IsChecked = true;
                    break;
                case ConvertConflictMode.Skip:
                    CFSkipConversion.IsChecked = true;
                    break;
                case ConvertConflictMode.AppendNumber:
                    CFAppendNumber.IsChecked = true;
                    break;
            }
            vm.SelectedConversionComboItem = conversionMode;

            // Sync the enabled state of DeleteSourceFiles with the restored RemoveFromLibrary
            // value before the window is shown.
            updateDialogUi();

            // Assigned last, after the view model has been filled, so bindings pick up the final
            // values.
            DataContext = vm;
        }

        public bool AddToLibrary
        {
           get { return vm.AddToLibrary; }
        }

        /// <summary>
        /// The files to convert; setting it also shows the file count in the summary text, so
        /// assigning null throws a NullReferenceException in the setter.
        /// </summary>
        public Helium.Models.Helpers.IMFileList FileList
        {
            get { return _fileList; }
            set
            {
                _fileList = value;
                SummaryTb.Text = string.Format(TranslationHelper.GetString("XFilesSelected",
                    StringCasing.Normal), _fileList.FileList.Count);
            }
         }

        /// <summary>
        /// Handed to the converter through ICancellation (performTask sets converter.Cancellation
        /// to this); valid only once the OK handler has created _cancelTokenSource.
        /// </summary>
        public CancellationToken GetCancellationToken
        {
            get { return _cancelTokenSource.Token; }
        }

        public void UpdateUi(int value)
        {
        }

        /// <summary>
        /// Wraps the step values into an AddProgressReport and passes it to _progress; subValue and
        /// subTotal are accepted but not used.
        /// </summary>
        public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0)
        {
            var report = new AddProgressReport
            {
                Progress = value,
                TotalSteps = totalSteps,
                TotalProgress = currentStep
            };

            _progress.Report(report);
        }

        /// <summary>
        /// Deleting source files is offered only while RemoveFromLibrary is checked; an unchecked
        /// or indeterminate state disables it.
        /// </summary>
        void updateDialogUi()
        {
            DeleteSourceFiles.IsEnabled = (RemoveFromLibrary.IsChecked == true);
        }

      /// <summary>
      /// When output goes to the source folder the destination path box is disabled; the OK handler
      /// reads TextBoxDestPath.Text only when OutputToSameFolder is false.
      /// </summary>
      void updateCheckedState(bool isChecked)
      {
         vm.OutputToSameFolder = isChecked;
         TextBoxDestPath.IsEnabled = !vm.OutputToSameFolder;
      }

      private void CheckBox_Checked(object sender, RoutedEventArgs e)
      {
         updateCheckedState(true);
      }

      private void CheckBoxSameDir_Unchecked(object sender, RoutedEventArgs e)
      {
         updateCheckedState(false);
      }

        /// <summary>
        /// Persists the choices, builds the work list, runs the conversion and post-processing,
        /// then closes with DialogResult true on success or false when cancelled. Any exception is
        /// shown in an error box and Close is not reached, so the window stays on the progress
        /// view.
        /// </summary>
        private async void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Load the latest encoder settings
            ServiceLocator.Instance.EncoderSettings.LoadSettings(TalrofenHelpers.EncoderSettingsFile);
            // LoadSettings is called first so the normalisation flags used for each item below
            // come from the current encoder settings file.
            var encoderSettings = ServiceLocator.Instance.EncoderSettings;

            // Save the user's choices so the next dialog and PostFixConvertedFiles, which reads
            // the conflict mode and delete flags back from HeliumGlobal, see them.
            Helium.Models.HeliumGlobal.Instance.ConvertToEncodingMode = (int)vm.SelectedConversionComboItem.Mode;
            Helium.Models.HeliumGlobal.Instance.ConvertToAddToDatabase = vm.AddToLibrary;
            Helium.Models.HeliumGlobal.Instance.ConvertToOutputToSamePath = vm.OutputToSameFolder;
            Helium.Models.HeliumGlobal.Instance.ConvertToDeleteSourceFiles = (DeleteSourceFiles.IsChecked == true);
            Helium.Models.HeliumGlobal.Instance.ConvertToRemoveFromLibrary = (RemoveFromLibrary.IsChecked==true);

            // Overwrite is the default when no conflict radio button is checked.
            ConvertConflictMode convertConflictMode = ConvertConflictMode.Overwrite;
            if (CFOverwrite.IsChecked == true)
            {
                convertConflictMode = ConvertConflictMode.Overwrite;
            } else if (CFSkipConversion.IsChecked == true)
            {
                convertConflictMode = ConvertConflictMode.Skip;
            } else if (CFAppendNumber.IsChecked == true)
            {
                convertConflictMode = ConvertConflictMode.AppendNumber;
            }
            Helium.Models.HeliumGlobal.Instance.ConvertToConvertConflictMode = (int)convertConflictMode;

            Helium.Models.HeliumGlobal.Instance.ConvertToDestPath = vm.DestPath;

            // Switch from the options view to the progress view for the rest of the run.
            MainGrid.Visibility = Visibility.Collapsed;
            ProgressGrid.Visibility = Visibility.Visible;

            _conversionParameters.ConversionMode = vm.SelectedConversionComboItem.Mode;
            // Conversion always runs in non-split mode here.
            _conversionParameters.SplitMode = false;

            try
            {
                // Clear earlier items so a second OK click does not convert the previous list
                // again.
                _convertedItems.Clear();
                var destinationPath = TextBoxDestPath.Text;

                // Generate temporary file with emulated file filenames in order
                // to detect conflicts
                foreach (var leFile in FileList.FileList)
                {

                    var bAdd = true;
                    // The converter derives the output name from the source name and chosen mode;
                    // when not writing beside the source, only its file name part is kept and
                    // prefixed with the destination folder text run through
                    // IncludeTrailingBackslash.
                    var newFilename = ConvertFile.GetNewFilename(leFile.Filename, _conversionParameters);
                    if (!vm.OutputToSameFolder)
                    {
                        newFilename = string.Format("{0}{1}",
                            FileSystemHelper.IncludeTrailingBackslash(TextBoxDestPath.Text),
                            Path.GetFileName(newFilename)
                            );
                    }

                    // First conflict check, at planning time: Skip leaves the file out of the work
                    // list entirely, AppendNumber picks a unique name now, and Overwrite keeps the
                    // name. PostFixConvertedFiles checks again at copy time.
                    if (File.Exists(newFilename))
                    {
                       if (convertConflictMode == ConvertConflictMode.Skip)
                       {
                          bAdd = false;
                       }
                       else if (convertConflictMode == ConvertConflictMode.AppendNumber)
                       {
                          newFilename = FileSystemHelper.GenerateUniqueFilenameWithNumber(newFilename);
                       }
                    }

                    if (bAdd)
                    {
                        // Each item converts into its own GUID-named file in the temp folder with
                        // the target format's extension, so concurrent conversions never write to
                        // the same path.
                        var tempFilename =
                            string.Format("{0}{1}", Guid.NewGuid(), ConvertHelpers.FileExt(_conversionParameters.ConversionMode));
                        var tmpFile = Path.Combine(HeliumGlobal.Instance.TempPath, tempFilename);

                        // Resolved through the service locator, then filled with the source, final
                        // destination, temp path and library id used later for removal.
                        var convertItem = ServiceLocator.Instance.Resolve<ConvertItem>();
                        convertItem.DestinationFilename = newFilename;
                        convertItem.Sourcefile = leFile.Filename;
                        convertItem.TempFilename = tmpFile;
                        convertItem.DetailId = leFile.DatabaseId;

                        // Normalisation flags are taken per format from the encoder settings; FLAC
                        // always uses track gain when normalising, and any mode not listed keeps
                        // the ConvertItem defaults. All items get the same values, which
                        // performTask relies on when it checks only the first item.
                        switch (_conversionParameters.ConversionMode)
                        {
                            case Abstractions.Types.ConversionModes.Mp3:
                                convertItem.ApplyGain = encoderSettings.Mp3UseNormalize;
                                convertItem.TrackGain = encoderSettings.Mp3TrackNormalization;
                                break;
                            case Abstractions.Types.ConversionModes.Flac:
                                convertItem.ApplyGain = encoderSettings.FlacUseNormalize;
                                convertItem.TrackGain = true;
                                break;
                            case Abstractions.Types.ConversionModes.Ogg:
                                convertItem.ApplyGain = encoderSettings.OggUseNormalize;
                                convertItem.TrackGain = encoderSettings.OggTrackNormalization;
                                break;
                            case Abstractions.Types.ConversionModes.WavPack:
                                convertItem.ApplyGain = encoderSettings.WavPackUseNormalize;
                                convertItem.TrackGain = encoderSettings.WavPackTrackNormalization;
                                break;
                        }

                        _convertedItems.Add(
                            convertItem
                            );
                    }
                }

                // TotalSteps counts only the items that survived conflict filtering;
                // InternalConvertFile sets the same value again.
                _conversionParameters.TotalSteps = _convertedItems.Count;
                _cancelTokenSource = new CancellationTokenSource();

                // Post-processing (tagging and copying) runs only when performTask reports that
                // conversion was not cancelled.
                if (await performTask())
                {
                    PostFixConvertedFiles();
                    this.DialogResult = true;
                }
                else
                {
                    this.DialogResult = false;
                }
                Close();
            } catch(Exception ex)
            {
                // Shown through the application dispatcher.
                GeneralAppHelpers.CurrentDispatcher.Invoke(new Action(() => MessageBoxWindow.ShowErrorMessage(this.GetType().FullName, ex)));
            }
        }

      /// <summary>
      /// Runs after conversion: copies source tags onto each temp file, copies temp files to their
      /// destinations with a second conflict check, records new paths, and finally deletes the
      /// sources if both removal options were chosen.
      /// </summary>
      private void PostFixConvertedFiles()
        {
            ILog log = ServiceLocator.Instance.Log;
            log.Info("** POSTFIX CONVERTED FILES");
            // Apply tags
            foreach(var item in _convertedItems)
            {
                log.Info("Will convert: " + item.Sourcefile + ", tmp: " + item.TempFilename);
                // A missing temp file is logged and skipped here; the copy loop below skips it as
                // well.
                if (File.Exists(item.TempFilename))
                {
                    TagTranscoder.TranscodeTags(item.Sourcefile, item.TempFilename, (_conversionParameters.ConversionMode == Abstractions.Types.ConversionModes.Mp3), false, false);
                } else
                {
                    log.Error("File does not exists: " + item.TempFilename);
                }
            }

            // Fetch all paths to check for dups.
            var allPaths = new GeneralBusiness().GetAllFiles();
            // Sources whose copy threw; their files are kept in the delete pass below.
            var failedCopies = new HashSet<string>();

            // Read back from the setting saved in the OK handler, not from the radio buttons.
            ConvertConflictMode convertConflictMode = (ConvertConflictMode)Helium.Models.HeliumGlobal.Instance.ConvertToConvertConflictMode;

            foreach (var item in _convertedItems)
            {
                // Items whose conversion produced no temp file are passed over without being added
                // to failedCopies.
                if (File.Exists(item.TempFilename))
                {
                    var newFilename = string.Empty;
                    try
                    {
                        var currentSkipItem = false;

                        // Move the file to the dir that we want to
                        newFilename = item.DestinationFilename;
                        // The destination may have appeared since planning (for example from
                        // another item in this run), so the conflict mode is applied again.
                        if (File.Exists(newFilename))
                        {
                            if (convertConflictMode == ConvertConflictMode.Skip)
                            {
                                currentSkipItem = true;
                            } else if (convertConflictMode == ConvertConflictMode.AppendNumber)
                            { // Get the new filename
                                // Tries names in the same folder until one is free: for
                                // D:\Out\song.mp3 it tries "Copy of song.mp3", then "Copy of (1)
                                // song.mp3", "Copy of (2) song.mp3" and so on.
                                var foldername = Path.GetDirectoryName(newFilename);
                                var basefilename = Path.GetFileName(newFilename);
                                var filename = Path.GetFileName(newFilename);
                                var fullpath = newFilename;;
                                var number = 0;
                                while(File.Exists(fullpath))
                                {
                                    if (number == 0)
                                    {
                                        filename = string.Format("Copy of {0}", basefilename);
                                    } else
                                    {
                                        filename = string.Format("Copy of ({0}) {1}", number, basefilename);
                                    }
                                    fullpath = Path.Combine(foldername, filename);
                                    ++number;
                                }
                                newFilename = fullpath;
                            }
                        }

                        if (!currentSkipItem)
                        {
                            // Overwriting is allowed only in Overwrite mode; in the other modes
                            // File.Copy throws if the target exists, which the catch below logs
                            // and counts as a failed copy.
                            File.Copy(item.TempFilename, newFilename,
                                convertConflictMode == ConvertConflictMode.Overwrite);

                            // Only add to collection if it doesn't exists.
                            if (File.Exists(newFilename) && !allPaths.Contains(newFilename))
                            {
                                // Only paths the library does not already list are reported as
                                // new.
                                NewFiles.Add(newFilename);
                            }
                        }
                    } catch (Exception ex)
                    {
                        // A failed copy is logged, its source is protected from deletion, and a
                        // telemetry event carries the attempted destination name.
                        log.Error("Could not copy: " + item.TempFilename + " to " + newFilename + ": " + ex.Message);
                        failedCopies.Add(item.Sourcefile);
                        Dictionary<string, string> parameters = new Dictionary<string, string>();
                        parameters.Add("Filename", newFilename);
                        ServiceLocator.Instance.ImTelemetryClient.TrackEvent("CdRipper_IllegalPath", parameters);
                    }
                }
            }

            // Remove tracks from library
            if (HeliumGlobal.Instance.ConvertToRemoveFromLibrary &&
                HeliumGlobal.Instance.ConvertToDeleteSourceFiles)
            {
                // Deletes each source whose copy did not throw; a delete failure is logged and the
                // loop goes on with the next item.
                foreach (var item in _convertedItems)
                {
                    if (failedCopies.Contains(item.Sourcefile))
                    {
                        continue;
                    }
                    try
                    {
                        File.Delete(item.Sourcefile);
                    } catch
                    {
                        log.Error("Could not delete: " + item.Sourcefile);
                    }
                }

            }
        }

      /// <summary>
      /// Deletes every temp file of the current work list that still exists; IOException is
      /// swallowed per file, while other exceptions from File.Delete propagate to the caller.
      /// </summary>
      public void ClearTemporaryFiles()
        {
            foreach (var item in _convertedItems)
            {
                if (File.Exists(item.TempFilename))
                {
                    try
                    {
                        File.Delete(item.TempFilename);
                    } catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Converts one item on a pool thread: shows the current progress, converts to the temp
        /// file, applies gain if requested, then advances the shared counters. Task.Run is given
        /// the cancellation token, so a cancelled run makes the awaiting WhenAll throw
        /// OperationCanceledException.
        /// </summary>
        private async Task InternalConvertFile(ConvertFile converter, ConvertItem item)
        {
            await Task.Run(() =>
            {
                // Controls belong to the UI thread, so the ring and label are updated
                // synchronously through Dispatcher.Invoke.
                Dispatcher.Invoke(() => {
                    if (TotalProgressRing.Visibility != Visibility.Visible)
                    {
                        TotalProgressRing.Visibility = Visibility.Visible;
                    }

                    TotalProgressRing.Progress = (int)(_doubleProgress * 100);
                    TotalMessageLabel.Text = string.Format("{0} {1}/{2} ({3}%)",
                      TranslationHelper.GetString("ConvertingFile", StringCasing.Normal),
                      _currentProgress + 1,
                      _totalProgress,
                      TotalProgressRing.Progress);
                });

                _conversionParameters.TotalSteps = _convertedItems.Count;
               // Writes into the item's private temp path; the converter object itself is the one
               // shared by all items.
               converter.PerformConvertFile(item.Sourcefile, _conversionParameters, item.TempFilename);
               ServiceLocator.Instance.Log.Info("Conversion done: " + item.Sourcefile + ", tmp:" + item.TempFilename);
               // With ApplyGain, track mode normalises this file alone; album mode also calls
               // ApplyAlbumGain here on the single file, before performTask runs it over the whole
               // list.
               if (item.ApplyGain)
                {
                    if (item.TrackGain)
                    {
                        ConvertFile.ApplyTrackGain(item.TempFilename);
                    } else
                    {
                        ConvertFile.ApplyAlbumGain(item.TempFilename);
                    }
                }

                // Counter and ratio change together under the lock. Example with 8 items after the
                // third finishes: 3/8 = 0.375, the ring shows (int)37.5 = 37 and the label shows
                // "4/8 (37%)" because it prints count + 1.
                lock (_lockTarget)
                {
                    _currentProgress++;
                    _doubleProgress = (double)_currentProgress / (double)_totalProgress;
                    Dispatcher.Invoke(() => {
                        if (TotalProgressRing.Visibility != Visibility.Visible)
                        {
                            TotalProgressRing.Visibility = Visibility.Visible;
                        }

                        TotalProgressRing.Progress = (int)(_doubleProgress * 100);
                        TotalMessageLabel.Text = string.Format("{0} {1}/{2} ({3}%)",
                          TranslationHelper.GetString("ConvertingFile", StringCasing.Normal),
                          _currentProgress+1,
                          _totalProgress,
                          TotalProgressRing.Progress);
                    });
                }
            }, _cancelTokenSource.Token);
        }


        /// <summary>
        /// Resets the progress state, starts one InternalConvertFile task per item at once and
        /// waits for all of them, then applies album gain and library removal. Returns false only
        /// when an OperationCanceledException reaches it, otherwise true.
        /// </summary>
        private async Task<bool> performTask()
        {
            _currentProgress = 0;
            _doubleProgress = 0;
            _totalProgress = _convertedItems.Count;

            // A single converter instance serves every item; its cancellation source is this
            // dialog and no per-step progress updater is attached.
            var converter = ServiceLocator.Instance.Resolve<ConvertFile>();
            converter.Cancellation = this;
            converter.ProgressUpdater = null;

            try
            {
                // All tasks are started together and no degree of parallelism is set here; WhenAll
                // completes when every item has finished or one task is cancelled or faulted.
                await Task.WhenAll(
                    _convertedItems.Select(item => InternalConvertFile(converter, item))
                );

                // Apply album normalize gain (if needed)
                if(_convertedItems.Count > 0 && _convertedItems[0].ApplyGain && !_convertedItems[0].TrackGain)
                {
                    // Album gain is decided from the first item only, which works because the OK
                    // handler gives every item the same gain flags; it then runs over the full
                    // temp file list.
                    var filelist = new List<string>();
                    foreach(var item in _convertedItems)
                    {
                        filelist.Add(item.TempFilename);
                    }
                    Dispatcher.Invoke(() => {
                        TotalMessageLabel.Text = TranslationHelper.GetString("NormalizingTracks", StringCasing.Normal);
                    });
                    ConvertFile.ApplyAlbumGain(filelist);
                }

               // Remove from library?
               if (Helium.Models.HeliumGlobal.Instance.ConvertToRemoveFromLibrary)
               {
                  // Library removal happens here, before PostFixConvertedFiles copies anything;
                  // each item's DetailId is looked up to build the list passed to RemoveTracksEx.
                  var tvb = ServiceLocator.Instance.TrackViewBusiness;
                  var removeList = new List<Models.Types.HeliumTrack>();

                  // Create the remove list
                  foreach (var item in _convertedItems)
                  {
                     removeList.Add(tvb.GetTrackById(item.DetailId));
                  }

                   try
                   {
                       // Any exception from the removal is swallowed, so the run still counts as
                       // successful.
                       if (removeList?.Count > 0)
                       {
                           await tvb.RemoveTracksEx(removeList);
                       }
                   } catch
                   {
                   }
               }

                return true;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

        #region unused tasks
        /// <summary>
        /// Variant of performTask built on Parallel.ForEach with a bounded degree of parallelism, a
        /// retry pass for items without output, and _progress wired to the progress ring. Returns
        /// false if cancellation was requested or an OperationCanceledException escapes.
        /// </summary>
        private async Task<bool> performTaskOl()
        {
            try
            {
                var totalProgress = _convertedItems.Count;

                var currentProgress = 0;
                var doubleProgress = 0.0;
                var lockTarget = new object();
                // Progress<T> captures the synchronization context at construction, so reports
                // arriving through UpdateUiMultipleSteps are run on the thread that created it.
                _progress = new Progress<AddProgressReport>(value =>
                {
                    if (TotalProgressRing.Visibility != Visibility.Visible)
                    {
                        TotalProgressRing.Visibility = Visibility.Visible;
                    }

                    TotalProgressRing.Progress = (int)(doubleProgress * 100);
                    TotalMessageLabel.Text = string.Format("{0} {1}/{2} ({3}%)",
                      TranslationHelper.GetString("ConvertingFile", StringCasing.Normal),
                      currentProgress+1,
                      totalProgress,
                      TotalProgressRing.Progress);
                });
                await Task.Run(() =>
                {
                    // Generate new files
                    var converter = ServiceLocator.Instance.Resolve<ConvertFile>();
                    converter.Cancellation = this;
                    converter.ProgressUpdater = null;

                    // Number of cores to utilize
                    int cpuCount;
                    // A stored value of 0 means no choice yet: use one less than the processor
                    // count with a minimum of 1 and persist it. Example: 8 logical processors give
                    // 7, 1 processor gives 1.
                    if (HeliumGlobal.Instance.ConvertCpuCount == 0)
                    {
                        // Remove one so we do not totally kill the system
                        cpuCount = Environment.ProcessorCount-1;
                        if (cpuCount ==0)
                        {
                            cpuCount = 1;
                        }

                        HeliumGlobal.Instance.ConvertCpuCount = cpuCount;
                    } else
                    {
                        cpuCount = HeliumGlobal.Instance.ConvertCpuCount;
                    }

                    // Use less parallellism if there are less than 8 files
                    if (_convertedItems.Count < 8)
                    {
                        // With fewer than 8 items the parallelism is set to 2, whatever the stored
                        // count.
                        cpuCount = 2;
                    }

                    // The token makes Parallel.ForEach stop scheduling items and throw
                    // OperationCanceledException once Cancel is pressed.
                    ParallelOptions po = new ParallelOptions();
                    po.MaxDegreeOfParallelism = cpuCount;
                    po.CancellationToken = _cancelTokenSource.Token;

                    Parallel.ForEach(_convertedItems,
                        po,
                        (item =>
                        {
                            try
                            {
                               // Copies of the counters are taken before Invoke so the label shows
                               // the values as they were when this item started.
                               var progress = doubleProgress;
                              var finalCurrentProgress = currentProgress;
                              Dispatcher.Invoke(() => {
                                    if (TotalProgressRing.Visibility != Visibility.Visible)
                                    {
                                        TotalProgressRing.Visibility = Visibility.Visible;
                                    }

                                    TotalProgressRing.Progress = (int)(progress * 100);
                                    TotalMessageLabel.Text = string.Format("{0} {1}/{2} ({3}%)",
                                      TranslationHelper.GetString("ConvertingFile", StringCasing.Normal),
                                      finalCurrentProgress+1,
                                      totalProgress,
                                      TotalProgressRing.Progress);
                                });

                                _conversionParameters.CurrentStep = currentProgress;
                                _conversionParameters.TotalSteps = _convertedItems.Count;

                                converter.PerformConvertFile(item.Sourcefile,
                                    _conversionParameters,
                                    item.TempFilename);

                                if (item.ApplyGain)
                                {
                                    if (item.TrackGain)
                                    {
                                        ConvertFile.ApplyTrackGain(item.TempFilename);
                                    } else
                                    {
                                        ConvertFile.ApplyAlbumGain(item.TempFilename);
                                    }
                                }
                            }
                            finally
                            {
                               // The counters advance in finally, so an item whose conversion
                               // throws still counts toward progress.
                               lock (lockTarget)
                               {
                                  currentProgress++;
                                  doubleProgress = (double)currentProgress / (double)totalProgress;
                               }
                            }
                        }));

                    // Collect the files that failed to convert
                    var failedFiles = new List<ConvertItem>();
                    // An item with no temp file after the first pass is copied into a new
                    // ConvertItem and queued for a second attempt.
                    foreach(var item in _convertedItems)
                    {
                        if (!File.Exists(item.TempFilename))
                        {
                            var retryItem = ServiceLocator.Instance.Resolve<ConvertItem>();
                            retryItem.TempFilename = item.TempFilename;
                            retryItem.ApplyGain = item.ApplyGain;
                            retryItem.TempFilename = item.TempFilename;
                            retryItem.Sourcefile = item.Sourcefile;
                            retryItem.DetailId = item.DetailId;
                            retryItem.CdDrive = item.CdDrive;
                            retryItem.CdTrack = item.CdTrack;
                            retryItem.DestinationFilename = item.DestinationFilename;
                            retryItem.TrackGain = item.TrackGain;
                            failedFiles.Add(retryItem);
                        }
                    }

                    // The retry pass restarts the counters from zero with the failed count as
                    // total, so the ring starts over for the retries.
                    if (failedFiles.Count > 0)
                    {
                        currentProgress = 0;
                        doubleProgress = 0.0;
                        totalProgress = failedFiles.Count;
                        Parallel.ForEach(failedFiles,
                        po,
                        (item =>
                        {
                            try
                            {
                               var progress = doubleProgress;
                               var finalCurrentProgress = currentProgress;
                              Dispatcher.Invoke(() => {
                                    if (TotalProgressRing.Visibility != Visibility.Visible)
                                    {
                                        TotalProgressRing.Visibility = Visibility.Visible;
                                    }

                                    TotalProgressRing.Progress = (int)(progress * 100);
                                    TotalMessageLabel.Text = string.Format("{0} {1}/{2} ({3}%)",
                                      TranslationHelper.GetString("ConvertingFile", StringCasing.Normal),
                                      finalCurrentProgress+1,
                                      totalProgress,
                                      TotalProgressRing.Progress);
                                });

                                _conversionParameters.CurrentStep = currentProgress;
                                _conversionParameters.TotalSteps = _convertedItems.Count;

                                converter.PerformConvertFile(item.Sourcefile,
                                    _conversionParameters,
                                    item.TempFilename);

                                // The retry pass applies only track gain; album gain for all files
                                // follows below.
                                if (item.ApplyGain && item.TrackGain)
                                {
                                    ConvertFile.ApplyTrackGain(item.TempFilename);
                                }
                            }
                            finally
                            {
                               lock (lockTarget)
                               {
                                  currentProgress++;
                                  doubleProgress = (double)currentProgress / (double)totalProgress;
                               }
                            }
                        }));
                    }

                    // Same first-item check as in performTask, applied to every temp file after
                    // both passes.
                    if (_convertedItems.Count > 0 && _convertedItems[0].ApplyGain && !_convertedItems[0].TrackGain)
                    {
                        var filelist = new List<string>();
                        foreach(var item in _convertedItems)
                        {
                            filelist.Add(item.TempFilename);
                        }
                        Dispatcher.Invoke(() => {
                            TotalMessageLabel.Text = TranslationHelper.GetString("NormalizingTracks", StringCasing.Normal);
                        });
                        ConvertFile.ApplyAlbumGain(filelist);
                    }

                    // Remove from library?
                    if (HeliumGlobal.Instance.ConvertToRemoveFromLibrary)
                    {
                        var tvb = ServiceLocator.Instance.TrackViewBusiness;
                        var removeList = new List<Models.Types.HeliumTrack>();

                        // Create the remove list
                        foreach (var item in _convertedItems)
                        {
                            removeList.Add(tvb.GetTrackById(item.DetailId));
                        }
                        // RemoveTracksEx is not awaited here, so the method continues without
                        // waiting for removal to finish.
                        tvb.RemoveTracksEx(removeList);
                    }
                }, _cancelTokenSource.Token);
                // Do not continue if operation was cancelled
                return !_cancelTokenSource.IsCancellationRequested;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
        }

      #endregion

      /// <summary>
      /// Signals the token shared with InternalConvertFile tasks and the converter; pending work is
      /// cancelled and performTask then returns false.
      /// </summary>
      private void CancelConvertButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
           _cancelTokenSource.Cancel();
        }

        /// <summary>
        /// Handles the RemoveFromLibrary checkbox so DeleteSourceFiles is enabled only while
        /// removal is chosen.
        /// </summary>
        private void UiCheckbox_OnChecked(object sender, RoutedEventArgs e)
        {
            updateDialogUi();
        }
    }
}
