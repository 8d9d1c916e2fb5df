/*
 * Computes loudness gain for a set of audio files and stores the results, with a dialog that shows
 * progress. Starting is triggered by the OK button, or on load when DirectMode is set. Either path
 * hides the options grid, shows the progress grid, creates a fresh cancellation source and records
 * the selected gain mode before calling PerformTask, then closes the dialog. PerformTask computes
 * gains on a background task, then updates the database and track cache for each file. FileList
 * must be assigned before either start path runs.
 */
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.Core.Utils.Win.Convert;
using ZalreLia;

namespace Helium.App.Dialogs;

/// <summary>
///     Interaction logic for NormalizationDialog.xaml
/// </summary>
public partial class NormalizationDialog
{
    /// <summary>
    /// Shared logger from the service locator, passed into every gain computation call.
    /// </summary>
    private readonly IImLog _log = Infrastructure.Bootstrapper.ServiceLocator.Instance.Log;
    /// <summary>
    /// Created anew on each start; PerformTask reads its token, so it must be set before
    /// PerformTask runs.
    /// </summary>
    private CancellationTokenSource? _cancelTokenSource;
    /// <summary>
    /// Captured from the track radio button at start so the background task reads a plain field
    /// rather than the control.
    /// </summary>
    private bool _useTrackGain;

    /// <summary>
    ///     Gets or sets a value indicating whether direct mode is enabled.
    /// </summary>
    public bool DirectMode { get; set; }

    /// <summary>
    ///     Initializes a new instance of the <see cref="NormalizationDialog" /> class.
    /// </summary>
    public NormalizationDialog()
    {
        InitializeComponent();
        // Makes the main application window the owner of this dialog.
        Owner = Application.Current.MainWindow;
    }

    /// <summary>
    ///     Gets or sets the file list.
    /// </summary>
    /// <value>
    ///     The file list.
    /// </value>
    public IMFileList FileList { get; set; }

    private async Task StartNormalization()
    {
        MainGrid.Visibility = Visibility.Collapsed;
        ProgressGrid.Visibility = Visibility.Visible;
        _cancelTokenSource = new CancellationTokenSource();
        // An unset radio button (null) counts as unchecked, which selects album gain.
        _useTrackGain = TrackRb.IsChecked ?? false;

        await PerformTask();
        Close();
    }

    private async void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        MainGrid.Visibility = Visibility.Collapsed;
        ProgressGrid.Visibility = Visibility.Visible;
        _cancelTokenSource = new CancellationTokenSource();
        _useTrackGain = TrackRb.IsChecked ?? false;

        await PerformTask();
        Close();
    }

    /// <summary>
    /// Returns false when an OperationCanceledException escapes, otherwise true after both phases
    /// finish.
    /// </summary>
    private async Task<bool> PerformTask()
    {
        try
        {
            var count = 0;
            // A single audio file instance is reused to read back the gains of every file in the
            // second phase.
            var af = AudioFileFactory.GetInstance();

            await Task.Run(() =>
            {
                var hasMultiplePaths = false;
                var paths = new List<string>();

                foreach (var item in FileList.FileList)
                {
                    // Directories are lowercased, so paths differing only in case count once; a
                    // null directory is not added.
                    var directory = Path.GetDirectoryName(item.Filename)?.ToLowerInvariant();
                    if (directory != null && !paths.Contains(directory))
                        paths.Add(directory);
                }

                // True only when exactly one distinct directory was found; with album mode, all
                // files then get one album gain computed together.
                hasMultiplePaths = paths.Count == 1;

                //Only compute album gain when the option is enabled!
                if (!_useTrackGain && hasMultiplePaths)
                {
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        TotalMessageLabel.Text = string.Format(TranslationHelper.GetString("CalculatingAlbumGainForFiles"), FileList.FileList.Count);
                        ProgressRing.IsIndeterminate = true;
                    });

                    ConvertFile.ApplyAlbumGain(FileList.Files, CustomGainSettings.Instance, _log);
                }
                else
                {
                    // Per-file pass: each existing file gets track gain, or in album mode its own
                    // album gain.
                    foreach (var item in FileList.FileList)
                    {
                        if (File.Exists(item.Filename))
                        {
                            // Throws OperationCanceledException, which the outer catch turns into
                            // a false result.
                            _cancelTokenSource.Token.ThrowIfCancellationRequested();

                            GeneralAppHelpers.InvokeOnUiThread(() =>
                            {
                                // Shows a one-based position: with three files and count 0, the
                                // label reads "1/3" and progress is (0, 3).
                                TotalMessageLabel.Text = $"{TranslationHelper.GetString("CalculatingGainForFile")} {count + 1}/{FileList.FileList.Count}";
                                ProgressRing.UpdateProgress(count, FileList.FileList.Count);
                            });

                            //If only track gain should be calculated
                            if (_useTrackGain)
                            {
                                ConvertFile.ApplyTrackGain(item.Filename, CustomGainSettings.Instance, _log);
                            }
                            else
                            {
                                //Compute the album gain for every file seperatly
                                ConvertFile.ApplyAlbumGain(item.Filename, CustomGainSettings.Instance, _log);
                            }
                        }

                        // Incremented for missing files too, so the label tracks the position in
                        // the whole list.
                        count++;
                    }
                }

                //Transcode MP3 to have the custom ReplayGainTags
                try
                {
                    // MP3 tags are rewritten in place only when no custom tool is configured;
                    // other extensions and missing files are skipped.
                    if (!CustomGainSettings.Instance.HasCustomTool)
                    {
                        foreach (var fileItem in FileList.FileList)
                        {
                            //MP3
                            if (Path.GetExtension(fileItem.Filename).ToLowerInvariant() == ".mp3" && File.Exists(fileItem.Filename))
                            {
                                TagTranscoder.TranscodeTags(fileItem.Filename, fileItem.Filename);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Transcoding errors are shown to the user but do not stop the database update
                    // below.
                    GeneralAppHelpers.InvokeOnUiThread(() =>
                    {
                        MessageBoxWindow.ShowErrorMessage("NormalizationDialog", ex);
                    });
                }
            }, _cancelTokenSource.Token);
            // Second phase runs after the background task completes; the counter restarts for the
            // database progress.
            count = 0;
            // Update cache for each track in list
            var tb = Infrastructure.Bootstrapper.ServiceLocator.Instance.TrackViewBusiness;

            foreach (var item in FileList.FileList)
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    TotalMessageLabel.Text = $"{TranslationHelper.GetString("UpdatingDatabaseFile")} {count + 1}/{FileList.FileList.Count}";
                    ProgressRing.UpdateProgress(count, FileList.FileList.Count);
                });
                // Files are awaited one at a time, which the shared audio file instance in
                // ApplyGainToFile relies on.
                await ApplyGainToFile(af, tb, item);

                count++;
            }

            //Refresh file view
            Infrastructure.Bootstrapper.ServiceLocator.Instance.EventAggregator.Publish(new Infrastructure.Events.FileUpdatedEvent());

            // The publish above lets listeners refresh the file view after all gains are stored.
            return true;
        }
        catch (OperationCanceledException)
        {
            return false;
        }
    }

    /// <summary>
    /// Loads the file into the shared instance, writes its track and album gain to the database,
    /// then copies them onto the cached track if one exists; missing files are skipped.
    /// </summary>
    private static async Task ApplyGainToFile(IMAudioFile af, Business.Interfaces.ITrackViewBusiness tb, IMFileItem item)
    {
        if (File.Exists(item.Filename))
        {
            HeliumGlobal.Instance.ActiveAudioFile = item.Filename;
            // Must come before reading TrackGain and AlbumGain, which reflect the last loaded
            // file.
            af.LoadFile(item.Filename);

            await tb.UpdateGainForFileAsync(item.DatabaseId,
                af.TrackGain,
                af.AlbumGain);

            // A track absent from the cache is left alone; only the database receives the gains
            // then.
            var track = Infrastructure.Bootstrapper.ServiceLocator.Instance.TrackViewBusiness.FromCacheById(item.DatabaseId);
            if (track != null)
            {
                track.AlbumGain = af.AlbumGain;
                track.TrackGain = af.TrackGain;
            }
        }
    }

    /// <summary>
    /// In direct mode, normalization starts as soon as the dialog loads, using the default gain mode.
    /// </summary>
    private async void NormalizationDialog_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Without direct mode, normalization waits for the OK button.
        if (DirectMode)
            await StartNormalization();
    }
}
