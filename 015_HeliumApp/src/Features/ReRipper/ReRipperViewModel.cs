/*
 * Drives a window that rips a CD again over the files of an album already in the library. On load
 * it picks the first CD drive and identifies the disc through MusicBrainz, falling back to FreeDb,
 * as the source album. It then asks the album finder for the matching library album as the
 * destination, which the user may replace by hand. Door polling rebuilds both albums whenever the
 * tray closes. Ripping goes through IConvertFile, with this class as its progress sink and
 * cancellation source; each ripped file replaces the matching destination file, and file renames
 * are written back to the database at the end.
 */
using System.Collections.ObjectModel;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Features.ReRipper.Models;
using Helium.App.Helpers;
using Helium.App.Helpers.View;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Features.SelectItemWindow;
using BrateRix.Abstractions.Entities;
using Helium.Business.Interfaces;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Cd;
using Helium.Core.Utils.Win.Convert;
using Helium.Abstractions;

namespace Helium.App.Features.ReRipper;

public class ReRipperViewModel : HeliumViewModelBase, IProgressUpdater, ICancellation
{
    private readonly IReRipperAlbumFinder _albumFinder;
    private readonly IReRipperCdDevice _cdDevice;
    private readonly IReRipperDownloader _downloader;
    private readonly IPictureCache _pictureCache;
    private readonly IConvertFile _convertFile;
    private readonly IApplicationPaths _applicationPaths;
    private readonly IRenameFilesBusiness _renameFilesBusiness;
    private readonly IPlayQueueBusiness _playQueueBusiness;
    private readonly ITrackViewBusiness _trackViewBusiness;

    private ReRipperAlbum? _sourceAlbum;
    private ReRipperAlbum? _destinationAlbum;

    private bool _isBusy;
    private bool _doorState;
    private string? _selectedCdDevice;
    private bool _hasCdDrive;
    private string _busyText = null!;

    private int _formatIndex;
    /// <summary>
    /// Replaced at the start of every rip, so a cancel from an earlier run does not stop the next
    /// one.
    /// </summary>
    private CancellationTokenSource _cancelTokenSource = new CancellationTokenSource();

    public int FormatIndex
    {
        get => _formatIndex;
        set
        {
            _formatIndex = value;
            RaisePropertyChanged(nameof(FormatIndex));
        }
    }

    public ObservableCollection<string> Formats
    {
        get => _formats;
        set
        {
            _formats = value;
            RaisePropertyChanged(nameof(Formats));
        }
    }

    /// <summary>
    /// Order matters: index 0 maps to FLAC in SelectedConversionMode, and every other index maps to
    /// Wave.
    /// </summary>
    ObservableCollection<string> _formats = new ObservableCollection<string>
    {
        {"FLAC"},
        {"Wave"}
    };

    /// <summary>
    /// The setter discards the value and only raises the change notification.
    /// </summary>
    private bool IsRipping
    {
        set
        {
            RaisePropertyChanged(nameof(IsRipping));
        }
    }

    /// <summary>
    /// Read by the converter through ICancellation; it always returns the token of the current
    /// source.
    /// </summary>
    public CancellationToken GetCancellationToken => _cancelTokenSource.Token;
    /// <summary>
    /// Set by the rip loop as the 1-based track number in progress, and read by the window's
    /// progress callback.
    /// </summary>
    public int CurrentProgressStep { get; set; }
    public int TotalProgressSteps { get; set; }
    /// <summary>
    /// Written by UpdateUi from the converter; the window shows it out of 100.
    /// </summary>
    public int CurrentPercent { get; set; }
    public Action? UpdateProgressAction { get; set; }
    public Action? RippingCompleteAction { get; set; }

    public ReRipperViewModel(IReRipperAlbumFinder albumFinder, IReRipperCdDevice cdDevice,
        IReRipperDownloader downloader, IPictureCache pictureCache, IConvertFile convertFile,
        IApplicationPaths applicationPaths, IRenameFilesBusiness renameFilesBusiness,
        IPlayQueueBusiness playQueueBusiness, ITrackViewBusiness trackViewBusiness)
    {
        _albumFinder = albumFinder;
        _cdDevice = cdDevice;
        _downloader = downloader;
        _pictureCache = pictureCache;
        _convertFile = convertFile;
        _applicationPaths = applicationPaths;
        _renameFilesBusiness = renameFilesBusiness;
        _playQueueBusiness = playQueueBusiness;
        _trackViewBusiness = trackViewBusiness;
        InitCommands();
    }

    private void InitCommands()
    {
        RipCommand = new AsyncCommand(RipCommandExecute);
        SelectAlbumCommand = new AsyncCommand(SelectAlbumExecute);
        CancelCommand = new AsyncCommand(CancelExecute);
    }

    public IAsyncCommand RipCommand { get; set; }
    public IAsyncCommand SelectAlbumCommand { get; set; }
    public IAsyncCommand CancelCommand { get; set; }

    public string? SelectedCdDevice
    {
        get => _selectedCdDevice;
        set
        {
            _selectedCdDevice = value;
            RaisePropertyChanged(nameof(SelectedCdDevice));
        }
    }

    public bool HasCdDrive
    {
        get => _hasCdDrive;
        set
        {
            _hasCdDrive = value;
            RaisePropertyChanged(nameof(HasCdDrive));
        }
    }

    public ReRipperAlbum? SourceAlbum
    {
        get => _sourceAlbum;
        set
        {
            _sourceAlbum = value;
            RaisePropertyChanged(nameof(SourceAlbum));
        }
    }

    public ReRipperAlbum? DestinationAlbum
    {
        get => _destinationAlbum;
        set
        {
            _destinationAlbum = value;
            RaisePropertyChanged(nameof(DestinationAlbum));
        }
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            RaisePropertyChanged(nameof(IsBusy));
        }
    }

    public string BusyText
    {
        get => _busyText;
        set
        {
            _busyText = value;
            RaisePropertyChanged(nameof(BusyText));
        }
    }

    public bool CdDoorIsOpen
    {
        get => _doorState;
        set
        {
            _doorState = value;
            RaisePropertyChanged(nameof(CdDoorIsOpen));
        }
    }

    /// <summary>
    /// Door polling starts even when the drive is not ready yet, so closing the tray later fills in
    /// the albums. Without a drive the busy overlay is cleared and nothing is polled.
    /// </summary>
    public async Task OnLoaded()
    {
        SelectedFirstAvailableCdDevice();
        if (HasCdDrive)
        {
            if (_cdDevice.IsReady())
                await TryPopulate();

            PollCdDoor();
        }
        else
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Both albums are cleared first so the view never pairs a new disc with a stale destination.
    /// The destination lookup runs only when a source album was found.
    /// </summary>
    private async Task TryPopulate()
    {
        IsBusy = true;
        BusyText = "Loading...";

        SourceAlbum = null;
        DestinationAlbum = null;

        await PopulateSourceAlbum();
        if (SourceAlbum != null)
            await PopulateDestinationAlbumAsync();

        IsBusy = false;
    }

    /// <summary>
    /// Only the first device reported is ever selected. HasCdDrive is left unchanged when none is
    /// found, and a placeholder text is shown in the device field instead.
    /// </summary>
    private void SelectedFirstAvailableCdDevice()
    {
        var devices = _cdDevice.GetCdDevices();
        if (devices.Count > 0)
        {
            _cdDevice.SetSelectedDeviceIndex(0);
            HasCdDrive = true;
            SelectedCdDevice = devices.First();
        }
        else
        {
            SelectedCdDevice = "<no CD device found>";
        }
    }

    private void PollCdDoor()
    {
        _cdDevice.CdDoorState += CdDeviceOnCdDoorState;
        _cdDevice.StartStatePolling();
    }

    /// <summary>
    /// The previous state is captured before the update, so only an open-to-closed change triggers
    /// a reload; closed-to-closed events do nothing. The reload runs on the thread pool and is not
    /// awaited, so the event handler returns at once.
    /// </summary>
    private void CdDeviceOnCdDoorState(object? sender, CdDoorEventArgs e)
    {
        var lastState = CdDoorIsOpen;
        CdDoorIsOpen = e.State == CdDoorState.Open;
        if (CdDoorIsOpen)
        {
            IsBusy = true;
            BusyText = "Please insert a CD into CD device and close the tray.";
        }
        else if (lastState)
        {
            Task.Run(async () => { await TryPopulate(); });
        }
    }

    /// <summary>
    /// Points BASS at the CDDB server through an unmanaged ANSI string, then reads the disc entry
    /// up to 5 times, pausing 1 second before each retry and stopping at the first non-empty
    /// answer. In the parsed result, a missing album artist falls back to the artist, and missing
    /// track numbers and totals are filled from list position and list size. For example, the third
    /// entry of a 12-entry list with CurrentTrack 0 becomes track 3 of 12.
    /// </summary>
    private static async Task<PluginAlbumInformation?> GetByFreeDb(int drive)
    {
        var log = ServiceLocator.Instance.Log;

        log.Info("Get from FreeDb");

        var cdInfo = string.Empty;
        var retryCount = 0;

        var ptr = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi("gnudb.gnudb.org");
        Bass.BASS_SetConfigPtr(BASSConfig.BASS_CONFIG_CD_CDDB_SERVER, ptr);
        System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

        while (string.IsNullOrEmpty(cdInfo) && retryCount < 5)
        {
            if (retryCount > 0)
            {
                log.Info("Retrying...");
                await Task.Delay(1000);
            }
            cdInfo = BassCd.BASS_CD_GetID(drive, BASSCDId.BASS_CDID_CDDB_READ);
            log.Info("CdInfo:" + cdInfo);
            ++retryCount;
        }

        var result = FreeDbParser.ParseData(cdInfo);
        if (result != null)
        {
            if (string.IsNullOrEmpty(result.AlbumArtist))
                result.AlbumArtist = result.Artist;

            var track = 1;
            foreach (var trackInfo in result.TrackList)
            {
                if (trackInfo.CurrentTrack <= 0)
                    trackInfo.CurrentTrack = track;

                if (trackInfo.TotalTracks <= 0)
                    trackInfo.TotalTracks = result.TrackList.Count;

                ++track;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns without setting SourceAlbum when the drive never becomes ready or neither lookup
    /// yields data. FreeDb is tried when MusicBrainz returns nothing or an empty title. A result
    /// without a picture gets the default album image, and one without tracks gets a numbered list
    /// sized by the disc.
    /// </summary>
    private async Task PopulateSourceAlbum()
    {
        if (!await WaitForCdDrive())
            return;

        var id = _cdDevice.CalculateMusicBrainzDiscId();
        var result = await _downloader.DownloadMusicBrainzData(id);
        if (result == null || string.IsNullOrEmpty(result.Title))
            result = await GetByFreeDb(_cdDevice.SelectedCdDeviceIndex!.Value);

        if (result != null)
        {
            var picturePath = string.IsNullOrEmpty(result.PictureFile)
                ? _pictureCache.GetDefaultImagePath(ImageCacheType.Album)
                : result.PictureFile;

            var tracks = result.TrackList.Count > 0
                ? result.TrackList.Select(ReRipperTrack.FromPluginTrack).ToList()
                : GenerateStubTrackList();

            SourceAlbum = new ReRipperAlbum
            {
                MusicBrainzDiscId = id,
                Name = result.Title,
                AlbumArtist = result.AlbumArtist,
                CurrentCd = result.CurrentCD,
                TotalCDs = result.TotalCDs,
                PicturePath = picturePath,
                Tracks = tracks
            };
        }
    }

    /// <summary>
    /// The counter runs from 15 down to 0 inclusive, so there are at most 16 checks. Each check is
    /// followed by a 1-second delay, even a successful one, so a ready drive still costs about 1
    /// second.
    /// </summary>
    private async Task<bool> WaitForCdDrive()
    {
        var retries = 15;
        var result = false;
        while (retries >= 0 && !result)
        {
            result = _cdDevice.IsReady();
            await Task.Delay(TimeSpan.FromSeconds(1));
            retries--;
        }

        return result;
    }

    /// <summary>
    /// Produces tracks numbered 1 to N, where N is the disc's track count; for 0 tracks the list is
    /// empty.
    /// </summary>
    private List<ReRipperTrack> GenerateStubTrackList()
    {
        var list = new List<ReRipperTrack>();

        var nrOfTracks = _cdDevice.GetNumberOfTracks();
        for (var i = 0; i < nrOfTracks; ++i)
            list.Add(new ReRipperTrack {CurrentTrack = i + 1});
        return list;
    }

    private async Task PopulateDestinationAlbumAsync()
    {
        if (SourceAlbum != null)
            DestinationAlbum = await _albumFinder.FindAlbumAsync(SourceAlbum);
    }

    /// <summary>
    /// Index 0 gives FLAC; any other index, including out-of-range ones, gives Wave.
    /// </summary>
    private ConversionModes SelectedConversionMode
    {
        get
        {
            return _formatIndex == 0 ? ConversionModes.FLAC : ConversionModes.Wave;
        }
    }

    /// <summary>
    /// Runs the whole rip on the thread pool, then reports the outcome and updates the library on
    /// return. The converter is wired to this instance before each run so progress and cancellation
    /// reach the current window.
    /// </summary>
    private async Task RipCommandExecute()
    {
        IsRipping = true;

        _cancelTokenSource = new CancellationTokenSource();
        _convertFile.ProgressUpdater = this;
        _convertFile.Cancellation = this;

        var filesToUpdateInDatabase = new List<global::Helium.Abstractions.Types.RenamedFile>();
        string? ripError = null;

        await Task.Run(() =>
        {
            var par = new ConversionParameters
            {
                ConversionMode = SelectedConversionMode,
                RipMode = true,
                CurrentStep = 1,
                TotalSteps = 1,
            };

            if (_cdDevice == null || !_cdDevice.SelectedCdDeviceIndex.HasValue)
                return;

            if (SourceAlbum == null || SourceAlbum.Tracks == null)
                return;

            // The source track count sets the number of steps, and source position i is ripped as
            // disc track i + 1.
            TotalProgressSteps = SourceAlbum.Tracks.Count;

            try
            {
                for (var i = 0; i < SourceAlbum.Tracks.Count; ++i)
                {
                    // Cancellation is checked only between tracks, so a track already being ripped
                    // is not interrupted here.
                    if (_cancelTokenSource.IsCancellationRequested)
                        break;

                    CurrentProgressStep = i + 1;

                    // Pairs by position: destination entry i must be the library file for disc
                    // track i + 1, and the destination list needs at least as many entries as the
                    // source.
                    var track = DestinationAlbum!.Tracks![i];

                    _convertFile.PerformRipFileByTrackNumber(_cdDevice.SelectedCdDeviceIndex.Value,
                        i + 1, "NON_USED_FILENAME", par);

                    // backup original tags (if any)
                    CopyTags(track.FullFilename!, _convertFile.TempFilename);

                    // The original file is kept as name + ".old", and the new rip takes the
                    // original name with the converter's extension. For example, "01.mp3" becomes
                    // "01.mp3.old" and the rip becomes "01.flac"; for "01.flac" the path is
                    // unchanged, so no database update is needed.
                    var origExtension = Path.GetExtension(track.FullFilename);
                    var newExtension = Path.GetExtension(_convertFile.TempFilename);

                    File.Move(track.FullFilename!, track.FullFilename + ".old");
                    var newFilename = Path.Combine(Path.GetDirectoryName(track.FullFilename)!,
                        Path.GetFileNameWithoutExtension(track.FullFilename) + newExtension);
                    File.Move(_convertFile.TempFilename, newFilename);

                    // if extensions are not equal we need to clean up the old file and update the database/cache
                    if (origExtension != newExtension)
                    {
                        // update cached queue
                        _playQueueBusiness.UpdateFilename(track.FullFilename, newFilename);

                        // update database
                        _trackViewBusiness.UpdateFilenameInCache(track.Id, newFilename);
                        filesToUpdateInDatabase.Add(new global::Helium.Abstractions.Types.RenamedFile {Filename = newFilename, Id = track.Id});
                    }
                }
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception ex)
            {
                // The loop stops at the failing track; tracks already replaced stay replaced, and
                // their renames are still saved below.
                ServiceLocator.Instance.Log.Warning("Unable to perform re-rip: " + ex.Message);
                ripError = ex.Message;
            }
        }, _cancelTokenSource.Token);

        // Reports an error, a cancel or completion; exceptions above are logged and reported.
        if (ripError != null)
            MessageBoxWindow.ShowMessage("Re-Ripping failed: " + ripError, "");
        else if (_cancelTokenSource.IsCancellationRequested)
            MessageBoxWindow.ShowMessage("Re-Ripping was cancelled!", "");
        else
            MessageBoxWindow.ShowMessage("Re-Ripping has completed!", "");

        // if there's anything to update in the database, update it async
        if (filesToUpdateInDatabase.Count > 0)
        {
            // Runs after the message box, so it uses the renames gathered even from a failed or
            // cancelled rip. The file type and the album's item type are set from the format
            // selected now.
            _renameFilesBusiness.RenameFiles(filesToUpdateInDatabase);
            await _trackViewBusiness.UpdateFiletypeByFilenameAsync(SelectedConversionMode == ConversionModes.FLAC ? (byte)ZalreLia.Abstractions.Types.AudioFileTypes.FLAC : (byte)ZalreLia.Abstractions.Types.AudioFileTypes.WAVE, filesToUpdateInDatabase);
            ServiceLocator.Instance.AlbumViewBusiness.UpdateItemType(_destinationAlbum!.Id, SelectedConversionMode == ConversionModes.FLAC ? (byte)ZalreLia.Abstractions.Types.AudioFileTypes.FLAC : (byte)ZalreLia.Abstractions.Types.AudioFileTypes.WAVE);
        }

        IsRipping = false;
        // Lets the window switch back from the progress view.
        RippingCompleteAction?.Invoke();
    }

    /// <summary>
    /// Lets the user pick a library album instead of the one the finder matched; the album's tracks
    /// are loaded and mapped in library order, which the rip pairs with disc tracks by position.
    /// </summary>
    private async Task SelectAlbumExecute()
    {
        var album = SelectItemWindow.SelectItemWindow.SelectAlbum();
        if (album == null)
            return;

        var albumId = album.AlbumId;
        var albumTracks = ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(albumId);
        var reripperAlbum = ReRipperAlbum.FromHeliumAlbum(album);
        var reripperTracks = new List<ReRipperTrack>();
        foreach (var track in albumTracks)
            reripperTracks.Add(ReRipperTrack.FromHeliumTrack(track));

        reripperAlbum.Tracks = reripperTracks;

        DestinationAlbum = reripperAlbum;

        await Task.CompletedTask;
    }

    /// <summary>
    /// Cancels the current source; the rip loop sees it before its next track, and the converter
    /// sees it through GetCancellationToken.
    /// </summary>
    private async Task CancelExecute()
    {
        await _cancelTokenSource.CancelAsync();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Must run while the original file is still at its path. The source's active tag is copied
    /// into an in-memory ID3v2 tag, and both tag caches are saved to temporary files with GUID
    /// names so runs cannot collide. They are then written into the freshly ripped file, and the
    /// temporary files are deleted.
    /// </summary>
    private void CopyTags(string sourceFile, string destinationFile)
    {
        var audioFileSrc = AudioFileFactory.GetInstance();
        audioFileSrc.LoadFile(sourceFile);

        // copy the active tag to in-memory id3v2 tag
        audioFileSrc.CopyActiveTagTypeToId3V2();

        // save id3v2 via cache
        var tempPathId31 = Path.Combine(_applicationPaths.TempPath, $"{Guid.NewGuid()}.id31");
        var tempPathId32 = Path.Combine(_applicationPaths.TempPath, $"{Guid.NewGuid()}.id32");

        // note that we might not have any id3v1 and id3v2 tags depending on the original file tags, first save cache as file types
        audioFileSrc.SaveId3V1CacheAsFile(tempPathId31, true);
        audioFileSrc.SaveId3V2CacheAsFile(tempPathId32);

        // load audio file (FLAC or WAVE) and write back tags from source file
        audioFileSrc.LoadFile(destinationFile);
        audioFileSrc.WriteTagsToFile(destinationFile, tempPathId32, tempPathId31, string.Empty);

        // cleanup
        File.Delete(tempPathId31);
        File.Delete(tempPathId32);
    }

    /// <summary>
    /// Reverses PollCdDoor so the device stops raising door events into a disposed view model.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        _cdDevice.CdDoorState -= CdDeviceOnCdDoorState;
        _cdDevice.StopStatePolling();

        base.Dispose(disposing);
    }

    public void UpdateUi(int value)
    {
        CurrentPercent = value;

        if (UpdateProgressAction != null)
            UpdateProgressAction();
    }

    /// <summary>
    /// Only the overall percent is used; the track step shown comes from CurrentProgressStep set by
    /// the rip loop.
    /// </summary>
    public void UpdateUiMultipleSteps(int value, int totalSteps, int currentStep, int subValue = 0, int subTotal = 0)
    {
        CurrentPercent = value;

        if (UpdateProgressAction != null)
            UpdateProgressAction();
    }
}
