/*
 * Runs a batch audio conversion dialog: it restores the last-used options from HeliumGlobal, and
 * on OK it saves them back and turns each selected file into a ConvertItem with a final
 * destination path, a GUID-named temp file and gain flags. All items are then converted at the
 * same time into the temp folder, with optional album gain over the whole batch, and their tracks
 * may be removed from the library. PostFixConvertedFilesAsync then copies the tags and the temp
 * files to their destinations, applying the conflict mode a second time, and can delete the
 * sources. Progress counters are shared across the worker tasks and guarded by _lockTarget, while
 * every UI change is marshalled through InvokeOnUiThread.
 */
namespace Helium.App.Features.Convert;

using Abstractions.Interfaces;
using Abstractions.Types;

using Business;
using Business.Interfaces;

using Classes;

using Core.Utils;
using Core.Utils.Win.Convert;

using Dal;

using Dialogs;

using Helpers;

using Helium.Abstractions.Types;

using Infrastructure.Bootstrapper;

using Models;
using Models.Helpers;
using Models.Types;

using Telerik.Windows.Controls;

using Types;

using System.Windows;

using UserControls;

using CheckBox = System.Windows.Controls.CheckBox;
using RadButton = Telerik.Windows.Controls.RadButton;
using RadioButton = System.Windows.Controls.RadioButton;
using TextBox = System.Windows.Controls.TextBox;

public partial class ConvertToDialog : ImBaseWindow, IProgressUpdater, ICancellation
{
    private readonly IEncoderSettings _encoderSettings;

    private readonly IImLog _log;

    private readonly IFromGenerator _fromGenerator;

    private readonly IConnectionProps _connectionProps;

    private readonly IUserVariables _userVariables;

    private readonly ITrackViewBusiness _trackViewBusiness;

    private readonly IImTelemetryClient _imTelemetryClient;

    /// <summary>
    /// Holds the mode, split flag and step count, shared by building the batch, converting each
    /// file and deciding whether tags are written as MP3.
    /// </summary>
    private readonly ConversionParameters _conversionParameters = new();

    /// <summary>
    /// The batch built on OK; each item keeps its source, temp and destination paths, so
    /// conversion, post-processing and temp cleanup all walk this same list.
    /// </summary>
    private readonly List<ConvertItem> _convertedItems = new();

    private readonly ConvertToVm _vm = new ConvertToVm();

    /// <summary>
    /// Count of finished conversions; worker tasks change it under _lockTarget, and with
    /// _totalProgress it drives the progress ring.
    /// </summary>
    private int _currentProgress;

    private int _totalProgress;

    private double _doubleProgress;

    /// <summary>
    /// Destination paths that were copied and were not among the paths returned by
    /// GetAllFilesAsync, so callers can treat them as new to the library.
    /// </summary>
    public List<string> NewFiles = new List<string>();

    private CancellationTokenSource _cancelTokenSource;

    private Models.Helpers.IMFileList _fileList;

    /// <summary>
    /// Serialises the increment and ratio update of the progress counters across the concurrently
    /// running conversion tasks.
    /// </summary>
    private readonly object _lockTarget = new object();

    public ConvertToDialog()
    {
        InitializeComponent();
        Owner = System.Windows.Application.Current.MainWindow;
        ConversionModeComboBox.ItemsSource = _vm.ConversionItems;
        _encoderSettings = ServiceLocator.Instance.EncoderSettings;
        _log = ServiceLocator.Instance.Log;
        _userVariables = ServiceLocator.Instance.Resolve<IUserVariables>();
        _fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
        _connectionProps = ServiceLocator.Instance.Resolve<IConnectionProps>();
        _trackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        _imTelemetryClient = ServiceLocator.Instance.ImTelemetryClient;
        // Restores the previously saved mode by its int value and falls back to the first entry if
        // that value matches no item.
        var currentConversionMode = _vm.ConversionItems.FirstOrDefault(x => (int)x.Mode == HeliumGlobal.Instance.ConvertToEncodingMode);
        currentConversionMode ??= _vm.ConversionItems[0];
        _vm.AddToLibrary = HeliumGlobal.Instance.ConvertToAddToDatabase;
        _vm.OutputToSameFolder = HeliumGlobal.Instance.ConvertToOutputToSamePath;
        CheckBoxSameDir.IsChecked = HeliumGlobal.Instance.ConvertToOutputToSamePath;
        RemoveFromLibrary.IsChecked = HeliumGlobal.Instance.ConvertToRemoveFromLibrary;
        DeleteSourceFiles.IsChecked = HeliumGlobal.Instance.ConvertToDeleteSourceFiles;
        _encoderSettings.LoadSettings(TalrofenHelpers.EncoderSettingsFile);
        _vm.DestPath = HeliumGlobal.Instance.ConvertToDestPath;
        // A stored value outside the three modes leaves no radio button checked; OK then treats
        // that as Overwrite.
        switch ((ConvertConflictMode)HeliumGlobal.Instance.ConvertToConvertConflictMode)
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
        _vm.SelectedConversionComboItem = currentConversionMode;
        // Runs before DataContext is set so the delete-sources box starts enabled or disabled to
        // match the restored remove-from-library state.
        UpdateDialogUi();
        DataContext = _vm;
    }

    /// <summary>
    /// Lets the caller read the add-to-library choice after the dialog closes.
    /// </summary>
    public bool AddToLibrary => _vm.AddToLibrary;

    public Models.Helpers.IMFileList FileList
    {
        get => _fileList;
        set
        {
            _fileList = value;
            // The value must not be null, because the setter reads its FileList count at once to
            // fill in the summary.
            SummaryTb.Text = string.Format(TranslationHelper.GetString("XFilesSelected"), _fileList.FileList.Count);
        }
    }

    /// <summary>
    /// Valid only after OK creates the token source; the converter reads it through ICancellation.
    /// </summary>
    public CancellationToken GetCancellationToken => _cancelTokenSource.Token;

    public void UpdateUi(int value)
    {
    }

    public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0)
    {
    }

    private void UpdateDialogUi()
    {
        // Deleting source files can only be chosen while remove-from-library is checked;
        // PostFixConvertedFilesAsync also needs both flags before it deletes anything.
        DeleteSourceFiles.IsEnabled = RemoveFromLibrary.IsChecked.GetValueOrDefault(false);
    }

    private void UpdateCheckedState(bool isChecked)
    {
        _vm.OutputToSameFolder = isChecked;
        // The destination text box is used only when output does not go next to the source.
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

    private async void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Reloads encoder settings so the per-mode normalization flags below reflect the settings
        // file as it is now.
        _encoderSettings.LoadSettings(TalrofenHelpers.EncoderSettingsFile);
        HeliumGlobal.Instance.ConvertToEncodingMode = (int)_vm.SelectedConversionComboItem.Mode;
        HeliumGlobal.Instance.ConvertToAddToDatabase = _vm.AddToLibrary;
        HeliumGlobal.Instance.ConvertToOutputToSamePath = _vm.OutputToSameFolder;
        HeliumGlobal.Instance.ConvertToDeleteSourceFiles = DeleteSourceFiles.IsChecked.GetValueOrDefault(false);
        HeliumGlobal.Instance.ConvertToRemoveFromLibrary = RemoveFromLibrary.IsChecked.GetValueOrDefault(false);
        // Default used when none of the three radio buttons is checked.
        var conflictMode = ConvertConflictMode.Overwrite;
        if (CFOverwrite.IsChecked.GetValueOrDefault(false))
        {
            conflictMode = ConvertConflictMode.Overwrite;
        }
        else if (CFSkipConversion.IsChecked.GetValueOrDefault(false))
        {
            conflictMode = ConvertConflictMode.Skip;
        }
        else if (CFAppendNumber.IsChecked.GetValueOrDefault(false))
        {
            conflictMode = ConvertConflictMode.AppendNumber;
        }
        HeliumGlobal.Instance.ConvertToConvertConflictMode = (int)conflictMode;
        HeliumGlobal.Instance.ConvertToDestPath = _vm.DestPath;
        // Swaps the options grid for the progress grid before the long-running work begins.
        MainGrid.Visibility = Visibility.Hidden;
        ProgressGrid.Visibility = Visibility.Visible;
        _conversionParameters.ConversionMode = _vm.SelectedConversionComboItem.Mode;
        _conversionParameters.SplitMode = false;
        try
        {
            _convertedItems.Clear();
            // Expands user variables in the typed destination once; every item in the batch uses
            // the same parsed folder.
            var parsedDestPath = _userVariables.ApplyVariables(TextBoxDestPath.Text);
            foreach (var item in FileList.FileList)
            {
                var performItem = true;
                // ConvertFile derives the output name from the source path and the chosen mode; by
                // default it stays in the source folder.
                var destinationFilename = ConvertFile.GetNewFilename(item.Filename, _conversionParameters);
                if (!_vm.OutputToSameFolder)
                {
                    // Keeps only the file name and moves it into the parsed destination folder.
                    destinationFilename = FileSystemHelper.IncludeTrailingBackslash(parsedDestPath) + Path.GetFileName(destinationFilename);
                }
                // First conflict check, made before converting: Skip leaves the file out of the
                // batch, AppendNumber picks a free numbered name, and Overwrite keeps the name.
                if (File.Exists(destinationFilename))
                {
                    if (conflictMode == ConvertConflictMode.Skip)
                    {
                        performItem = false;
                    }
                    else if (conflictMode == ConvertConflictMode.AppendNumber)
                    {
                        destinationFilename = Helium.Core.Utils.FileSystemHelper.GenerateUniqueFilenameWithNumber(destinationFilename);
                    }
                }
                if (performItem)
                {
                    // Each temp name is a fresh GUID plus the mode's extension, so concurrent
                    // conversions never write to the same temp file.
                    var tempDstFilename = $"{Guid.NewGuid()}{ConvertHelpers.FileExt(_conversionParameters.ConversionMode)}";
                    tempDstFilename = Path.Combine(HeliumGlobal.Instance.TempPath, tempDstFilename);
                    var convertItem = ServiceLocator.Instance.Resolve<ConvertItem>();
                    convertItem.DestinationFilename = destinationFilename;
                    convertItem.Sourcefile = item.Filename;
                    convertItem.TempFilename = tempDstFilename;
                    convertItem.DetailId = item.DatabaseId;
                    // FLAC always uses track gain when normalization is on; modes not listed here
                    // keep whatever gain flags the resolved ConvertItem starts with.
                    switch (_conversionParameters.ConversionMode)
                    {
                        case ConversionModes.MP3:
                            convertItem.ApplyGain = _encoderSettings.Mp3UseNormalize;
                            convertItem.TrackGain = _encoderSettings.Mp3TrackNormalization;
                            break;
                        case ConversionModes.FLAC:
                            convertItem.ApplyGain = _encoderSettings.FlacUseNormalize;
                            convertItem.TrackGain = true;
                            break;
                        case ConversionModes.Ogg:
                            convertItem.ApplyGain = _encoderSettings.OggUseNormalize;
                            convertItem.TrackGain = _encoderSettings.OggTrackNormalization;
                            break;
                        case ConversionModes.WavPack:
                            convertItem.ApplyGain = _encoderSettings.WavPackUseNormalize;
                            convertItem.TrackGain = _encoderSettings.WavPackTrackNormalization;
                            break;
                    }
                    _convertedItems.Add(convertItem);
                }
            }
            _conversionParameters.TotalSteps = _convertedItems.Count;
            _cancelTokenSource = new CancellationTokenSource();
            // A false result means the batch was cancelled; the post-processing is skipped and the
            // dialog closes with false.
            var taskResult = await PerformTaskConvertFiles();
            if (taskResult)
            {
                await PostFixConvertedFilesAsync();
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
            Close();
        }
        catch (Exception ex)
        {
            // Any failure while building or converting is shown as an error box; the dialog is not
            // closed on this path.
            GeneralAppHelpers.InvokeOnUiThread(() => MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex));
        }
    }

    private async Task PostFixConvertedFilesAsync()
    {
        _log.Info("** POSTFIX CONVERTED FILES");
        foreach (var item in _convertedItems)
        {
            _log.Info("Will convert: " + item.Sourcefile + ", tmp: " + item.TempFilename);
            // Tags are copied from source to temp before the copy; the MP3 flag is passed for MP3
            // output only.
            if (File.Exists(item.TempFilename))
            {
                TagTranscoder.TranscodeTags(item.Sourcefile, item.TempFilename, _conversionParameters.ConversionMode == ConversionModes.MP3, false, false);
            }
            else
            {
                _log.Warning("File does not exists: " + item.TempFilename);
            }
        }

        // Gets the known file paths once, so each copied destination can be tested against them
        // when filling NewFiles.
        var sourceDirectories = await GeneralBusiness.GeneralBusinessFactory(_connectionProps, _log, _fromGenerator).GetAllFilesAsync();
        // Reads the conflict mode saved on OK rather than the radio buttons.
        var conflictMode = (ConvertConflictMode)HeliumGlobal.Instance.ConvertToConvertConflictMode;
        var copiedItems = new List<ConvertItem>();
        foreach (var item in _convertedItems)
        {
            if (File.Exists(item.TempFilename))
            {
                var dstFileItem = string.Empty;
                try
                {
                    var skip = false;
                    dstFileItem = item.DestinationFilename;
                    // Second conflict check at copy time, since a destination may have appeared
                    // while the conversion ran.
                    if (File.Exists(dstFileItem))
                    {
                        if (conflictMode == ConvertConflictMode.Skip)
                        {
                            skip = true;
                        }
                        else if (conflictMode == ConvertConflictMode.AppendNumber)
                        {
                            // Append "Copy of (x)" to the destination filename
                            var foldername = Path.GetDirectoryName(dstFileItem);
                            var filenameOnly = Path.GetFileName(dstFileItem);
                            var filename = Path.GetFileName(dstFileItem);
                            var newFilename = dstFileItem;
                            var appendCount = 0;
                            // Tries "Copy of name", then "Copy of (1) name", "Copy of (2) name"
                            // and so on; for example, if "a.mp3" and "Copy of a.mp3" exist, the
                            // result is "Copy of (1) a.mp3".
                            while (File.Exists(newFilename))
                            {
                                if (appendCount == 0)
                                {
                                    filename = "Copy of " + filenameOnly;
                                }
                                else
                                {
                                    filename = $"Copy of ({appendCount}) " + filenameOnly;
                                }
                                newFilename = Path.Combine(foldername, filename);
                                appendCount++;
                            }
                            dstFileItem = newFilename;
                        }
                    }
                    if (!skip)
                    {
                        // Overwriting is allowed only in Overwrite mode; in the other modes an
                        // existing target throws and is logged in the catch below.
                        File.Copy(item.TempFilename, dstFileItem, conflictMode == ConvertConflictMode.Overwrite);
                        // Only successfully copied items become candidates for deleting their
                        // source file.
                        copiedItems.Add(item);
                        if (File.Exists(dstFileItem) && !sourceDirectories.Contains(dstFileItem))
                        {
                            NewFiles.Add(dstFileItem);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed copy is logged and sent as a telemetry event with the destination
                    // name, and the loop carries on with the next item.
                    _log.Warning("Could not copy: " + item.TempFilename + " to " + dstFileItem + ": " + ex.Message);
                    var pars = new Dictionary<string, string>
                    {
                        ["Filename"] = dstFileItem
                    };
                    _imTelemetryClient.TrackEvent("CdRipper_IllegalPath", pars);
                }
            }
        }
        // Sources are deleted only when both options are set, and only for items whose converted
        // file was copied.
        if (HeliumGlobal.Instance.ConvertToRemoveFromLibrary && HeliumGlobal.Instance.ConvertToDeleteSourceFiles)
        {
            foreach (var item in copiedItems)
            {
                try
                {
                    File.Delete(item.Sourcefile);
                }
                catch (Exception ex)
                {
                    // A failed delete is logged and the remaining deletions still run.
                    _log.Warning("Could not delete: " + item.Sourcefile + ": " + ex.Message);
                }
            }
        }
    }

    /// <summary>
    /// Removes the batch's temp files; an IOException on one file is ignored and the loop moves on,
    /// but any other exception propagates.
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
                }
                catch (IOException)
                {
                }
            }
        }
    }

    private async Task InternalConvertFile(ConvertFile converter, ConvertItem item)
    {
        // Each call runs on the thread pool, so Task.WhenAll in PerformTaskConvertFiles converts
        // every item at the same time with one shared converter.
        await Task.Run(() =>
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                // Updates the ring before converting; for example, with 4 items and 1 finished,
                // 1/4 = 0.25 shows 25% and the label "2/4".
                _doubleProgress = (double)_currentProgress / _totalProgress;
                if (TotalProgressRing.Visibility != Visibility.Visible) TotalProgressRing.Visibility = Visibility.Visible;
                TotalProgressRing.Progress = (int)(_doubleProgress * 100);
                TotalMessageLabel.Text = $"{TranslationHelper.GetString("ConvertingFile")} {_currentProgress + 1}/{_totalProgress} ({TotalProgressRing.Progress}%)";
            });
            _conversionParameters.TotalSteps = _convertedItems.Count;
            converter.PerformConvertFile(item.Sourcefile, _conversionParameters, item.TempFilename);
            _log.Info("Conversion done: " + item.Sourcefile + ", tmp:" + item.TempFilename);
            // Gain is applied per temp file as soon as its conversion finishes, track or album
            // gain depending on the item's flags.
            if (item.ApplyGain)
            {
                if (item.TrackGain)
                {
                    ConvertFile.ApplyTrackGain(item.TempFilename, CustomGainSettings.Instance, _log);
                }
                else
                {
                    ConvertFile.ApplyAlbumGain(item.TempFilename, CustomGainSettings.Instance, _log);
                }
            }
            // The increment and ratio are computed under the lock so that concurrent completions
            // do not lose a count.
            lock (_lockTarget)
            {
                _currentProgress++;
                _doubleProgress = (double)_currentProgress / _totalProgress;
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    if (TotalProgressRing.Visibility != Visibility.Visible) TotalProgressRing.Visibility = Visibility.Visible;
                    TotalProgressRing.Progress = (int)(_doubleProgress * 100);
                    TotalMessageLabel.Text = $"{TranslationHelper.GetString("ConvertingFile")} {_currentProgress + 1}/{_totalProgress} ({TotalProgressRing.Progress}%)";
                });
            }
        }, _cancelTokenSource.Token);
    }

    private async Task<bool> PerformTaskConvertFiles()
    {
        _currentProgress = 0;
        _doubleProgress = 0;
        _totalProgress = _convertedItems.Count;
        var converter = ServiceLocator.Instance.Resolve<ConvertFile>();
        // The dialog itself gives the converter its cancellation token, and per-file progress is
        // turned off because the ring is driven from here.
        converter.Cancellation = this;
        converter.ProgressUpdater = null;
        try
        {
            // Waits for every conversion; a cancellation surfaces as OperationCanceledException
            // and is turned into false below.
            await Task.WhenAll(_convertedItems.Select(item => InternalConvertFile(converter, item)));
            // Gain flags come from the mode, so the first item stands for the whole batch; album
            // gain is then run over all the temp files together.
            if (_convertedItems.Count > 0 && _convertedItems[0].ApplyGain && !_convertedItems[0].TrackGain)
            {
                var list = new List<string>();
                foreach (var item in _convertedItems)
                {
                    list.Add(item.TempFilename);
                }
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    TotalMessageLabel.Text = TranslationHelper.GetString("NormalizingTracks");
                });
                ConvertFile.ApplyAlbumGain(list, CustomGainSettings.Instance, _log);
            }
            // Library tracks are removed before PostFixConvertedFilesAsync copies anything, for
            // every item in the batch, using each item's DetailId.
            if (HeliumGlobal.Instance.ConvertToRemoveFromLibrary)
            {
                var tracksToDelete = new List<HeliumTrack>();
                foreach (var convertItem in _convertedItems)
                {
                    tracksToDelete.Add(_trackViewBusiness.GetTrackById(convertItem.DetailId));
                }
                try
                {
                    if (tracksToDelete?.Count > 0)
                    {
                        await _trackViewBusiness.RemoveTracksEx(tracksToDelete, null);
                    }
                }
                catch (Exception e)
                {
                    // A failure to remove tracks is only logged, and the conversion still counts
                    // as successful.
                    _log.Warning("Error in convertto: " + e.Message);
                }
            }

            return true;
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }

    private void CancelConvertButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Signals the token read by the conversion tasks and by the converter through
        // ICancellation.
        _cancelTokenSource.Cancel();
    }

    private void UiCheckbox_OnChecked(object sender, RoutedEventArgs e)
    {
        // Re-evaluates the enabled state of the delete-sources box whenever a linked checkbox
        // changes.
        UpdateDialogUi();
    }
}
