/*
 * Static helpers for a WPF desktop app: file and folder pickers, playlist export, bulk folder copy
 * and delete, and the refresh of in-memory caches after tags are written. The dialog helpers
 * return the user's choice through out parameters or a callback, and CopyFolder and ExportPlaylist
 * build on them. UpdateTagsInDatabase drives the track business through tag writing. It then
 * re-caches albums, artists, tracks and labels, and updates the play queue and the playing track
 * in a fixed order. It ends by queuing pending jobs and publishing events through the event
 * aggregator. Shared state lives in HeliumGlobal settings and in
 * GlobalViewStates.CachedArtistDiscogsMapper, which ApplyStoredDiscogsArtistIds empties after each
 * run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
using Helium.App.Dal.Repositories;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Infrastructure.Startup;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.Business;
using Helium.Core.Utils;
using BrateRix.Abstractions.Entities.Enums;
using Microsoft.Win32;
using NeonScripting.Models;

namespace Helium.App.Helpers;

public static class GeneralToolHelpers
{
    /// <summary>
    /// Both hold null until AssignFolders runs; SaveFolders writes back whatever they hold at that
    /// moment.
    /// </summary>
    private static string LastUsedFolderFiles { get; set; } = null!;
    private static string LastUsedFolder { get; set; } = null!;

    /// <summary>
    /// Loads the two remembered folders from the global settings into the private properties; call
    /// it before SaveFolders so nulls are not written back.
    /// </summary>
    public static void AssignFolders()
    {
        LastUsedFolder = HeliumGlobal.Instance.LastUsedFolder;
        LastUsedFolderFiles = HeliumGlobal.Instance.LastSelectFolder;
    }

    public static void SaveFolders()
    {
        HeliumGlobal.Instance.LastUsedFolder = LastUsedFolder;
        HeliumGlobal.Instance.LastSelectFolder = LastUsedFolderFiles;
    }

    /// <summary>
    /// The dialog runs on the UI thread, so this may be called from a worker. completeAction runs
    /// only when the user confirms; on cancel nothing is called. The dialog opens in initialDirectory.
    /// </summary>
    public static void SelectFolder(string initialDirectory, Action<string> completeAction, string title = "")
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            var folderBrowserDialog = new OpenFolderDialog
            {
                InitialDirectory = initialDirectory,
                Title = title
            };
            if (folderBrowserDialog.ShowDialog() == true)
            {
                completeAction(folderBrowserDialog.FolderName);
            }
        });
    }

    /// <summary>
    /// Modal to the main window, so it must run on the UI thread. Returns false and leaves result
    /// empty on cancel; on confirm, result is the chosen full path.
    /// </summary>
    public static bool OpenFileDialogNew(out string result, string initialDir = "", string title = "", string filter = "", string defaultExt = "")
    {
        result = string.Empty;
        var ofd = new OpenFileDialog
        {
            InitialDirectory = initialDir,
            Title = title,
            Filter = filter,
            DefaultExt = defaultExt
        };

        if (ofd.ShowDialog(Application.Current.MainWindow) == true)
        {
            result = ofd.FileName;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The parameter order differs from OpenFileDialogNew (filter comes first), and no initial
    /// directory is set. The title is assigned only when non-empty, so an empty title keeps the
    /// dialog's default caption.
    /// </summary>
    public static bool OpenFileDialogNewMulti(out IEnumerable<string> result, string filter = "", string title = "", string defaultEx = "")
    {
        result = Array.Empty<string>();
        var ofd = new OpenFileDialog
        {
            Filter = filter,
            Multiselect = true,
            DefaultExt = defaultEx
        };
        if (!string.IsNullOrEmpty(title))
        {
            ofd.Title = title;
        }

        if (ofd.ShowDialog(Application.Current.MainWindow) == true)
        {
            result = ofd.FileNames;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same contract as OpenFileDialogNew: true with the chosen path, or false with an empty result
    /// when the user cancels.
    /// </summary>
    public static bool SaveFileDialogNew(out string result, string initialDir = "", string title = "", string filter = "", string defaultExt = "")
    {
        result = string.Empty;
        var sfd = new SaveFileDialog
        {
            InitialDirectory = initialDir,
            Title = title,
            Filter = filter,
            DefaultExt = defaultExt
        };

        if (sfd.ShowDialog(Application.Current.MainWindow) == true)
        {
            result = sfd.FileName;
            return true;
        }

        return false;
    }

    public static void CopyFolder(string sourceFolder)
    {
        // The last copy target is offered only if it still exists on disk; otherwise the picker
        // opens with an empty initial directory.
        var selectedFolder = (!string.IsNullOrEmpty(HeliumGlobal.Instance.LastMeCopyFolder) && Directory.Exists(HeliumGlobal.Instance.LastMeCopyFolder))
            ? HeliumGlobal.Instance.LastMeCopyFolder
            : string.Empty;
        SelectFolder(selectedFolder, (folder) =>
        {
            var destFolder = folder;
            FileOperationAPIWrapper.CopyFolder(sourceFolder, destFolder);
            // The destination is remembered only after a confirmed pick and after the copy call
            // returns.
            HeliumGlobal.Instance.LastMeCopyFolder = destFolder;
        });
    }
   
    /// <summary>
    /// M3U is the default, so any type other than M3U8, PLS or the XML one keeps the .m3u filter.
    /// The save dialog opens with no initial folder and no title.
    /// </summary>
    public static void ExportPlaylist(ScriptExportPlaylistType pt, IEnumerable<INeonTrack> tracks)
    {
        string filter = "M3U files|*.m3u";
        string defExt = ".m3u";
        if (pt == ScriptExportPlaylistType.M3U8)
        {
            filter = "M3U8 files|*.m3u8";
            defExt = ".m3u8";
        }
        else if (pt == ScriptExportPlaylistType.PLS)
        {
            filter = "PLS files|*.pls";
            defExt = ".pls";
        }
        else if (pt == ScriptExportPlaylistType.Rekordbox)
        {
            filter = "Rekordbox XML files|*.xml";
            defExt = ".xml";
        }

        if (SaveFileDialogNew(out var destFile, "", "", filter, defExt))
        {
            var exporter = pt switch
            {
                ScriptExportPlaylistType.M3U8 => new M3UExporter(true),
                ScriptExportPlaylistType.M3U => new M3UExporter(false),
                ScriptExportPlaylistType.PLS => (IPlaylistExport)new PlsExporter(),
                ScriptExportPlaylistType.Rekordbox => new RekordboxXmlExporter(),
                _ => (IPlaylistExport)null
            };
            // The settings flag is negated, so extended info is written unless it is excluded. If
            // no exporter matches, the null-conditional yields null rather than false, so nothing
            // is written and no message is shown. Only an explicit false from the exporter
            // triggers the error box.
            if (exporter?.ExportPlaylist(destFile, HeliumGlobal.Instance.ExportWithRelativePathsInPlaylists, tracks,
                    !HeliumGlobal.Instance.ExcludeExtendedPlaylistInfoDuringExport) == false)
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    MessageBox.Show("Could not export playlist.\nPlease see the lg for details.");
                });
            }
        }
    }
    /// <summary>
    /// Same exporter choice and settings as the dialog overload, but it writes straight to filename
    /// without asking the user.
    /// </summary>
    public static void ExportPlaylist(ScriptExportPlaylistType pt, IEnumerable<INeonTrack> tracks, string filename)
    {
        var exporter = pt switch
        {
            ScriptExportPlaylistType.M3U8 => new M3UExporter(true),
            ScriptExportPlaylistType.M3U => new M3UExporter(false),
            ScriptExportPlaylistType.PLS => (IPlaylistExport)new PlsExporter(),
            ScriptExportPlaylistType.Rekordbox => new RekordboxXmlExporter(),
            _ => (IPlaylistExport)null
        };
        if (exporter?.ExportPlaylist(filename, HeliumGlobal.Instance.ExportWithRelativePathsInPlaylists, tracks,
                !HeliumGlobal.Instance.ExcludeExtendedPlaylistInfoDuringExport) == false)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                MessageBox.Show("Could not export playlist.\nPlease see the lg for details.");
            });
        }
    }

    /// <summary>
    /// Copies only the top-level files of sourceFolder, not subfolders.
    /// </summary>
    public static void CopyAllFilesFromFolder(string sourceFolder, string destFolder)
    {
        Directory.CreateDirectory(destFolder);

        var files = Directory.GetFiles(sourceFolder);

        ServiceLocator.Instance.Log.Info($"Found: {files.Length}");

        // Half the logical processors, clamped to 4..8: for example, 6 cores give 3, raised to 4;
        // 24 cores give 12, capped at 8.
        var options = new ParallelOptions
        {
            MaxDegreeOfParallelism = Math.Clamp(Environment.ProcessorCount / 2, 4, 8)
        };

        Parallel.ForEach(files, options, file =>
        {
            var fileName = Path.GetFileName(file);
            var destFile = Path.Combine(destFolder, fileName);

            try
            {
                if (HeliumGlobal.Instance.ExtendedLogging)
                {
                    ServiceLocator.Instance.Log.Info("Copy " + file + " to " + destFile);
                }

                // File.Copy is called without overwrite, so a file already at the destination
                // throws. The catch logs a warning and the loop goes on with the other files.
                File.Copy(file, destFile);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("Error copying picture: " + ex.Message);
            }
        });
    }

    /// <summary>
    /// A missing source returns silently. Directories are created before any file is copied, so
    /// every target folder exists when the parallel file copies start.
    /// </summary>
    public static void CopyFolderAndSubFolders(string sourceFolder, string destFolder)
    {
        if (!Directory.Exists(sourceFolder))
        {
            return;
        }

        var options = new ParallelOptions
        {
            MaxDegreeOfParallelism = Math.Clamp(Environment.ProcessorCount / 2, 4, 8)
        };

        // Create directories in parallel
        var allDirs = Directory.GetDirectories(sourceFolder, "*.*", SearchOption.AllDirectories);
        Parallel.ForEach(allDirs, options, dirPath =>
        {
            // The target path is built by text replacement of the source prefix: with source C:\a
            // and destination D:\b, C:\a\x\y becomes D:\b\x\y.
            Directory.CreateDirectory(dirPath.Replace(sourceFolder, destFolder));
        });

        // Copy files in parallel with standard copy
        var allFiles = Directory.GetFiles(sourceFolder, "*.*", SearchOption.AllDirectories);
        Parallel.ForEach(allFiles, options, newPath =>
        {
            try
            {
                // An IOException, such as from an existing target file, is ignored, so that file
                // is left as it was. Other exception types are not caught here.
                File.Copy(newPath, newPath.Replace(sourceFolder, destFolder));
            }
            catch (IOException)
            {
            }
        });
    }

    /// <summary>
    /// Removes dir and every nested directory that is empty, working bottom-up. Access,
    /// missing-folder and in-use errors are ignored.
    /// </summary>
    public static void DeleteEmptyDirs(string dir)
    {
        if (string.IsNullOrEmpty(dir))
        {
            throw new ArgumentException("Starting directory is a null reference or an empty string", "dir");
        }

        try
        {
            foreach (var d in Directory.EnumerateDirectories(dir))
            {
                // Recursion comes first so children are deleted before the parent is checked. For
                // a\b\c with no files, c goes, then b, then a itself.
                DeleteEmptyDirs(d);
            }

            var entries = Directory.EnumerateFileSystemEntries(dir);

            if (!entries.Any())
            {
                try
                {
                    Directory.Delete(dir);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
        catch (UnauthorizedAccessException) { }
        catch (DirectoryNotFoundException)
        {
        }
    }

    /// <summary>
    /// Clears the directory's contents and then removes it. Errors from deleting files or
    /// subfolders propagate to the caller; only a failure of the final delete is logged.
    /// </summary>
    public static void DeleteDirectory(string path)
    {
        var directory = new DirectoryInfo(path);

        foreach (var file in directory.GetFiles()) file.Delete();
        foreach (var subDirectory in directory.GetDirectories()) subDirectory.Delete(true);

        try
        {
            Directory.Delete(path);
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("Cannot delete directory: " + ex.Message);
        }
    }

    /// <summary>
    /// Writes changed tags and brings every cache and view into line with them, publishing events
    /// as it goes. If anything throws, an error box is shown on the UI thread, and the
    /// FilesTaggedEvent is still published when updateUi is set.
    /// </summary>
    public static async Task UpdateTagsInDatabase(IMFileList fileList, bool updateUi = true,
        List<int>? idsToDelete = null, bool doNotQueueJobs = false)
    {
        try
        {
            var player = ServiceLocator.Instance.BassPlayer;

            var masterSw = new Stopwatch();
            masterSw.Start();

            var sw = new Stopwatch();
            var log = ServiceLocator.Instance.Log;
            if (updateUi)
            {
                GeneralAppHelpers.GetMainWindow.UpdateStatusbarStatus(TranslationHelper.GetString("UpdatingDatabase", StringCasing.Normal));
            }

            var tb = ServiceLocator.Instance.TrackViewBusiness;
            sw.Start();
            var pendingJobQueue = ServiceLocator.Instance.PendingJobQueue;

            Dictionary<string, string> orgFilenames = new();
            foreach (var f in fileList.FileList)
            {
                // Items with no positive DatabaseId are outside the library; their Filename and
                // TempFilename pairs are sent to the file browser view so it can refresh.
                if (f.DatabaseId <= 0)
                {
                    orgFilenames[f.Filename] = f.TempFilename;
                }
            }

            if (orgFilenames.Keys.Count > 0)
            {
                ServiceLocator.Instance.Log.Info($"---Propagating {orgFilenames.Keys.Count} file changes to My Computer");
                await ServiceLocator.Instance.EventAggregator.PublishAsync(new RefreshMyComputerEvent
                {
                    Payload = orgFilenames
                });
            }

            // When every item is outside the library, tags are written only through the pending
            // job queue. The return skips the cache refresh and also the final FilesTaggedEvent.
            if (!doNotQueueJobs && fileList.AllItemsAreNotInDatabase)
            {
                ServiceLocator.Instance.Log.Info("---Specific MyComputer branch");
                pendingJobQueue.AddJobs(fileList);
                await ServiceLocator.Instance.EventAggregator.PublishAsync(new CommitPendingJobsEvent());
                return;
            }
            else
            {
                SJL("InitialTaggingWork", ref sw);
                var cp = ServiceLocator.Instance.Resolve<IConnectionProps>();

                if (updateUi)
                {
                    GeneralAppHelpers.GetMainWindow.UpdateStatusbarStatus(TranslationHelper.GetString("UpdatingPendingJobs", StringCasing.Normal));
                }

                // The callback runs inside the business's connection and transaction, so album
                // pictures are updated within the same unit of work as the tags.
                await tb.UpdateTagsOnFiles(fileList, (newPicture, albumId, con, trans) =>
                {
                    SelectPictureFileHelper.UpdateAlbumPicture(
                        ServiceLocator.Instance.AlbumViewBusiness.AlbumFromCache(albumId),
                        newPicture, con, trans);
                }, cp);

                SJL("UpdateTagsOnFiles", ref sw);

                // Albums, artists, tracks, user fields and labels are re-cached from the Affected
                // sets that UpdateTagsOnFiles filled in, so this order must stay after that call.
                var task = ServiceLocator.Instance.AlbumViewBusiness.RecacheAlbumsAsync(tb.AffectedAlbumIds.ToList())
                    .ConfigureAwait(false);
                await task;

                SJL("RecacheAlbums", ref sw);

                var arb = ServiceLocator.Instance.ArtistViewBusiness;

                // A failed artist re-cache is logged and does not stop the remaining steps.
                try
                {
                    await arb.RecacheArtistsAsync(tb.AffectedArtists);
                    SJL($"RecacheArtists, count:{tb.AffectedArtists.Count}", ref sw);

                    await arb.CacheAllAlbumArtistsAsync();
                    SJL("CacheAllAlbumArtists", ref sw);

                    await arb.CacheAllAlbumArtistsMappingsAsync();
                    SJL("CacheAllAlbumArtistsMappings", ref sw);
                }
                catch (Exception ex)
                {
                    log.Warning("RecacheArtists: " + ex.Message + " st:" + ex.StackTrace);
                }

                await tb.RecacheTracksAsync(tb.AffectedDetailIds, true);
                SJL($"RecacheTracks, count: {tb.AffectedDetailIds.Count}", ref sw);

                var r = new List<HeliumTrack>();
                foreach (var ad in tb.AffectedDetailIds)
                {
                    var track = tb.FromCacheById(ad);
                    r.Add(track);
                }

                try
                {
                    tb.CalculateUserTrackFields(ServiceLocator.Instance.TagToString, r);
                }
                catch
                {
                    ServiceLocator.Instance.Log.Error("Error setting UserTrackFields");
                }

                SJL("CalculateUserTrackFields", ref sw);

                await ServiceLocator.Instance.LabelViewBusiness.RecacheLabelsByIdAsync(tb.AffectedLabels);
                SJL("RecacheLabelsById", ref sw);

                if (idsToDelete != null)
                {
                    // Ids that were also re-cached are kept in the cache. For example, idsToDelete
                    // [5, 9] with affected ids [9] removes only 5.
                    var toDelete = new List<int>();
                    foreach (var delId in idsToDelete)
                    {
                        if (tb.AffectedDetailIds.IndexOf(delId) == -1)
                        {
                            toDelete.Add(delId);
                        }
                    }

                    tb.RemoveTracksFromCache(toDelete);
                }

                SJL("RemoveTracksFromCache", ref sw);

                await ApplyStoredDiscogsArtistIds();
                SJL("Applied cached Discogs artist ids", ref sw);

                var pq = ServiceLocator.Instance.PlayQueueBusiness;
                try
                {
                    pq.UpdateChangedTracks(tb.AffectedDetailIds);
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning("Cannot update changed pq tracks: " + ex.Message);
                }

                //RESYNC PLAYED_TRACK
                if (player.CurrentTrack != null && tb.AffectedDetailIds.IndexOf(player.CurrentTrack.DetailId) != -1)
                {
                    player.UpdatePlayingTrack(tb.GetTrackById(player.CurrentTrack.DetailId));
                }

                SJL("UpdatePlayingTrack", ref sw);

                // Jobs are queued unless the caller opted out. They are committed right away
                // unless the global setting suppresses it, and the commit waits while a script is
                // running.
                if (!doNotQueueJobs)
                {
                    pendingJobQueue.AddJobs(fileList);
                    if (!HeliumGlobal.Instance.IgnoreStartPendingJobs)
                    {
	                    var globalState = ServiceLocator.Instance.Resolve<IGlobalState>();
	                    task = ServiceLocator.Instance.EventAggregator.PublishAsync(new CommitPendingJobsEvent
                        {
                            WaitForAsync = globalState.RunningScript
                        }).ConfigureAwait(false);
	                    await task;
                    }
                }
            }
            log.Debug("*** UPDATE TAGS IN DATABASE MASTER TOOK: " + masterSw.ElapsedMilliseconds);
        } catch (Exception ex)
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                MessageBoxWindow.ShowErrorMessage("UpdateTagsInDatabase", ex);
            });
        }

        if (updateUi)
        {
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new FilesTaggedEvent());
        }
    }

    /// <summary>
    /// For files whose tags were written straight to disk and read again by UpdateLibraryBusiness.PerformUpdateFiles
    /// (copy tags, script commits): the albums and tracks that update touched are cached again, as after a library
    /// update, and the views are told (FilesTaggedEvent).
    /// </summary>
    public static async Task RecacheUpdatedFiles(Helium.Business.Interfaces.IUpdateLibraryBusiness worker)
    {
        // A null id list skips that re-cache. The FilesTaggedEvent is published in every case.
        if (worker.AffectedAlbumIds != null)
        {
            await ServiceLocator.Instance.AlbumViewBusiness.RecacheAlbumsAsync(worker.AffectedAlbumIds.ToList());
        }

        if (worker.AffectedTrackIds != null)
        {
            var tb = ServiceLocator.Instance.TrackViewBusiness;
            await tb.RecacheTracksAsync(worker.AffectedTrackIds);
            // The user track fields are computed only after the re-cache, from the tracks now held
            // in the cache.
            tb.CalculateUserTrackFields(ServiceLocator.Instance.TagToString, tb.GetTracksFromIdList(worker.AffectedTrackIds));
        }

        await ServiceLocator.Instance.EventAggregator.PublishAsync(new FilesTaggedEvent());
    }

    /// <summary>
    /// Turns the artist-name to Discogs-id pairs collected in GlobalViewStates into id references
    /// in the database. The map is cleared at the end even when nothing was written, so names with
    /// a blank value or no matching cached artist are discarded.
    /// </summary>
    private static async Task ApplyStoredDiscogsArtistIds()
    {
	    var aCache = ServiceLocator.Instance.ArtistCache;
        var fromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
        var generalBusiness = GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), ServiceLocator.Instance.Log, fromGenerator);
        var references = new List<IdReferenceItem>();
        foreach (var item in GlobalViewStates.CachedArtistDiscogsMapper.Keys)
        {
            if (GlobalViewStates.CachedArtistDiscogsMapper.ContainsKey(item))
            {
                var v = GlobalViewStates.CachedArtistDiscogsMapper[item];
                if (!string.IsNullOrWhiteSpace(v))
                {
                    // Matches the cached artist by name, ignoring case under the current culture.
                    var realArtistItem = aCache.GetItemByExpression(x => x.Value.ArtistName.Equals(item, StringComparison.CurrentCultureIgnoreCase));
                    if (realArtistItem != null)
                    {
                        var idItem = new IdReferenceItem(PluginExternalIds.DiscogsArtistId, realArtistItem.ArtistId, v);
                        references.Add(idItem);
                    }
                }
            }
        }

        // The references are written in a single call, and only when there is at least one.
        if (references.Count > 0)
        {
            await generalBusiness.UpdateIdReferences(references);
        }

        GlobalViewStates.CachedArtistDiscogsMapper.Clear();
    }
    /// <summary>
    /// Restarts sw so the next step is timed from zero.
    /// </summary>
    private static void SJL(string name, ref Stopwatch sw)
    {
        sw.Restart();
    }
}
