/*
 * Copies a stored set of sources to a folder or an MTP device. Populate loads the template from
 * the synchronization file into Model and SyncItems, and CanPerformSynchronization checks it.
 * PerformSynchronization collects the files, plans each one as a copy or a transcode, runs the
 * copy loop on a worker thread, and may prune the destination folder. It then logs errors and
 * saves the template. Progress and completion go through ProgressAction and CloseAction. Cancel
 * signals the token of the current run.
 */
using System.Collections.ObjectModel;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Core.Utils.Win.Convert;
using MediaDevices;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DeviceSync;

/// <summary>
/// The device-sync window's model: the stored sync template (devsync.json: sources, destination folder or MTP
/// device, file-name template, formats the device plays) and the run that copies each source file there,
/// transcoding the files whose format the device does not play.
/// </summary>
public class DeviceSyncViewModel : ViewModelBase
{
    private readonly IMtpManager _mtpManager;
    private readonly IUserVariables _userVariables;
    /// <summary>
    /// Created fresh by each PerformSynchronization call; it is null before the first run, so
    /// Cancel then does nothing.
    /// </summary>
    private CancellationTokenSource? _cancellation;
    /// <summary>
    /// Starts as the default so Model is never null before Populate runs.
    /// </summary>
    private DeviceSyncModel _model = DeviceSyncModelHelper.GetDefault();
    private ConversionComboItem _selectedConversionComboItem;
    private bool _isBusy;

    public DeviceSyncViewModel(IMtpManager mtpManager, IUserVariables userVariables)
    {
        _mtpManager = mtpManager;
        _userVariables = userVariables;
    }

    /// <summary>
    /// The formats an unsupported file is transcoded to.
    /// </summary>
    public List<ConversionComboItem> ConversionItems { get; } =
    [
        new ConversionComboItem { DisplayName = "MP3", Mode = ConversionModes.MP3 },
        new ConversionComboItem { DisplayName = "M4A", Mode = ConversionModes.M4A },
        new ConversionComboItem { DisplayName = "AAC", Mode = ConversionModes.AAC },
        new ConversionComboItem { DisplayName = "FLAC", Mode = ConversionModes.FLAC },
        new ConversionComboItem { DisplayName = "Ogg", Mode = ConversionModes.Ogg },
        new ConversionComboItem { DisplayName = "Opus", Mode = ConversionModes.Opus },
        new ConversionComboItem { DisplayName = "WMA", Mode = ConversionModes.WMA },
        new ConversionComboItem { DisplayName = "WavPack", Mode = ConversionModes.WavPack },
        new ConversionComboItem { DisplayName = "Wave", Mode = ConversionModes.Wave },
    ];

    public ConversionComboItem SelectedConversionComboItem
    {
        get => _selectedConversionComboItem;
        set
        {
            _selectedConversionComboItem = value;
            OnPropertyChanged(() => SelectedConversionComboItem);
        }
    }

    /// <summary>
    /// Populate replaces the collection, which is why it raises its own change notification.
    /// </summary>
    public ObservableCollection<SyncItem> SyncItems { get; private set; } = new();

    public DeviceSyncModel Model => _model;

    /// <summary>The targets: the folder on disc first, then the storages of the connected MTP devices.</summary>
    public List<SyncDestination> SyncDestinations => _mtpManager.SyncDestinations;

    public RadListBox ListBox { get; set; }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(() => IsBusy);
        }
    }

    /// <summary>
    /// message, step, steps, indeterminate, overall step, overall steps.
    /// </summary>
    public Action<string?, int, int, bool, int, int>? ProgressAction { get; set; }

    /// <summary>
    /// true when every file was synchronized; the message lists the errors otherwise.
    /// </summary>
    public Action<bool, string>? CloseAction { get; set; }

    /// <summary>
    /// Reads the stored template, or the default one when there is none yet.
    /// </summary>
    public void Populate()
    {
        var file = TalrofenHelpers.SynchronizationFile;
        if (File.Exists(file))
        {
            // A file holding the JSON null deserializes to null, which falls back to the default
            // template.
            _model = JsonConvert.DeserializeObject<DeviceSyncModel>(File.ReadAllText(file)) ?? DeviceSyncModelHelper.GetDefault();
        }

        // The UI edits this copy; SaveTemplate writes it back into the model.
        SyncItems = new ObservableCollection<SyncItem>(_model.SyncItems ?? []);
        OnPropertyChanged(() => SyncItems);
        OnPropertyChanged(() => Model);
    }

    public void SaveTemplate()
    {
        _model.SyncItems = SyncItems.ToList();
        File.WriteAllText(TalrofenHelpers.SynchronizationFile, JsonConvert.SerializeObject(_model, Formatting.Indented));
    }

    public bool CanPerformSynchronization(out string message)
    {
        message = string.Empty;
        if (SyncItems.Count == 0)
        {
            message = "Nothing to synchronize: add folders, albums, playlists or tracks first.";
            return false;
        }

        if (_model.SyncToMtp)
        {
            // The device list is refreshed before the lookup, so a device plugged in after the
            // window opened is found.
            _mtpManager.Refresh();
            if (string.IsNullOrEmpty(_model.MtpName) || _mtpManager.FindByName(_model.MtpName) == null)
            {
                // The manager's own error message is preferred over the generic not-connected
                // text.
                message = _mtpManager.ErrorMessage ?? $"The device {_model.MtpName} is not connected.";
                return false;
            }
        }
        else if (string.IsNullOrWhiteSpace(_model.ResolvedDestinationFolder))
        {
            // A destination folder is required only when not syncing to a device.
            message = "No destination folder set.";
            return false;
        }

        // The file-name template is needed in both modes, because PlanWorkItems builds every
        // destination from it.
        if (string.IsNullOrWhiteSpace(_model.DestinationFormat))
        {
            message = "No file name template set.";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Takes effect at the next token check, before each source in CollectFilesAsync and before
    /// each file in SyncFiles.
    /// </summary>
    public void Cancel() => _cancellation?.Cancel();

    /// <summary>
    /// Gathers the source files, plans each one (copy, or transcode to <paramref name="mode"/> when the device
    /// does not play its format), writes them to the destination, optionally removes what is no longer in the
    /// sync list, and reports the result through <see cref="CloseAction"/>.
    /// </summary>
    public async Task PerformSynchronization(ConversionModes mode)
    {
        _cancellation = new CancellationTokenSource();
        var token = _cancellation.Token;
        var errors = new List<SyncErrorItem>();

        // The last two arguments mark the overall stage: 0 of 3 for collecting, 1 for copying, 2
        // for removing, and 3 of 3 when done.
        ProgressAction?.Invoke("Collecting files", 0, 1, true, 0, 3);
        var files = await CollectFilesAsync(token);

        var workItems = PlanWorkItems(files, mode);

        // A cancellation makes SyncFiles throw OperationCanceledException, which propagates from
        // this await. Removal, the error log, the template save and CloseAction are then all
        // skipped.
        await Task.Run(() => SyncFiles(workItems, mode, errors, token), token);

        // Pruning runs only for folder targets, never for MTP devices.
        if (_model.DeleteItemsThatDoesNotExistsInSyncList && !_model.SyncToMtp)
        {
            ProgressAction?.Invoke("Removing files", 0, 1, true, 2, 3);
            RemoveObsoleteFiles(workItems);
        }

        ProgressAction?.Invoke(string.Empty, 0, 1, false, 3, 3);
        if (errors.Count > 0)
        {
            // Every error goes to the error file, while the message below lists at most the first
            // ten.
            File.WriteAllLines(TalrofenHelpers.SyncErrorsFile,
                errors.Select(e => $"{e.SourceFile} -> {e.DestFile}: {e.Message}"));
        }

        SaveTemplate();
        // For example, with 12 failures the result is false and the message holds ten lines, each
        // with the file name only.
        CloseAction?.Invoke(errors.Count == 0,
            string.Join(Environment.NewLine, errors.Take(10).Select(e => $"{Path.GetFileName(e.SourceFile)}: {e.Message}")));
    }

    private async Task<List<string>> CollectFilesAsync(CancellationToken token)
    {
        var extensions = ServiceLocator.Instance.SupportedFileExtensions;
        var trackView = ServiceLocator.Instance.TrackViewBusiness;
        var playlists = ServiceLocator.Instance.PlaylistBusiness;
        var result = new List<string>();

        // Enumerates a snapshot, so changes to SyncItems during the awaits below cannot break the
        // loop.
        foreach (var item in SyncItems.ToList())
        {
            token.ThrowIfCancellationRequested();
            switch (item.SyncItemType)
            {
                case SyncItemType.Folder:
                    // User variables are applied to folder paths only; track paths are used
                    // exactly as stored.
                    var folder = _userVariables.ApplyVariables(item.Path);
                    if (Directory.Exists(folder))
                        result.AddRange(Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Where(extensions.IsValidAudioFile));
                    break;
                case SyncItemType.Track:
                    if (File.Exists(item.Path))
                        result.Add(item.Path);
                    break;
                case SyncItemType.Album:
                    // Album, playlist and smart-playlist items resolve through the library by
                    // DatabaseId; their files are not checked for existence here.
                    result.AddRange((await trackView.GetFilesFromAlbumAsync(item.DatabaseId)).Select(t => t.Filename));
                    break;
                case SyncItemType.Playlist:
                    result.AddRange((await playlists.GetTracksForPlaylistAsync(item.DatabaseId)).Select(t => t.Filename));
                    break;
                case SyncItemType.SmartPlaylist:
                    var container = await playlists.GetSmartPlaylistByIdAsync(item.DatabaseId);
                    result.AddRange((await trackView.GetSmartPlaylistTracksBySmp(container, ServiceLocator.Instance.QueryEngine)).Select(t => t.Filename));
                    break;
            }
        }

        // Removes case-insensitive duplicates, so a file reached through both a folder and a
        // playlist is copied once. The first occurrence is kept.
        return result.Distinct(StringComparer.InvariantCultureIgnoreCase).ToList();
    }

    /// <summary>
    /// Each file gets its destination from the name template applied to its tags; a format the device does not
    /// play is transcoded and gets the extension of the chosen format.
    /// </summary>
    private List<SyncWorkItem> PlanWorkItems(List<string> files, ConversionModes mode)
    {
        var tagToString = ServiceLocator.Instance.TagToString;
        var trackView = ServiceLocator.Instance.TrackViewBusiness;
        // An unset MTP root becomes an empty string. The folder root is taken as non-null because
        // CanPerformSynchronization has already checked it.
        var root = _model.SyncToMtp ? _model.MtpRootPath ?? string.Empty : _model.ResolvedDestinationFolder!;
        var temp = HeliumGlobal.Instance.TempPath;
        var items = new List<SyncWorkItem>();

        foreach (var file in files)
        {
            var track = trackView.GetTrackByFilename(file);
            var ext = Path.GetExtension(file);
            var transcode = !_model.IsExtensionSupported(ext);
            // A file unknown to the library keeps its own name without extension and lands
            // directly under the root.
            var relative = track != null
                ? tagToString.ApplyFilenameTemplate(track, _model.DestinationFormat!, false)
                : Path.GetFileNameWithoutExtension(file);
            // For example, a template result of "Artist\Album\01 Title" with an unsupported .flac
            // source and mode MP3 gives root\Artist\Album\01 Title plus the extension
            // ConvertHelpers.FileExt returns for MP3.
            var destination = Path.Combine(root, relative + (transcode ? ConvertHelpers.FileExt(mode) : ext));

            items.Add(new SyncWorkItem
            {
                CurrentFilename = file,
                DestinationFilename = destination,
                TranscodeItem = transcode,
                CopyItem = !transcode,
                AlbumId = track?.AlbumId ?? 0,
                TempFilename = Path.Combine(temp, Guid.NewGuid() + ext),
                TranscodedTempFilename = Path.Combine(temp, Guid.NewGuid() + ConvertHelpers.FileExt(mode))
            });
        }

        return items;
    }

    private void SyncFiles(List<SyncWorkItem> workItems, ConversionModes mode, List<SyncErrorItem> errors, CancellationToken token)
    {
        // Stays null for folder targets, which sends each item down the File.Copy branch.
        MediaDevice? device = null;
        if (_model.SyncToMtp)
        {
            device = _mtpManager.FindByName(_model.MtpName!);
            device?.Connect(MediaDeviceAccess.Default, MediaDeviceShare.Default, false);
        }

        var converter = ServiceLocator.Instance.Resolve<ConvertFile>();
        // TotalSteps is the number of planned items; CurrentStep is set per item just before it is
        // transcoded.
        var parameters = new ConversionParameters { ConversionMode = mode, TotalSteps = workItems.Count };

        try
        {
            for (var i = 0; i < workItems.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                var item = workItems[i];
                ProgressAction?.Invoke(Path.GetFileName(item.CurrentFilename), i, workItems.Count, false, 1, 3);
                // Only plain copies to a folder can be skipped; device uploads and transcoded
                // items are always written.
                try
                {
                    // An unchanged file (same size, not older) is skipped.
                    if (!item.TranscodeItem && device == null && File.Exists(item.DestinationFilename) &&
                        new FileInfo(item.DestinationFilename).Length == new FileInfo(item.CurrentFilename).Length &&
                        File.GetLastWriteTimeUtc(item.DestinationFilename) >= File.GetLastWriteTimeUtc(item.CurrentFilename))
                        continue;

                    var source = item.CurrentFilename;
                    if (item.TranscodeItem)
                    {
                        parameters.CurrentStep = i;
                        converter.PerformConvertFile(item.CurrentFilename, parameters, item.TranscodedTempFilename);
                        source = item.TranscodedTempFilename;
                    }

                    if (device != null)
                    {
                        // The parent directory is created on the device first, because the upload
                        // goes to the full destination path.
                        var folder = Path.GetDirectoryName(item.DestinationFilename)!;
                        if (!device.DirectoryExists(folder))
                            device.CreateDirectory(folder);
                        using var stream = File.OpenRead(source);
                        device.UploadFile(stream, item.DestinationFilename);
                    }
                    else
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(item.DestinationFilename)!);
                        // Overwrites an existing destination file.
                        File.Copy(source, item.DestinationFilename, true);
                    }

                    // The transcoded temp file is deleted only after a successful write; after a
                    // failure, the catch leaves it in place.
                    if (item.TranscodeItem && File.Exists(item.TranscodedTempFilename))
                        File.Delete(item.TranscodedTempFilename);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    // A failed file is recorded and the loop moves on to the next item.
                    // Cancellation is excluded from the catch, so it ends the whole run.
                    errors.Add(new SyncErrorItem { Message = ex.Message, SourceFile = item.CurrentFilename, DestFile = item.DestinationFilename });
                }
            }
        }
        finally
        {
            // Disconnects even when the loop ends by cancellation or by an exception.
            device?.Disconnect();
        }
    }

    /// <summary>
    /// Deletes the audio files under the destination folder that no source file maps to any more.
    /// </summary>
    private void RemoveObsoleteFiles(List<SyncWorkItem> workItems)
    {
        // Reached only in folder mode, as PerformSynchronization checks.
        var root = _model.ResolvedDestinationFolder!;
        if (!Directory.Exists(root))
            return;

        // Planned destinations, compared case-insensitively with the paths found on disc.
        var wanted = workItems.Select(w => w.DestinationFilename).ToHashSet(StringComparer.InvariantCultureIgnoreCase);
        var extensions = ServiceLocator.Instance.SupportedFileExtensions;
        // The listing is materialized before any delete. Only audio files are considered, so other
        // files under the root are never removed.
        foreach (var file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).Where(extensions.IsValidAudioFile).ToList())
        {
            if (!wanted.Contains(file))
                File.Delete(file);
        }
    }
}
