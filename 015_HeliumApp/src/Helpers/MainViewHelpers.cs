/*
 * Static helpers the main window uses during startup and while running. They restore the saved
 * window placement and the last view, run the login and load user rights and constraints, and tidy
 * and preload the database and picture caches. They also write tracks flagged as dirty back to
 * their audio files and wire up global media hotkeys, keyboard shortcuts and the search-field
 * menu. Nearly all shared state lives on HeliumGlobal.Instance and services come from
 * ServiceLocator.Instance, so call order matters: CheckLogin sets ActiveUserId before user rights
 * are read, and later steps look entities up through the business services that PreloadCacheData
 * primes. The only state kept in the class itself is the flag that limits global hotkey
 * registration to once until it is unregistered.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Helium.App.Dal.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Exceptions;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Startup;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Dal.Core.Helpers;
using Helium.Business.Interfaces;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Core.Utils;
using ZalreLia;
using ZalreLia.Abstractions.Interfaces;
using Helium.App.Classes;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Interfaces;
using Helium.App.Models.Types;
using NHotkey;
using NHotkey.Wpf;
using ZalreLia.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Types;
using System;
using HeliumAlbum = Helium.Models.HeliumAlbum;

namespace Helium.App.Helpers
{
    public static class MainViewHelpers
    {
        /// <summary>
        /// Names under which each global hotkey is registered with NHotkey's HotkeyManager.
        /// AddOrReplace with a name already in use replaces that binding, and Remove takes the same
        /// name to unregister it.
        /// </summary>
        private const string HK_PLAYPAUSE = "PLAYPAUSE";
        private const string HK_NEXT = "NEXT";
        private const string HK_PREV = "PREV";
        private const string HK_RATE1 = "RATE1";
        private const string HK_RATE2 = "RATE2";
        /// <summary>
        /// Set as soon as RegisterHotkeys starts, before any binding has succeeded, so a second
        /// call does nothing even if some keys failed. UnregisterHotkeys clears it, and
        /// ReRegisterHotkeys reads it to decide which way to switch.
        /// </summary>
        private static bool _hotkeysRegistered = false;

        /// <summary>
        /// Restores the main window size and position from the stored main window state, ensuring compatibility
        /// with primary and secondary monitors (clips to screen if needed)
        /// </summary>
        public static void RestoreMainWindowSize(RadWindow wnd)
        {
            // Stays null when no placement was saved for this window, which sends it to the
            // maximized branch at the end.
            WindowStateHolder? window = null;

            // Saved placements are keyed by the window's runtime type name, so each window class
            // has its own entry and a subclass does not share its base class's placement.
            if (HeliumGlobal.Instance.WindowStates.TryGetValue(wnd.GetType().Name, out WindowStateHolder? w))
            {
                window = w;
            }

            if (window is not null)
            {
                // The virtual screen spans all monitors, so only sizes larger than the whole
                // desktop are cut down. For example, a saved width of 4000 on a 3840-wide desktop
                // becomes 3840.
                double width = window.Width;
                if (width > SystemParameters.VirtualScreenWidth)
                {
                    width = SystemParameters.VirtualScreenWidth;
                }

                double height = window.Height;
                if (height > SystemParameters.VirtualScreenHeight)
                {
                    height = SystemParameters.VirtualScreenHeight;
                }

                double top = window.Top;
                // The window is pulled back only when more than half its height would lie past the
                // bottom edge. On a 1080-high desktop with height 600, top 900 gives 900 + 300 =
                // 1200 > 1080, so top becomes 480. Top 700 gives 1000 and is kept, even though the
                // lower edge then overhangs.
                if (top + height / 2 > SystemParameters.VirtualScreenHeight)
                {
                    top = SystemParameters.VirtualScreenHeight - height;
                }

                double left = window.Left;
                // Same half-size rule horizontally. On a 1920-wide desktop with width 1000, left
                // 1500 gives 2000 > 1920, so left becomes 920.
                if (left + width / 2 > SystemParameters.VirtualScreenWidth)
                {
                    left = SystemParameters.VirtualScreenWidth - width;
                }

                // Negative coordinates are forced to zero after the far-edge checks. Any window
                // saved at a negative position is therefore pulled back to the desktop's top-left
                // corner.
                if (top < 0)
                {
                    top = 0;
                }

                if (left < 0)
                {
                    left = 0;
                }

                wnd.Left = left;
                wnd.Width = width;
                wnd.Top = top;
                wnd.Height = height;

                // A NaN stored size gets past the clamping above unchanged, because every
                // comparison with NaN is false. These fixed defaults replace it.
                if (double.IsNaN(wnd.Width))
                {
                    wnd.Width = 800;
                }

                if (double.IsNaN(wnd.Height))
                {
                    wnd.Height = 600;
                }

                // Only the maximized state is restored; any other saved state leaves the window in
                // the normal state at the position set above.
                if (window.CurrentState == Models.Types.WindowState.Maximized)
                {
                    wnd.WindowState = System.Windows.WindowState.Maximized;
                }
            }
            else
            {
                // On first run, or for a window with no saved entry, the window opens maximized.
                wnd.WindowState = System.Windows.WindowState.Maximized;
            }
        }

        /// <summary>
        /// Checks if disk space is below 40MB on driveletter of the Temp folder
        /// </summary>
        public static void CheckDiskSpace()
        {
            // The low-space test itself happens inside MainWindowUtils.ShallWarnAboutDiscSpace.
            // This method only builds the message, which names the root of the drive holding
            // TempPath, for example "C:\" for a temp folder on drive C.
            if (MainWindowUtils.ShallWarnAboutDiscSpace())
            {
                string driveLetter = Directory.GetDirectoryRoot(HeliumGlobal.Instance.TempPath);
                DoNotShowAgainDialog.ShowDoNotShowAgainDialog("DISCSPACE", string.Empty, "Low disk space", true, "Please note that you have less than 40Mb free on your system drive.\nWe recommend you to free some disk space on drive: " + driveLetter);
            }
        }

        /// <summary>
        /// Removes orphaned albums, clears new artists and repairs artist ratings
        /// </summary>
        public static async Task OptimizeDatabaseOnStartup()
        {
            // The three repairs run one after another, each awaited before the next starts. The
            // ratings repair uses whatever ActiveUserId holds at the time of the call.
            IOptimizeDatabaseRepository optimizeRepository = ServiceLocator.Instance.Resolve<IOptimizeDatabaseRepository>();
            await optimizeRepository.RemoveOrphanedAlbums();
            await optimizeRepository.ClearNewArtists();
            await optimizeRepository.RepairArtistRatings(HeliumGlobal.Instance.ActiveUserId);
        }

        /// <summary>
        /// Repairs artist mappings for albums
        /// </summary>
        public static async Task RepairAbums(GeneralBusiness gb)
        {
            // Failures are logged as a warning with the stack trace and not rethrown, so the
            // caller carries on as if the repair succeeded.
            try
            {
                await gb.RepairArtistAlbumAsync();
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("Error repairing ratings: " + ex.Message + " st:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Preloads all db entities into cache memory
        /// Setup the default picture folders
        /// Caches all artist pictures as thumbs
        /// Caches all label pictures as thumbs
        /// Caches all album pictures as thumbs
        /// </summary>
        public static async Task PreloadCacheData()
        {
            // Runs in three timed phases: loading the entity caches, optionally building the
            // picture cache, then caching album-artist data. Each phase's elapsed milliseconds are
            // logged, and any exception is logged and then rethrown to the caller.
            IImLog log = ServiceLocator.Instance.Log;
            try
            {
                IArtistViewBusiness arb = ServiceLocator.Instance.ArtistViewBusiness;
                ITrackViewBusiness tb = ServiceLocator.Instance.TrackViewBusiness;
                IAlbumViewBusiness ab = ServiceLocator.Instance.AlbumViewBusiness;
                ILabelViewBusiness lb = ServiceLocator.Instance.LabelViewBusiness;

                Stopwatch sw = new Stopwatch();
                sw.Start();

                // Entity sets load in sequence, tracks first, then albums, artists and labels.
                // Each load finishes before the next begins.
                await tb.CacheAllTracksStartupAsync();
                await ab.GetAllAlbumsStartupAsync();

                await arb.GetAllArtistsStartupAsync(true);
                await lb.GetAllLabelsStartupAsync();
                log.Info($"Cache db entities took {sw.ElapsedMilliseconds}");

                // Runs synchronously once all four entity sets are loaded, passing the shared
                // TagToString converter from the service locator.
                tb.CalculateAllUserTrackFieldsOpt(ServiceLocator.Instance.TagToString);

                sw.Restart();

                string cacheRootFolder = HeliumGlobal.Instance.ImageCacheRootFolder;
                // A fresh picture cache is built when the root folder is missing or a rebuild was
                // requested. For example, if the folder exists but ForceCachePictures is true,
                // newCache is still true.
                bool newCache = !Directory.Exists(cacheRootFolder) || HeliumGlobal.Instance.ForceCachePictures;

                if (newCache)
                {
                    // The force flag is cleared before the folders are attempted, so a requested
                    // rebuild is tried only once even if creating the folders then fails.
                    HeliumGlobal.Instance.ForceCachePictures = false;

                    try
                    {
                        // CreateDirectory does nothing for a folder that already exists, which
                        // matters when the rebuild was forced on an existing cache.
                        _ = Directory.CreateDirectory(cacheRootFolder);
                        SetupCacheFolders(cacheRootFolder);
                    }
                    catch (Exception ioEx) when (ioEx is UnauthorizedAccessException or IOException or NotSupportedException)
                    {
                        // Clearing newCache here skips the picture downloads below, while the
                        // entity caches loaded above stay valid.
                        log.Warning($"Cannot create picture cache folder '{cacheRootFolder}': {ioEx.Message}. Picture caching will be skipped.");
                        newCache = false;
                    }

                    // When picture support mode is on, folders are still created (above) but download and caching are skipped.
                    if (newCache && !HeliumGlobal.Instance.PictureSupportMode)
                    {
                        //Attach splash screen text update
                        ab.SplashUpdateAction += s => SplashScreenHelper.ShowText(s);
                        // Progress text from all three services is routed to the splash screen
                        // while the pictures are cached.
                        arb.SplashUpdateAction += s => SplashScreenHelper.ShowText(s);
                        lb.SplashUpdateAction += s => SplashScreenHelper.ShowText(s);

                        // Album, artist and label pictures are cached in parallel on the thread
                        // pool. WhenAll waits for all three, and if any of them faults, the
                        // exception surfaces here and reaches the outer catch.
                        Task[] tasks =
                        [
                            Task.Run(() => ab.CacheAllAlbumPictures()),
                            Task.Run(() => arb.CacheAllArtistPictures()),
                            Task.Run(() => lb.CacheAllLabelPictures())
                        ];
                        await Task.WhenAll(tasks.AsSpan());
                    }
                }

                // This timing covers folder creation and any picture caching; it is near zero when
                // no new cache was needed.
                log.Info($"Cache root: {sw.ElapsedMilliseconds}");
                sw.Restart();

                // Album-artist data and mappings are cached on every start, whether or not
                // pictures were rebuilt.
                await arb.CacheAllAlbumArtistsAsync();
                await arb.CacheAllAlbumArtistsMappingsAsync();

                log.Info($"Cache pics: {sw.ElapsedMilliseconds}");
                sw.Restart();
            }
            catch (Exception)
            {
                // The bare throw rethrows the original exception with its stack, so the caller
                // still sees the failure after the warning.
                log.Warning("PreloadCacheData failed.");
                throw;
            }
        }

        /// <summary>
        /// Creates required cache folders
        /// </summary>
        public static void SetupCacheFolders(string cacheRootFolder)
        {
            //create sub folders
            for (int i = 0; i < 3000; i++)
            {
                // Creates 3000 subfolders named from the indices 0, 1000, 2000 up to 2,999,000 (i
                // = 2999), skipping any that already exist. The names themselves come from
                // TalrofenHelpers.IndexFolderName.
                string subFolderName = TalrofenHelpers.IndexFolderName(i * 1000); //0,1000,2000,..
                string fullPath = Path.Combine(cacheRootFolder, subFolderName);
                if (!Directory.Exists(fullPath))
                {
                    _ = Directory.CreateDirectory(fullPath);
                }
            }
        }

        /// <summary>
        /// Checks if there are files marked as dirty in the database.
        /// Flushes all changed tags to the actual files.
        /// Then clears the dirty flags.
        /// </summary>
        public static async Task CheckDirtyItemsAsync()
        {
            // The whole flush sits in one try. Any exception skips the final ClearDirtyItemsAsync,
            // so the dirty flags stay set.
            try
            {
                ITrackViewBusiness tb = ServiceLocator.Instance.TrackViewBusiness;
                IImLog log = ServiceLocator.Instance.Log;

                // Only tracks returned by GetDirtyBpmItemsAsync are written. With none returned,
                // the flags are still cleared before returning.
                List<HeliumTrack> dirtyItems = await tb.GetDirtyBpmItemsAsync();
                if (dirtyItems.Count == 0)
                {
                    await tb.ClearDirtyItemsAsync();
                    return;
                }

                log.Info($"CheckDirtyItemsAsync: {dirtyItems.Count} dirty item(s) found — flushing all tags to audio files.");
                // Collects one entry per track that is written. Each entry carries the temp file
                // names where the rebuilt tags are staged for UpdateTagsInDatabase.
                IMFileList imFileList = new IMFileList();

                // One audio-file object is reused for every track, loading each file in turn over
                // the previous one.
                ZalreLia.IMAudioFile imCompare = AudioFileFactory.GetInstance(false);
                foreach (HeliumTrack track in dirtyItems)
                {
                    // Missing files are skipped with a warning before anything is added to the
                    // file list.
                    if (!File.Exists(track.FullFilename))
                    {
                        log.Warning("CheckDirtyItemsAsync: file not found, skipping — " + track.FullFilename);
                        continue;
                    }

                    // Prefer the cached entity over the DB instance when writing tags.
                    HeliumTrack? trackFromCache = tb.FromCacheById(track.DetailId);
                    // Tracks absent from the track cache are skipped as well, since the tag values
                    // are taken from the cached entity.
                    if (trackFromCache is null)
                    {
                        log.Warning($"CheckDirtyItemsAsync: track not in cache (id={track.DetailId}), skipping");
                        continue;
                    }

                    try
                    {
                        // The entry just added is fetched as the last element of FileList and
                        // flagged as changed.
                        imFileList.AddItem(track.FullFilename, track.DetailId, true);
                        Models.Helpers.IMFileItem imFile = imFileList.FileList[imFileList.FileList.Count - 1];
                        imFile.IsChanged = true;

                        // Loads the file's tags, moves them to ID3v2, overwrites the fields from
                        // the cached track and stages the result at TempFilename. The ID3v1 copy
                        // is taken after the mapping and staged at TempFilenameId3v1.
                        imCompare.LoadFile(track.FullFilename, false);
                        imCompare.CopyActiveTagTypeToId3V2();
                        imCompare.MapFromHeliumTrack(trackFromCache);
                        imCompare.SaveId3V2CacheAsFile(imFile.TempFilename, true);
                        imCompare.CopyToId3V1();
                        imCompare.SaveId3V1CacheAsFile(imFile.TempFilenameId3v1, true);
                    }
                    catch (Exception ex)
                    {
                        // A failure for one track is logged and the loop moves on to the next
                        // track.
                        log.Warning("CheckDirtyItemsAsync: failed to build tag cache for " + track.FullFilename + " — " + ex.Message);
                    }
                }

                // Skipped when every dirty track was filtered out above, so no write is started
                // for an empty list.
                if (imFileList.FileList.Count > 0)
                {
                    await GeneralToolHelpers.UpdateTagsInDatabase(imFileList, false, null, false);
                }

                // Re-queue play counts to be written to the tags (the play-count job writes NewValue), unless Options says
                // not to save them there.
                foreach (HeliumTrack track in dirtyItems.Where(t => t.PlayCounter > 0 && !HeliumGlobal.Instance.DoNotSavePcntToTags))
                {
                    // Each positive play count is queued as an UpdatePlaycounter job carrying the
                    // current count, the track and its file name.
                    ServiceLocator.Instance.PendingJobQueue.EnqueueJobItem(PendingJobTypes.UpdatePlaycounter, track, track.PlayCounter, track.FullFilename, string.Empty, string.Empty);
                }

                // Flags are cleared only after the tag writes and play-count queuing have finished
                // without an exception.
                await tb.ClearDirtyItemsAsync();
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("CheckDirtyItemsAsync failed, dirty items will be retried on next startup: " + ex.Message);
            }
        }

        /// <summary>
        /// Restores the last view shown in the application
        /// </summary>
        public static async void RestoreLastView()
        {
            // As an async void method, its exceptions cannot be awaited by the caller, so the
            // whole body is wrapped to log failures and fall back to the albums view.
            try
            {
                IAlbumViewBusiness ab = ServiceLocator.Instance.AlbumViewBusiness;
                IArtistViewBusiness arb = ServiceLocator.Instance.ArtistViewBusiness;
                ILabelViewBusiness lb = ServiceLocator.Instance.LabelViewBusiness;
                ITrackViewBusiness tb = ServiceLocator.Instance.TrackViewBusiness;

                IMainWindow? mainWindow = GeneralAppHelpers.GetMainWindow;
                if (mainWindow is null)
                {
                    ServiceLocator.Instance.Log.Warning("RestoreLastView: MainWindow is null, cannot restore view");
                    return;
                }

                // LastView is stored as a number and cast to ViewTypes. A value with no matching
                // case reaches the default branch and opens the albums view.
                ViewTypes lastView = (ViewTypes)HeliumGlobal.Instance.LastView;
                switch (lastView)
                {
                    case ViewTypes.AlbumDetails:
                        // Each detail view reopens only if its entity is still found through the
                        // business service's lookup; otherwise the albums list is shown instead.
                        HeliumAlbum? album = ab.AlbumFromCache(HeliumGlobal.Instance.LastAlbumId);
                        if (album is null)
                        {
                            mainWindow.ShowAlbumsView(new NavFilterArguments() { FilterTypes = NavFilterTypes.None });
                            break;
                        }

                        mainWindow.ShowAlbumsDetails(album.AlbumId);
                        break;
                    case ViewTypes.ArtistDetails:
                        HeliumArtist? artist = arb.GetArtistByIdFromCache(HeliumGlobal.Instance.LastArtistId);
                        if (artist is null)
                        {
                            mainWindow.ShowAlbumsView(new NavFilterArguments() { FilterTypes = NavFilterTypes.None });
                            break;
                        }

                        mainWindow.ShowArtistDetails(artist.ArtistId);
                        break;
                    case ViewTypes.LabelDetails:
                        HeliumLabel? label = lb.LabelFromCache(HeliumGlobal.Instance.LastLabelId);
                        if (label is null)
                        {
                            mainWindow.ShowAlbumsView(new NavFilterArguments() { FilterTypes = NavFilterTypes.None });
                            break;
                        }

                        mainWindow.ShowLabelDetails(label.LabelId);
                        break;
                    case ViewTypes.TrackDetails:
                        HeliumTrack? track = tb.GetTrackById(HeliumGlobal.Instance.LastTrackId);
                        if (track is null)
                        {
                            mainWindow.ShowAlbumsView(new NavFilterArguments() { FilterTypes = NavFilterTypes.None });
                            break;
                        }

                        mainWindow.ShowTrackDetails(HeliumGlobal.Instance.LastTrackId);
                        break;
                    case ViewTypes.MusicExplorer:
                        await mainWindow.ShowMusicExplorerAsync(string.Empty);
                        break;
                    case ViewTypes.Albums:
                        mainWindow.ShowAlbumsView(new NavFilterArguments() { FilterTypes = NavFilterTypes.None });
                        break;
                    case ViewTypes.Artists:
                        mainWindow.ShowArtistsView(new NavFilterArguments() { FilterTypes = NavFilterTypes.None });
                        break;
                    case ViewTypes.Labels:
                        mainWindow.ShowLabelsView();
                        break;
                    case ViewTypes.Tracks:
                        await mainWindow.ShowTracksView(new NavFilterArguments() { FilterTypes = NavFilterTypes.None });
                        break;
                    case ViewTypes.PlayQueue:
                        // The play queue gets its own view only when it is not docked; when it is
                        // docked, the albums view is shown.
                        if (!HeliumGlobal.Instance.PlayQueueIsDocked)
                        {
                            mainWindow.ShowPlayQueueView();
                            break;
                        }

                        mainWindow.ShowAlbumsView(new NavFilterArguments() { FilterTypes = NavFilterTypes.None });
                        break;
                    case ViewTypes.Playlists:
                        mainWindow.ShowPlaylistsView();
                        break;
                    case ViewTypes.Genres:
                        await mainWindow.ShowGenresView(string.Empty);
                        break;
                    case ViewTypes.Years:
                        await mainWindow.ShowYearsView(-1);
                        break;
                    case ViewTypes.MyComputerView:
                        mainWindow.ShowMyComputerView(string.Empty);
                        break;
                    default:
                        mainWindow.ShowAlbumsView(new NavFilterArguments() { FilterTypes = NavFilterTypes.None });
                        break;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("Error in restore view: " + ex.Message);
                // The fallback fetches the main window again and shows the unfiltered albums view.
                GeneralAppHelpers.GetMainWindow.ShowAlbumsView(new NavFilterArguments() { FilterTypes = NavFilterTypes.None });
            }
        }

        /// <summary>
        /// Checks if the user needs to login.
        /// This will also prepopulate some singleton logic
        /// </summary>
        public static void CheckLogin(MainVm vm)
        {
            IUserManager userMan = ServiceLocator.Instance.UserManager;
            IGlobalState state = ServiceLocator.Instance.Resolve<IGlobalState>();

            // A stored index past the end of the user list is reset to 0 and saved. For example,
            // with 3 users and index 5, index becomes 0.
            int index = HeliumGlobal.Instance.ActiveUserIndex;
            if (index > userMan.Users.Count - 1)
            {
                HeliumGlobal.Instance.ActiveUserIndex = 0;
                index = 0;
            }

            // With a non-negative index this is false only when the user list is empty, which
            // leads to the branch further down.
            if (index < userMan.Users.Count)
            {
                TagUser user = userMan.Users[index];
                // Picks one of three ways in: auto-login uses the stored user, a single user
                // without a password is let in directly, and everyone else goes through the login
                // window.
                if (!HeliumGlobal.Instance.AutoLogin)
                {
                    if (userMan.Users.Count == 1 && string.IsNullOrEmpty(userMan.Users[0].Password))
                    {
                        //Don't ask for password, this user does not require one
                        HeliumGlobal.Instance.ActiveUserId = user.UserId;
                        HeliumGlobal.Instance.UpdateDefaultHeliumUser(user);
                    }
                    else
                    {
                        // Cancelling the login window throws StartupException with CancelLogin, so
                        // nothing after this point runs.
                        if (!LoginWindow.Login())
                        {
                            throw new StartupException(StartupExceptionReason.CancelLogin);
                        }

                        // The user is looked up again by ActiveUserIndex after the dialog closes
                        // rather than reusing user, so the stored index at this point decides who
                        // becomes the default user.
                        TagUser selUser = userMan.GetUserByIndex(HeliumGlobal.Instance.ActiveUserIndex);

                        HeliumGlobal.Instance.UpdateDefaultHeliumUser(selUser);
                    }
                }
                else
                {
                    HeliumGlobal.Instance.ActiveUserId = user.UserId;
                    HeliumGlobal.Instance.UpdateDefaultHeliumUser(user);
                }
            }
            else
            {
                // Reached when the user list is empty. The id falls back to 1 and the index to 0,
                // and FirstOrDefault guards the default-user update.
                HeliumGlobal.Instance.ActiveUserId = 1;
                HeliumGlobal.Instance.ActiveUserIndex = 0;
                TagUser? firstUser = userMan.Users.FirstOrDefault();
                if (firstUser is not null)
                {
                    HeliumGlobal.Instance.UpdateDefaultHeliumUser(firstUser);
                }
            }

            // Rights are read for ActiveUserId, so this must follow the user selection above.
            // Constraints are loaded right after.
            PopulateUserRights();
            PopulateConstraints();

            // With no users at all, the id and index are forced back to 1 and 0 instead of asking
            // the view model to set an active user.
            if (userMan.Users.Count == 0 && HeliumGlobal.Instance.ActiveUserIndex == 0)
            {
                //Failsafe if all users are removed with all users accidentely
                HeliumGlobal.Instance.ActiveUserId = 1;
                HeliumGlobal.Instance.ActiveUserIndex = 0;
            }
            else
            {
                vm.SetActiveUser();
            }

            // Service settings are loaded last, once the active user and rights are in place.
            ServiceLocator.Instance.ServiceSettings.LoadSettings();
        }

        /// <summary>
        /// Populates constraints for max track length and max file sizes
        /// </summary>
        private static void PopulateConstraints()
        {
            // Builds its own GeneralBusiness from the resolved connection properties, log and
            // generator, then hands both constraint dictionaries to AddingHelpers.
            IFromGenerator fg = ServiceLocator.Instance.Resolve<IFromGenerator>();
            GeneralBusiness gb = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log, fg);
            Dictionary<string, int> detailConstraints = gb.PopulateDetailConstraints();
            Dictionary<string, int> albumConstraints = gb.PopulateAlbumConstraints();
            AddingHelpers.PopulateMetaDataConstraints(detailConstraints, albumConstraints);
        }

        /// <summary>
        /// Populate user rights to global object
        /// </summary>
        internal static void PopulateUserRights()
        {
            // Builds a fresh GeneralBusiness each call, like PopulateConstraints, and replaces the
            // global permissions with those of the current ActiveUserId.
            IFromGenerator fg = ServiceLocator.Instance.Resolve<IFromGenerator>();
            GeneralBusiness gb = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log, fg);
            Helium.Abstractions.Models.UserPermissions up = gb.PopulateUserRights(HeliumGlobal.Instance.ActiveUserId);
            HeliumGlobal.Instance.ActiveUserPermissions = up;
        }

        /// <summary>
        /// Check for updates at startup
        /// </summary>
        public static async Task CheckForUpdates(bool broadcast)
        {
            // The broadcast flag is passed straight through. Nothing runs when automatic update
            // checks are disabled.
            if (!HeliumGlobal.Instance.DisableAutoCheckForUpdates)
                await UpdateChecker.CheckForUpdates(broadcast);
        }

        /// <summary>
        /// Registers all global hotkeys
        /// </summary>
        public static void RegisterHotkeys(MainVm vm)
        {
            // The flag is set before any key is bound, so a call made while a registration has
            // already happened returns at once.
            if (_hotkeysRegistered) return;
            _hotkeysRegistered = true;

            IImLog log = ServiceLocator.Instance.Log;

            try
            {
                // Each hotkey has its own try, so an already-taken key logs a warning and the rest
                // are still registered. Play/pause calls the captured view model, while next and
                // previous look the main window up when the key is pressed.
                NHotkey.Wpf.HotkeyManager.Current.AddOrReplace(HK_PLAYPAUSE, Key.MediaPlayPause, ModifierKeys.None, (_, _) =>
                {
                    vm.PlayExecute(null);
                });
            }
            catch (NHotkey.HotkeyAlreadyRegisteredException)
            {
                log.Warning("Unable to register PlayPauseToggle");
            }

            try
            {
                NHotkey.Wpf.HotkeyManager.Current.AddOrReplace(HK_NEXT, Key.MediaNextTrack, ModifierKeys.None, (_, _) =>
                {
                    GeneralAppHelpers.GetMainWindow.PlayNextTrack();
                });
            }
            catch (NHotkey.HotkeyAlreadyRegisteredException)
            {
                log.Warning("Unable to register Next");
            }

            try
            {
                NHotkey.Wpf.HotkeyManager.Current.AddOrReplace(HK_PREV, Key.MediaPreviousTrack, ModifierKeys.None, (_, _) =>
                {
                    GeneralAppHelpers.GetMainWindow.PlayPreviousTrack();
                });
            }
            catch (NHotkey.HotkeyAlreadyRegisteredException)
            {
                log.Warning("Unable to register Prev");
            }

            try
            {
                // Alt+Shift combined with the OEM 1 and OEM 2 keys; which physical keys these are
                // depends on the keyboard layout.
                NHotkey.Wpf.HotkeyManager.Current.AddOrReplace(HK_RATE1, Key.Oem1, ModifierKeys.Alt | ModifierKeys.Shift, (_, _) =>
                {
                });
            }
            catch (NHotkey.HotkeyAlreadyRegisteredException)
            {
                log.Warning("Unable to register RATE1");
            }

            try
            {
                NHotkey.Wpf.HotkeyManager.Current.AddOrReplace(HK_RATE2, Key.Oem2, ModifierKeys.Alt | ModifierKeys.Shift, (_, _) =>
                {
                });
            }
            catch (NHotkey.HotkeyAlreadyRegisteredException)
            {
                log.Warning("Unable to register RATE2");
            }
        }

        /// <summary>
        /// Clears the flag and removes the three media-key bindings by name.
        /// </summary>
        private static void UnregisterHotkeys()
        {
            _hotkeysRegistered = false;
            NHotkey.Wpf.HotkeyManager.Current.Remove(HK_PLAYPAUSE);
            NHotkey.Wpf.HotkeyManager.Current.Remove(HK_NEXT);
            NHotkey.Wpf.HotkeyManager.Current.Remove(HK_PREV);
        }

        /// <summary>
        /// Brings registration in line with UseGlobalHotkeys: registered but turned off
        /// unregisters, unregistered but turned on registers, and every other combination does
        /// nothing.
        /// </summary>
        public static void ReRegisterHotkeys(MainVm vm)
        {
            if (_hotkeysRegistered)
            {
                if (!HeliumGlobal.Instance.UseGlobalHotkeys)
                {
                    UnregisterHotkeys();
                }
            }
            else
            {
                if (HeliumGlobal.Instance.UseGlobalHotkeys)
                    RegisterHotkeys(vm);
            }
        }

        /// <summary>
        /// Maps all keyboard shortcuts.
        /// </summary>
        public static void BindShortCuts(UIElement bindElement, MainVm vm)
        {
            // The collection initializer adds entries one by one, so listing the same
            // AvailableKeyCommands value twice would throw when this runs. The keys each command
            // gets are decided by KeyMapper.
            Dictionary<AvailableKeyCommands, RelayCommand> commandMapping = new Dictionary<AvailableKeyCommands, RelayCommand>()
            {
                { AvailableKeyCommands.PlayQueue, vm.ShowPqCommand },
                { AvailableKeyCommands.NowPlaying, vm.ToggleNowPlayingCommand },
                { AvailableKeyCommands.AdvancedSearch, vm.AdvancedSearchCommand },
                { AvailableKeyCommands.LibraryManagement, vm.LibraryManagementCommand },
                { AvailableKeyCommands.AddToLibrary, vm.AddToDatabaseCommand },
                { AvailableKeyCommands.TagToFilename, vm.TagToFilenameCommand },
                { AvailableKeyCommands.RunScript, vm.RunScriptCommand },
                { AvailableKeyCommands.Options, vm.SettingsCommand },
                { AvailableKeyCommands.Splitter, vm.SplitFileCommand },
                { AvailableKeyCommands.Converter, vm.ConvertCommand },
                { AvailableKeyCommands.CdRipper, vm.CdRipperCommand },
                { AvailableKeyCommands.UpdateLibrary, vm.UpdateLibraryCommand },
                { AvailableKeyCommands.MusicExplorer, vm.MusicExplorerCommand },
                { AvailableKeyCommands.ReleasesView, vm.ReleasesViewCommand },
                { AvailableKeyCommands.ArtistsView, vm.ArtistsViewCommand },
                { AvailableKeyCommands.LabelsView, vm.LabelsViewCommand },
                { AvailableKeyCommands.TracksView, vm.TracksViewCommand },
                { AvailableKeyCommands.PlaylistsView, vm.PlaylistsViewCommand },
                { AvailableKeyCommands.GenresView, vm.GenresViewCommand },
                { AvailableKeyCommands.YearsView, vm.YearsViewCommand },
                { AvailableKeyCommands.StatisticsView, vm.StatisticsViewCommand },
                { AvailableKeyCommands.SearchResults, vm.SearchResultsCommand },
                { AvailableKeyCommands.ToggleNavigationPaneWidth, vm.ToggleNavigationPaneWidthCommand },
                { AvailableKeyCommands.ToggleGraphicPositionBar, vm.ToggleGraphicPositionBarCommand },
                { AvailableKeyCommands.EditSubtracks, vm.SubtrackCommand },
                { AvailableKeyCommands.AnalyseFiles, vm.AnalyseFilesCommand },
                { AvailableKeyCommands.DownloadAlbumPictures, vm.DownloadAlbumPicturesCommand },
                { AvailableKeyCommands.DownloadArtistPictures, vm.DownloadArtistPicturesCommand },
                { AvailableKeyCommands.EqOptions, vm.EqCommand },
                { AvailableKeyCommands.ToggleEq, vm.ToggleEqualizerCommand },
                { AvailableKeyCommands.CalculateTrackGain, vm.NormalizeCommand },
                { AvailableKeyCommands.CalculateAlbumGain, vm.NormalizeAlbumCommand },
                { AvailableKeyCommands.ExecuteDefaultScript, vm.ExecuteDefaultScriptCommand },
                { AvailableKeyCommands.EditArtist, vm.EditArtistCommand },
                { AvailableKeyCommands.QuickTagEditor, vm.ShowQtCommand },
                { AvailableKeyCommands.MyComputerView, vm.MyComputerViewCommand },
            };

            KeyMapper.MapCommandToKeys(bindElement, commandMapping);
        }

        /// <summary>
        /// Rebuilds the selection from scratch on every change, taking the Tag of each checked
        /// item. It persists the list through the search service and returns it even if saving
        /// failed.
        /// </summary>
        private static List<SimpleSearchField> UpdateSimpleSearchFields(RadMenuItem groupFieldMenuItem)
        {
            List<SimpleSearchField> simpleSearchFields = new List<SimpleSearchField>();
            foreach (object? item in groupFieldMenuItem.Items)
            {
                RadMenuItem? menuItem = item as RadMenuItem;
                if (menuItem is not null && menuItem.IsChecked)
                {
                    simpleSearchFields.Add((SimpleSearchField)menuItem.Tag);
                }
            }

            try
            {
                ISimpleSearchService ss = ServiceLocator.Instance.Resolve<ISimpleSearchService>();
                ss.Save(simpleSearchFields);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("Error in UpdateSimpleSearchFields: " + ex.Message);
            }

            return simpleSearchFields;
        }

        /// <summary>
        /// Builds the search filed menu in the search box.
        /// </summary>
        public static void BuildSearchMenu(RadContextMenu searchContextMenu, RadMenuItem groupFieldMenuItem, List<SimpleSearchField> simpleSearchFields)
        {
            //Add All Fields item
            RadMenuItem resetItem = new RadMenuItem { Header = TranslationHelper.GetString("All", StringCasing.Normal) };
            // Items[0] is taken to be groupFieldMenuItem. This holds when the context menu is
            // empty before this call, because groupFieldMenuItem is the first item added to it
            // below.
            resetItem.Click += (_, _) =>
            {
                RadMenuItem resetMenuItem = (RadMenuItem)searchContextMenu.Items[0];
                if (resetMenuItem is not null)
                {
                    foreach (object? item in resetMenuItem.Items)
                    {
                        // Setting IsChecked on each field raises its Checked handler, so choosing
                        // All re-saves the selection once for every field that changes.
                        if (item is RadMenuItem it)
                        {
                            if (it.IsCheckable)
                            {
                                it.IsChecked = true;
                            }
                        }
                    }
                }
            };
            groupFieldMenuItem.Items.Add(resetItem);

            //Add None item
            RadMenuItem noneItem = new RadMenuItem { Header = TranslationHelper.GetString("None", StringCasing.Normal) };
            // Mirrors the All item, unchecking every checkable field; each change again triggers a
            // save.
            noneItem.Click += (_, _) =>
            {
                RadMenuItem resetMenuItem = (RadMenuItem)searchContextMenu.Items[0];
                if (resetMenuItem is not null)
                {
                    foreach (object? item in resetMenuItem.Items)
                    {
                        if (item is RadMenuItem it)
                        {
                            if (it.IsCheckable)
                            {
                                it.IsChecked = false;
                            }
                        }
                    }
                }
            };
            groupFieldMenuItem.Items.Add(noneItem);
            
            //Add separator
            groupFieldMenuItem.Items.Add(new RadMenuSeparatorItem { });

            //Sort Items
            Dictionary<SimpleSearchField, string> fsd = new Dictionary<SimpleSearchField, string>();
            // Every SimpleSearchField value is paired with its translated name so the menu can be
            // sorted by what the user reads.
            foreach (SimpleSearchField fi in Enum.GetValues(typeof(SimpleSearchField)))
            {
                string translatedField = SimpleFieldTranslator.TranslateField(fi);
                fsd[fi] = translatedField;
            }

            // Sorts by translated text, so the field order follows the current language.
            Dictionary<SimpleSearchField, string> orderedFsd = fsd.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);

            //Prepoulate fields
            foreach (SimpleSearchField s in orderedFsd.Keys)
            {
                bool isChecked = simpleSearchFields.Contains(s);
                // The initial check state comes from the passed list. It is set in the
                // initializer, before the handlers are attached, so building the menu does not
                // trigger a save.
                RadMenuItem fieldItem = new RadMenuItem { Header = orderedFsd[s], Tag = s, IsCheckable = true, IsChecked = isChecked };
                // Reassigning the captured parameter only changes the copy shared by these
                // handlers; the caller's list reference is left as it was.
                fieldItem.Checked += (_, _) =>
                {
                    simpleSearchFields = UpdateSimpleSearchFields(groupFieldMenuItem);
                };
                fieldItem.Unchecked += (_, _) =>
                {
                    simpleSearchFields = UpdateSimpleSearchFields(groupFieldMenuItem);
                };
                fieldItem.IsCheckable = true;
                groupFieldMenuItem.Items.Add(fieldItem);
            }
            searchContextMenu.Items.Add(groupFieldMenuItem);

            searchContextMenu.Items.Add(new RadMenuSeparatorItem());
            RadMenuItem advSearchItem = new RadMenuItem { Header = TranslationHelper.GetString("AdvancedSearch", StringCasing.Normal) };
            advSearchItem.Click += (_, _) =>
            {
                // Opens advanced search through the static MainVm entry point, with no argument.
                MainVm.ExecuteAdvancedSearch(null);
            };
            searchContextMenu.Items.Add(advSearchItem);
            searchContextMenu.Items.Add(new RadMenuSeparatorItem());

            RadMenuItem exactMatchItem = new RadMenuItem { Header = TranslationHelper.GetString("ExactMatches", StringCasing.Normal) };
            exactMatchItem.IsCheckable = true;
            exactMatchItem.IsChecked = HeliumGlobal.Instance.SimpleSearchExact;
            // Copies the item's IsChecked into SimpleSearchExact whenever the item is clicked.
            exactMatchItem.Click += (sender, _) =>
            {
                if (sender is RadMenuItem m)
                {
                    HeliumGlobal.Instance.SimpleSearchExact = m.IsChecked;
                }
            };
            searchContextMenu.Items.Add(exactMatchItem);
        }

        /// <summary>
        /// Maps a bool to visibility
        /// True = Visibility.Visible
        /// False = Visibility.Collapsed
        /// </summary>
        public static Visibility BoolToVis(bool b)
        {
            // Collapsed rather than Hidden, so a false value also removes the element from layout.
            return b ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
