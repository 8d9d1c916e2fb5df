/*
 * Scans library folders for audio and picture files, passes tracks not yet in the database to the
 * adder, then invalidates the cache and tidies root paths. AddRootPath claims the scan lock,
 * stores the root path, scans that one folder with no cancellation and a progress object that has
 * no handler, and releases the lock in a finally block. ScanAndAddFiles never touches the lock
 * itself, so callers wanting exclusive scans call TryStartScan before it and StopScan after it.
 * Every exception raised inside the scan is logged and swallowed, so callers see the task complete
 * rather than fail.
 */
#nullable enable
using Helium.Abstractions;
using Helium.Abstractions.Constants;
using Helium.Abstractions.Interfaces;
using Helium.Api.Logic.Helpers;
using Helium.Api.Logic.V4.Extensions;
using Helium.Api.Logic.V4.Helpers;
using Helium.Api.Models.Types.Progress;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;
using Helium.Dal.Core.Abstractions.Interfaces;
using ZalreLia.Abstractions.Interfaces;

namespace Helium.Api.Logic.V4.Services;

public class AddToDatabaseService : IAddToDatabaseService
{
    private readonly IAddToDb _addToDb;
    private readonly IDatabaseService _databaseService;
    private readonly IGeneralDataAccess _generalDataAccess;
    private readonly IRecursiveScan _recursiveScan;
    private readonly ICacheProvider _cacheProvider;
    private readonly IImLog _log;
    private readonly ISupportedFileExtensions _supportedFileExtensions;
    private readonly IScanLock _scanLock;
    private readonly IUserManager _userManager;
    /// <summary>
    /// Passed as the last argument of the only AddFilesToDatabase call in this service.
    /// </summary>
    private const int NO_VOLUME = -1;

    public AddToDatabaseService(
        IAddToDb addToDb,
        IDatabaseService databaseService,
        IGeneralDataAccess generalDataAccess,
        IRecursiveScan recursiveScan,
        ICacheProvider cacheProvider,
        IImLog log,
        ISupportedFileExtensions supportedFileExtensions,
        IScanLock scanLock,
        IUserManager userManager
    )
    {
        _addToDb = addToDb;
        _databaseService = databaseService;
        _generalDataAccess = generalDataAccess;
        _recursiveScan = recursiveScan;
        _cacheProvider = cacheProvider;
        _log = log;
        _supportedFileExtensions = supportedFileExtensions;
        _scanLock = scanLock;
        _userManager = userManager;
    }

    /// <summary>
    /// The setter ignores TryStart's result, so setting true while another scan holds the lock
    /// gives the caller no sign that it did not get the lock.
    /// </summary>
    public bool IsScanning
    {
        get => _scanLock.IsScanning;
        set
        {
            if (value) _scanLock.TryStart();
            else _scanLock.Stop();
        }
    }
    public bool TryStartScan() => _scanLock.TryStart();
    public void StopScan() => _scanLock.Stop();

    public async Task<int> AddRootPath(RootPath rootPath)
    {
        // The check sits outside the try block, so a caller that fails to get the lock throws
        // without running the finally and cannot stop a scan it does not own.
        if (!_scanLock.TryStart())
        {
            throw new InvalidOperationException("A library scan is already in progress.");
        }

        try
        {
            // The root path is stored before scanning; because ScanAndAddFiles swallows its own
            // errors, the id is returned even if the scan fails.
            int id = _generalDataAccess.AddRootPath(rootPath);

            var fs = new List<string> { rootPath.Path };
            await ScanAndAddFiles(fs, CancellationToken.None, new Progress<UpdateDbProgress>());

            return id;
        }
        finally
        {
            _scanLock.Stop();
        }
    }

    public async Task ScanAndAddFiles(IEnumerable<string> folders, CancellationToken cancellationToken, IProgress<UpdateDbProgress> progress)
    {
        try
        {
            // The adder writes ratings for each library user, so the users are read first.
            _userManager.Populate(_databaseService.GetUsers());
            List<string> filesToAdd = new List<string>();
            List<string> picturesToAdd = new List<string>();
            // Snapshot of paths already in the database, read once before the loop and not updated
            // as new tracks are collected.
            HashSet<string> existingTracks = _databaseService.GetAllFiles();

            List<string> folderList = folders.ToList();
            // The loop below never checks this token; it only reaches the adder through
            // BindInterfaces.
            var cancellation = new Cancellation(cancellationToken);
            for (int i = 0; i < folderList.Count; i++)
            {
                _log.Info("Searching for audio files.");
                // CurrentProgress is 1-based, so the second of three folders reports 2 of 3; the
                // overall stage stays fixed at 1 of 15 for the whole search.
                progress.Report(new UpdateDbProgress
                {
                    CurrentProgress = i + 1,
                    CurrentMax = folderList.Count,
                    TotalProgress = 1,
                    TotalMax = 15,
                    Description = "Searching for audio files..."
                });
                int j = i;
                IList<string> trackPaths = _recursiveScan.RecursiveScanPath(folderList[j], _supportedFileExtensions.AllAudioFilesFilterList, null).Clone();
                IList<string> pictureFilePaths = _recursiveScan.RecursiveScanPath(folderList[j], FileFilterConstants.AllPictureFilesFilterList, null).Clone();

                List<string> newTrackPaths = [];

                // Only track paths are compared with the database; every picture found is passed
                // on, whether or not it is already known.
                foreach (string trackPath in trackPaths)
                {
                    if (!existingTracks.Contains(trackPath))
                    {
                        newTrackPaths.Add(trackPath);
                    }
                }

                filesToAdd.AddRange(newTrackPaths);

                picturesToAdd.AddRange(pictureFilePaths);
                _log.Info("Scanned " + folderList[j] + ".");
                _log.Info($"Found {trackPaths.Count} tracks and {pictureFilePaths.Count} pictures.");
                // filesToAdd is cumulative, so this logs the running total across all folders
                // scanned so far, not the count for this folder.
                _log.Info($"{filesToAdd.Count} files will be added.");
            }

            // Only bind progress and cancellation when adding files (takes longest)
            if (filesToAdd.Count > 0)
            {
                var progressUpdater = new AddToDbProgressUpdater(progress.Report);
                // The third callback is a no-op, so whatever the adder reports through it is
                // dropped.
                _addToDb.BindInterfaces(cancellation, progressUpdater, (_) => { });

                // Add the files to the database
                // IMPORTANT: await, or tracks will be processed while cache rebuilds!
                // This means tracks processed after cache rebuild won't show until cache build again
                await _addToDb.AddFilesToDatabase(folderList, filesToAdd, picturesToAdd, NO_VOLUME);

                // Invalidate the cache.
                _cacheProvider.Invalidate();
            }

            // Cleanup!
            _databaseService.HousekeepRootPaths();
        }
        catch (Exception ex)
        {
            // Any exception type ends up here, so a failure in the scan, the adder or housekeeping
            // is visible only in the log.
            _log.Error("Fatal while scanning files.", ex);
        }
    }
}
