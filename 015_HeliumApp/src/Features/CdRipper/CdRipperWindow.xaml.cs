using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Helium.Abstractions.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Features.CDRipperDownload;
using Helium.App.Features.Convert;
using Helium.App.Features.ReRipper;
using Helium.App.Features.ReRipper.Models;
using Helium.App.Features.TagDownloader;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.Core.Utils.Win.Convert;
using HeliumTrack = Helium.App.Models.Types.HeliumTrack;
using TelemetryConstants = Helium.App.Classes.TelemetryConstants;

namespace Helium.App.Features.CdRipper;

/// <summary>
/// The CD ripper (toolbar, key, start-up guide and album menu: MainVm.CdRipperCommand): the disc in the chosen drive
/// is read into the track list (AudioCdService: FreeDB, MusicBrainz, else the table of contents), its tags can be
/// downloaded (the CD-rip download wizard), and the checked tracks are ripped (ConvertFile) in the chosen format to the
/// names the tag-to-filename templates build, tagged, and added to the library.
/// </summary>
public partial class CdRipperWindow : ImBaseWindow, IProgressUpdater, ICancellation
{
    /// <summary>
    /// Drive speeds in KB/s as the CD engine takes them (1x = 176.4 KB/s); -1 lets the drive choose.
    /// </summary>
    private static readonly List<SpeedOption> SpeedOptions =
        new[] { 1, 2, 4, 8, 16, 24, 32, 48 }
            .Select(x => new SpeedOption($"{x}x", (int)Math.Round(176.4 * x)))
            .Prepend(new SpeedOption("Optimal", -1))
            .ToList();

    private const string InsertCdText = "Please insert a CD into CD device and close the tray.";

    private readonly IReRipperCdDevice _cdDevice;
    private readonly ConvertToVm _vm = new();
    private CancellationTokenSource _cancelTokenSource = new();
    private bool _cdDoorIsOpen;
    private int _currentTrack;
    private int _totalTracks;

    /// <summary>
    /// Opens the ripper (MainVm.CdRipperCommand).
    /// </summary>
    public static void RipCd()
    {
        new CdRipperWindow().ShowDialog();
    }

    public CdRipperWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        _cdDevice = ServiceLocator.Instance.Resolve<IReRipperCdDevice>();

        DriveLabel.Text = TranslationHelper.GetString("CdDrive");
        SpeedLabel.Text = TranslationHelper.GetString("Speed");
        OutputFolderLabel.Text = TranslationHelper.GetString("OutputFolder");
        RipButton.Content = TranslationHelper.GetString("Rip");

        TrackListControl.SetViewMode(TracklistViewMode.CdRipper);
        AlbumRsbPane.Populate(TrackListControl, true);

        // The last rip's format, folder, speed, retry and name templates are offered again.
        ConversionModeComboBox.ItemsSource = _vm.ConversionItems;
        ServiceLocator.Instance.EncoderSettings.LoadSettings(TalrofenHelpers.EncoderSettingsFile);
        _vm.SelectedConversionComboItem = _vm.ConversionItems.FirstOrDefault(x => (int)x.Mode == HeliumGlobal.Instance.CdRipEncodingMode)
                                          ?? _vm.ConversionItems[0];
        _vm.DestPath = HeliumGlobal.Instance.CdRipDestPath;
        SpeedComboBox.ItemsSource = SpeedOptions;
        SpeedComboBox.SelectedItem = SpeedOptions.FirstOrDefault(x => x.Value == HeliumGlobal.Instance.CdRipSpeed) ?? SpeedOptions[0];
        RetryCheckBox.IsChecked = HeliumGlobal.Instance.CdRipEnableRetry;
        FolderTemplateComboBox.ItemsSource = HeliumGlobal.Instance.CdRipperFolderTemplates ??= new List<string>();
        FolderTemplateComboBox.Text = HeliumGlobal.Instance.CdRipperFolderTemplates.FirstOrDefault() ?? string.Empty;
        TrackTemplateComboBox.ItemsSource = HeliumGlobal.Instance.CdRipperTrackTemplates ??= new List<string>();
        TrackTemplateComboBox.Text = HeliumGlobal.Instance.CdRipperDefaultFilenameFormat;

        AlbumPaneButton.IsChecked = HeliumGlobal.Instance.CdRipperAlbumPane;
        SetAlbumPaneVisibility();

        DataContext = _vm;
    }

    private System.Collections.ObjectModel.ObservableCollection<TagItem> Rows => TrackListControl.ViewModel.Tags;

    /// <summary>
    /// Lists the drives and reads the first one's disc; with no drive the window says so and nothing can be ripped.
    /// </summary>
    private void CdRipperWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);

        var devices = _cdDevice.GetCdDevices();
        if (devices.Count == 0)
        {
            DriveComboBox.IsEnabled = false;
            ReadCdButton.IsEnabled = false;
            DownloadButton.IsEnabled = false;
            StatusTextBlock.Text = TranslationHelper.GetString("NoCdDrivesFound");
            UpdateRipButton();
            return;
        }

        DriveComboBox.ItemsSource = devices;
        // Selecting the drive reads its disc (DriveComboBox_OnSelectionChanged).
        DriveComboBox.SelectedIndex = 0;

        _cdDevice.CdDoorState += CdDeviceOnCdDoorState;
        _cdDevice.StartStatePolling();
    }

    private async void DriveComboBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        if (DriveComboBox.SelectedIndex < 0)
        {
            return;
        }

        _cdDevice.SetSelectedDeviceIndex(DriveComboBox.SelectedIndex);
        await ReadDiscAsync();
    }

    private async void ReadCdButton_OnClick(object sender, RoutedEventArgs e)
    {
        await ReadDiscAsync();
    }

    /// <summary>
    /// The disc's tracks become the rows (all checked); with the option "download in ripper" the tag download follows.
    /// </summary>
    private async Task ReadDiscAsync()
    {
        Rows.Clear();
        UpdateRipButton();
        if (!_cdDevice.SelectedCdDeviceIndex.HasValue)
        {
            return;
        }

        if (!_cdDevice.IsReady())
        {
            StatusTextBlock.Text = InsertCdText;
            return;
        }

        BusyIndicator.IsBusy = true;
        StatusTextBlock.Text = string.Empty;
        var tags = await AudioCdService.PopulateFromAudioCd(_cdDevice.SelectedCdDeviceIndex.Value, UpdateRipButton);
        foreach (var tag in tags)
        {
            Rows.Add(tag);
        }

        BusyIndicator.IsBusy = false;
        AlbumRsbPane.PopulateFromViewModel();
        UpdateRipButton();

        if (Rows.Count > 0 && HeliumGlobal.Instance.DirectDownloadInRipper)
        {
            DownloadTags();
        }
    }

    /// <summary>
    /// The disc is read again when the tray closes; an opened tray empties the list. Raised on the polling thread.
    /// </summary>
    private void CdDeviceOnCdDoorState(object? sender, CdDoorEventArgs e)
    {
        var wasOpen = _cdDoorIsOpen;
        _cdDoorIsOpen = e.State == CdDoorState.Open;
        if (_cdDoorIsOpen && !wasOpen)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                Rows.Clear();
                UpdateRipButton();
                StatusTextBlock.Text = InsertCdText;
            });
        }
        else if (!_cdDoorIsOpen && wasOpen)
        {
            GeneralAppHelpers.InvokeOnUiThread(async () => await ReadDiscAsync());
        }
    }

    private void DownloadButton_OnClick(object sender, RoutedEventArgs e)
    {
        DownloadTags();
    }

    /// <summary>
    /// The CD-rip download wizard fills the rows (and their front cover) from the chosen release.
    /// </summary>
    private void DownloadTags()
    {
        if (Rows.Count == 0)
        {
            return;
        }

        var (result, image) = CdRipperDownloadWindow.InvokeCdRipDownloader(TrackListControl.ViewModel,
            TagDownloaderSource.Discogs, string.Empty, 0, true, Rows.Count, 0, false);
        if (!result)
        {
            return;
        }

        AlbumRsbPane.PopulateFromViewModel();
        // A picture named "no-album.jpg" is the services' placeholder and is not the album's cover.
        if (!string.IsNullOrEmpty(image) && !image.EndsWith("no-album.jpg", StringComparison.CurrentCultureIgnoreCase))
        {
            TrackListControl.ViewModel.SelectedPicture = image;
        }
        UpdateRipButton();
    }

    private void UpdateRipButton()
    {
        RipButton.IsEnabled = _cdDevice.SelectedCdDeviceIndex.HasValue && Rows.Any(x => x.IsSelected);
    }

    private async void RipButton_OnClick(object sender, RoutedEventArgs e)
    {
        var rows = Rows.Where(x => x.IsSelected).ToList();
        if (rows.Count == 0 || !_cdDevice.SelectedCdDeviceIndex.HasValue)
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("SelectTracksToRip"), "");
            return;
        }

        if (string.IsNullOrEmpty(_vm.DestPath))
        {
            _vm.BrowseCommand.Execute(null);
            if (string.IsNullOrEmpty(_vm.DestPath))
            {
                return;
            }
        }

        var mode = _vm.SelectedConversionComboItem.Mode;
        var speed = (SpeedComboBox.SelectedItem as SpeedOption ?? SpeedOptions[0]).Value;
        var folderTemplate = FolderTemplateComboBox.Text?.Trim() ?? string.Empty;
        var trackTemplate = string.IsNullOrWhiteSpace(TrackTemplateComboBox.Text)
            ? HeliumGlobal.Instance.CdRipperDefaultFilenameFormat
            : TrackTemplateComboBox.Text.Trim();

        HeliumGlobal.Instance.CdRipEncodingMode = (int)mode;
        HeliumGlobal.Instance.CdRipDestPath = _vm.DestPath;
        HeliumGlobal.Instance.CdRipSpeed = speed;
        HeliumGlobal.Instance.CdRipEnableRetry = RetryCheckBox.IsChecked ?? false;
        HeliumGlobal.Instance.CdRipperDefaultFilenameFormat = trackTemplate;
        RememberTemplate(HeliumGlobal.Instance.CdRipperFolderTemplates, folderTemplate);
        RememberTemplate(HeliumGlobal.Instance.CdRipperTrackTemplates, trackTemplate);

        // The album pane's and the picture's values are in the rows before their names and tags are made.
        AlbumRsbPane.StoreContents();
        await TrackListControl.ViewModel.StorePicture();

        var template = string.IsNullOrEmpty(folderTemplate) ? trackTemplate : folderTemplate + "\\" + trackTemplate;
        var extension = ConvertHelpers.FileExt(mode);
        var jobs = rows.Select(row => (Track: row.Row + 1, Row: row, Filename: BuildFilename(row, template, extension))).ToList();

        var parameters = new ConversionParameters
        {
            ConversionMode = mode,
            RipMode = true,
            CdRetry = HeliumGlobal.Instance.CdRipEnableRetry,
            CdRipSpeed = speed,
            TotalSteps = jobs.Count
        };
        var drive = _cdDevice.SelectedCdDeviceIndex.Value;

        _cancelTokenSource = new CancellationTokenSource();
        _totalTracks = jobs.Count;
        CanClose = false;
        MainGrid.Visibility = Visibility.Collapsed;
        ProgressGrid.Visibility = Visibility.Visible;

        var ripped = new List<string>();
        await Task.Run(() => RipTracks(drive, jobs, parameters, ripped));

        MainGrid.Visibility = Visibility.Visible;
        ProgressGrid.Visibility = Visibility.Collapsed;
        CanClose = true;

        if (ripped.Count > 0)
        {
            GeneralAppHelpers.GeneralAddToDbDirect(ripped);
        }

        if (MessageBoxWindow.ShowMessageQuery(TranslationHelper.GetString("RipAnotherCdConfirm"), TranslationHelper.GetString("CdRipper"),
                MessageBoxButton.YesNo) == MessageBoxResult.Yes)
        {
            // The next disc is read when the tray closes again (CdDeviceOnCdDoorState).
            Rows.Clear();
            UpdateRipButton();
            StatusTextBlock.Text = InsertCdText;
        }
        else
        {
            Close();
        }
    }

    /// <summary>
    /// The tag-to-filename template applied to the row's tags, in the output folder, with the format's extension.
    /// </summary>
    private string BuildFilename(TagItem row, string template, string extension)
    {
        var track = new HeliumTrack { Path = _vm.DestPath, Filename = $"{row.Row + 1}{extension}" };
        CdRipperDownloadHelpers.MapToHeliumTrack(row, track);
        return ServiceLocator.Instance.TagToString.ApplyFilenameTemplate(track, template, true);
    }

    private static void RememberTemplate(List<string> templates, string template)
    {
        if (string.IsNullOrEmpty(template))
        {
            return;
        }

        templates.Remove(template);
        templates.Insert(0, template);
    }

    /// <summary>
    /// Rips each track to a temporary file, writes the row's tags into it and moves it to its name. Runs off the UI
    /// thread; a cancel stops after the track being ripped.
    /// </summary>
    private void RipTracks(int drive, List<(int Track, TagItem Row, string Filename)> jobs, ConversionParameters parameters,
        List<string> ripped)
    {
        var log = ServiceLocator.Instance.Log;
        var converter = ServiceLocator.Instance.Resolve<IConvertFile>();
        converter.ProgressUpdater = this;
        converter.Cancellation = this;

        for (var i = 0; i < jobs.Count; i++)
        {
            if (_cancelTokenSource.IsCancellationRequested)
            {
                break;
            }

            var (track, row, filename) = jobs[i];
            _currentTrack = i + 1;
            parameters.CurrentStep = i + 1;
            try
            {
                var (isError, errorMessage) = converter.PerformRipFileByTrackNumber(drive, track, filename, parameters);
                if (isError || !File.Exists(converter.TempFilename))
                {
                    log.Warning($"CdRipper: track {track} not ripped: {errorMessage}");
                    continue;
                }
            }
            catch (OperationCanceledException)
            {
                if (File.Exists(converter.TempFilename))
                {
                    File.Delete(converter.TempFilename);
                }
                break;
            }

            try
            {
                WriteTags(row, converter.TempFilename);
            }
            catch (Exception ex)
            {
                // The file is kept without its tags.
                log.Error($"CdRipper: tags of track {track}: {ex.Message}");
            }

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filename)!);
                File.Move(converter.TempFilename, filename, true);
                ripped.Add(filename);
            }
            catch
            {
                var pars = new Dictionary<string, string> { { "Filename", filename } };
                ServiceLocator.Instance.ImTelemetryClient.TrackEvent(TelemetryConstants.CdRipper.IllegalPath, pars);
                log.Warning("CdRipper: could not write " + filename);
            }
        }
    }

    /// <summary>
    /// The row's fields go into tag cache files (as the tag editor writes them), which are then written into the file.
    /// </summary>
    private static void WriteTags(TagItem row, string filename)
    {
        var tempPath = ServiceLocator.Instance.Resolve<IApplicationPaths>().TempPath;
        var id32 = Path.Combine(tempPath, $"{Guid.NewGuid()}.id32");
        var id31 = Path.Combine(tempPath, $"{Guid.NewGuid()}.id31");

        var tags = AudioFileFactory.GetInstance(false);
        TagEditorVm.ToAudioFile(row, tags);
        tags.SaveId3V2CacheAsFile(id32, true);
        tags.CopyToId3V1();
        tags.SaveId3V1CacheAsFile(id31, true);

        var audioFile = AudioFileFactory.GetInstance(false);
        audioFile.LoadFile(filename, false);
        audioFile.WriteTagsToFile(filename, id32, id31, string.Empty, false);

        File.Delete(id31);
        File.Delete(id32);
    }

    private void CancelRipButton_OnClick(object sender, RoutedEventArgs e)
    {
        _cancelTokenSource.Cancel();
    }

    public CancellationToken GetCancellationToken => _cancelTokenSource.Token;

    /// <summary>
    /// The converter reports per track through UpdateUiMultipleSteps.
    /// </summary>
    public void UpdateUi(int value)
    {
        UpdateUiMultipleSteps(value, _totalTracks, _currentTrack);
    }

    public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            ProgressRing.UpdateProgress(value, 100);
            TotalProgressRing.UpdateProgress(_currentTrack, _totalTracks);
            TotalMessageLabel.Text = $"{TranslationHelper.GetString("RippingTrack")} {_currentTrack}/{_totalTracks} ({value}%)";
        });
    }

    private void AlbumPaneButton_OnClick(object sender, RoutedEventArgs e)
    {
        HeliumGlobal.Instance.CdRipperAlbumPane = AlbumPaneButton.IsChecked ?? false;
        SetAlbumPaneVisibility();
    }

    private void SetAlbumPaneVisibility()
    {
        var visible = HeliumGlobal.Instance.CdRipperAlbumPane;
        AlbumPane.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        AlbumPaneCd.Width = visible ? new GridLength(256) : new GridLength(0);
    }

    /// <summary>
    /// The ripper's own album-pane template (albumpaneripper.json).
    /// </summary>
    private void EditAlbumFields_OnClick(object sender, RoutedEventArgs e)
    {
        if (!AlbumRsbPane.EditTemplate(true))
        {
            return;
        }

        AlbumRsbPane.Populate(TrackListControl, true);
        AlbumRsbPane.PopulateFromViewModel();
    }

    private void SelectColumns_OnClick(object sender, RoutedEventArgs e)
    {
        TrackListControl.SelectColumns();
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void CdRipperWindow_OnClosed(object? sender, WindowClosedEventArgs e)
    {
        _cdDevice.CdDoorState -= CdDeviceOnCdDoorState;
        _cdDevice.StopStatePolling();
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }
}
