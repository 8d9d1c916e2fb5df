/*
 * Renames or moves a batch of audio files by their tag-derived destination names, then brings the
 * library, play queue, caches and album data into line with the new paths. RenameWithFileAction is
 * the only entry point: it stores the call's inputs and resolved services in fields that every
 * private method reads, so no private method works before it has run, and two overlapping calls
 * would overwrite each other's state. Files are processed one at a time with progress reporting
 * and cancellation. When the action is a move, the source folders can also have their leftover
 * non-audio files moved across and be deleted once empty.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Abstractions.Types;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Features.TagToFilename.Helpers;
using Helium.App.Features.TagToFilename.Interfaces;
using Helium.App.Features.TagToFilename.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using ZalreLia.Abstractions.Interfaces;
using System.IO;
using System.Text;

namespace Helium.App.Features.TagToFilename;

public class TagToFilenameUnitOfWork(IImLog logger, IRenameFilesBusiness renameFilesBusiness, IPlayQueueBusiness playQueueBusiness, ITrackViewBusiness trackViewBusiness, IAlbumViewBusiness albumViewBusiness, IBassPlayer player)
{
    private readonly IImLog _logger = logger;
    private readonly IRenameFilesBusiness _renameFilesBusiness = renameFilesBusiness;
    private readonly IPlayQueueBusiness _playQueueBusiness = playQueueBusiness;
    private readonly ITrackViewBusiness _trackViewBusiness = trackViewBusiness;
    private readonly IAlbumViewBusiness _albumViewBusinessService = albumViewBusiness;
    private readonly IBassPlayer _player = player;
    private ITagToFilenameStatus _tagToFilenameStatus;
    private CancellationTokenSource _cancellationTokenSource;
    private HashSet<string> _filesToAddToDatabase;
    private List<TagToFilenameItem> _renameItems;

    private ISupportedFileExtensions _supportedFileExtensions;
    private IAlbumViewBusiness _albumViewBusiness;
    private ITagToString _tagToString;
    private IOptimizeDatabaseBusiness _optimizeDatabaseBusiness;

    /// <summary>
    /// Runs the whole operation and returns the destination paths of renamed files that had no
    /// database id, when the global setting asks for such files to be added. Any exception is
    /// logged and shown as a generic message, and the set gathered so far is still returned, so a
    /// partial run can still hand back files. The post-move steps run only when the supplied
    /// delegate equals File.Move itself; any other action, such as a copy, skips folder handling
    /// and the album and database updates.
    /// </summary>
    public async Task<HashSet<string>> RenameWithFileAction(Action<string, string> fileAction, CancellationTokenSource cancellationTokenSource, bool moveRemainingFiles, List<TagToFilenameItem> renameItems, ITagToFilenameStatus tagToFilenameStatus)
    {
        _cancellationTokenSource = cancellationTokenSource;
        _filesToAddToDatabase = [];
        _renameItems = renameItems;
        _tagToFilenameStatus = tagToFilenameStatus;
        _supportedFileExtensions = ServiceLocator.Instance.SupportedFileExtensions;
        // Both fields refer to the same injected album service.
        _albumViewBusiness = _albumViewBusinessService;
        _tagToString = ServiceLocator.Instance.TagToString;
        _optimizeDatabaseBusiness = ServiceLocator.Instance.Resolve<IOptimizeDatabaseBusiness>();
        try
        {
            var renameList = await RenameOrMoveFiles(fileAction);
            // The player is resumed and volume collections rebuilt after the file work, even when
            // nothing was renamed or the run was cancelled.
            if (fileAction == File.Move) await PerformPostMoveActions(renameList, moveRemainingFiles);
            _player.ResumeFileWithNewName();

            await _trackViewBusiness.PopulateVolumeCollectionsAsync();
        }
        catch (Exception ex)
        {
            _logger.Error("Error when renaming files.", ex);
            MessageBoxWindow.ShowMessage("Could not complete the operation", "");
        }
        return _filesToAddToDatabase;
    }

    private async Task PerformPostMoveActions(List<RenamedFile> renameList, bool moveRemainingFiles)
    {
        // Reduces renamed files to distinct source/destination folder pairs, so ten tracks moved
        // from one album folder to another give a single pair.
        var renamePaths = renameList.Select(ToRenamePath).Distinct(new RenamePathEqualityComparer()).ToList();
        var additionalPaths = new List<RenamePath>();

        // Special handling for CD folders (from cddb).
        foreach (var renamePath in renamePaths)
        {
            // For CD paths, a shortened form of the folder pair is added as well, so the cleanup
            // below also reaches that level.
            if (FileSystemHelper.IsCDPath(renamePath.Source))
            {
                var source = FileSystemHelper.GetShortenedCdPath(renamePath.Source);
                var destination = renamePath.Destination;
                if (FileSystemHelper.IsCDPath(destination))
                {
                    destination = FileSystemHelper.GetShortenedCdPath(destination);
                }
                additionalPaths.Add(new RenamePath { Source = source, Destination = destination });
            }
        }

        // Update db and playlists.
        var affectedAlbums = await UpdateDatabaseAfterRenameAsync(renameList);

        // If there were any CD paths, make sure to handle those paths too when clean up.
        renamePaths = renamePaths.Union(additionalPaths).Distinct(new RenamePathEqualityComparer()).ToList();

        // Move remaining files in directory.
        if (moveRemainingFiles)
        {
            // Move remaining files.
            var statusText = TranslationHelper.GetString("MovingRemainingFiles");
            _tagToFilenameStatus.ReportProgress(0, 0, true, statusText);
            // Remaining files are moved before empty folders are cleaned, because a source folder
            // only becomes empty once its leftover files are gone.
            _ = await MoveRemainingFiles(renamePaths);

            // Clean empty folders.
            statusText = TranslationHelper.GetString("CleaningEmptyFolders");
            _tagToFilenameStatus.ReportProgress(default, default, default, statusText);
            await CleanEmptyFolders(renamePaths);

        }
    }

    /// <summary>
    /// Does nothing and returns an empty list when no file was renamed. Otherwise it updates the
    /// play queue and track cache, renames the database records, handles albums, remaps volumes,
    /// refreshes album pictures, and recalculates user track fields, in that order.
    /// </summary>
    private async Task<List<int>> UpdateDatabaseAfterRenameAsync(List<RenamedFile> renameList)
    {
        var affectedAlbums = new List<int>();
        if (renameList.Count > 0)
        {
            // Update db and playlists.
            var statusText = TranslationHelper.GetString("UpdatingDatabase");
            _tagToFilenameStatus.ReportProgress(default, default, default, statusText);
            _logger.Debug("These files will be updated in the db:");
            foreach (var item in renameList)
            {
                _logger.Debug($"  {item.Id}: {item.Filename}");
                // Records with id 0 or below are not library tracks, so only positive ids touch
                // the play queue and track cache.
                if (item.Id > 0)
                {
                    _playQueueBusiness.UpdateFilename(item.SourceFilename, item.Filename);
                    _trackViewBusiness.UpdateFilenameInCache(item.Id, item.Filename);
                }
            }
            _renameFilesBusiness.RenameFiles(renameList);
            var result = await _renameFilesBusiness.PerformAlbumHandlingAsync(renameList, _albumViewBusiness);
            // The second tuple item decides whether every renamed track is recached.
            if (result.Item2)
            {
                await _trackViewBusiness.RecacheTracksAsync([.. renameList.Select(x => x.Id)]);
            }

            // If there are movement of files between volumes, it needs to be updated as well. 
            // (Unless Id == 0, which changes will likely just be ignored in the RemapFiles use case.)
            try
            {
                // The loop sits inside the try, so the first failing remap stops the remaining
                // items from being remapped; it is logged as a warning and the method continues.
                foreach (var item in renameList)
                {
                    _trackViewBusiness.RemapVolumes(item.Id, item.Filename);
                }
            }
            catch (Exception ex)
            {
                _logger.Warning("Unable to remap volumes: " + ex.Message);
            }

            affectedAlbums = _renameFilesBusiness.UpdateAlbumPictures(renameList);

            // affectedAlbums is filled on the previous line, so this call recaches those albums.
            await _albumViewBusinessService.RecacheAlbumsAsync(affectedAlbums);

            // Re-calculate the heliumfieldsuser field for all the edited tracks.
            var tracks = new List<HeliumTrack>();
            // Tracks that GetTrackById does not return, for example those with id 0, are skipped.
            foreach (var file in renameList)
            {
                var track = _trackViewBusiness.GetTrackById(file.Id);
                if (track is not null)
                {
                    tracks.Add(track);
                }
            }
            if (tracks.Count > 0)
            {
                _trackViewBusiness.CalculateUserTrackFieldsNoCache(_tagToString, tracks);
            }

            try
            {
                // A failure in album optimisation is only logged and does not stop the operation.
                await _optimizeDatabaseBusiness.OptimizeAlbums();
            }
            catch (Exception ex)
            {
                _logger.Warning("Unable to optimize albums: " + ex.Message);
            }
        }
        return affectedAlbums;
    }

    /// <summary>
    /// Walks the rename items in order and returns a record for each file whose rename succeeded.
    /// Cancellation is checked before each item, so the file already in progress always finishes.
    /// </summary>
    private async Task<List<RenamedFile>> RenameOrMoveFiles(Action<string, string> fileAction)
    {
        _logger.Info($"Going to rename {_renameItems.Count} files.");

        int totalItems = _renameItems.Count;
        int currentItem = 1;

        var renameList = new List<RenamedFile>();
        foreach (var renameItem in _renameItems)
        {
            if (_cancellationTokenSource.Token.IsCancellationRequested)
            {
                // Stop the process.
                break;
            }

            var statusText = string.Format(TranslationHelper.GetString("RenamingFileXofY"), currentItem, totalItems);
            // The counter advances only when a rename is attempted, so an item with errors repeats
            // the previous number: if item 2 of 5 has an error, item 3 also reports 2 of 5.
            _tagToFilenameStatus.ReportProgress(currentItem, totalItems, true, statusText);

            if (!renameItem.HasError)
            {
                // Ensure that the destination folder is created.
                if (EnsureDirectory(renameItem))
                {
                    _logger.Info("Going to rename '" + renameItem.SourceFilename + "' to " + renameItem.DestinationFilename);
                    // The file is paused if it is playing; RenameWithFileAction resumes it under
                    // its new name after the loop.
                    _player.PauseIfCurrentlyPlaying(renameItem.SourceFilename);

                    var success = await RenameOrMoveFileAsync(renameItem.SourceFilename, renameItem.DestinationFilename, fileAction);

                    currentItem++;

                    if (success)
                    {
                        // A database id of 0 or below marks a file outside the library; it is
                        // queued for adding only when the global setting allows it.
                        if (renameItem.DatabaseId <= 0 && HeliumGlobal.Instance.AddNonLibraryItemsDuringRenameToDatabase)
                        {
                            _filesToAddToDatabase.Add(renameItem.DestinationFilename);
                        }
                        _logger.Debug("File was successfully renamed.");
                        renameList.Add(new RenamedFile { Id = renameItem.DatabaseId, Filename = renameItem.DestinationFilename, SourceFilename = renameItem.SourceFilename });
                    }

                }
                else
                {
                    _logger.Error("File was NOT renamed (2). " + renameItem.SourceFilename);
                }
            }
            else
            {
                _logger.Warning("File was NOT renamed. HasErrors: " + renameItem.SourceFilename);
            }
        }
        return renameList;
    }

    private RenamePath ToRenamePath(RenamedFile renamedFile)
    {
        // Only the folder parts of both paths are kept; the file names are dropped.
        var sourcePath = System.IO.Path.GetDirectoryName(renamedFile.SourceFilename);
        var destinationPath = System.IO.Path.GetDirectoryName(renamedFile.Filename);

        return new()
        {
            Source = sourcePath,
            Destination = destinationPath
        };
    }

    /// <summary>
    /// For each source folder, lists only its top-level files. If any of them ends with a supported
    /// audio extension, nothing is moved from that folder; otherwise every file in it moves to the
    /// matching destination folder under the same name. The file work runs on the thread pool, and
    /// the moved pairs are logged and returned.
    /// </summary>
    private async Task<List<RenamePath>> MoveRemainingFiles(IEnumerable<RenamePath> renamePaths)
    {
        var movedFiles = new List<RenamePath>();
        _logger.Debug("Moving remaining files.");
        await Task.Run(() =>
        {
            foreach (var renamePath in renamePaths)
            {
                try
                {
                    var dirEntries = Directory.GetFiles(renamePath.Source);
                    bool isAudioFile = false;
                    foreach (var entry in dirEntries)
                    {
                        foreach (var audioFormat in _supportedFileExtensions.AllAudioFilesFilterList)
                        {
                            // The check is a case-insensitive suffix match against the filter list,
                            // so an extension in different case still counts as audio.
                            if (entry.EndsWith(audioFormat, StringComparison.OrdinalIgnoreCase)) isAudioFile = true;
                        }
                    }
                    if (!isAudioFile)
                    {
                        foreach (string currentFile in dirEntries)
                        {
                            var destinationFilename = Path.Combine(renamePath.Destination, Path.GetFileName(currentFile));
                            File.Move(currentFile, destinationFilename);
                            movedFiles.Add(new RenamePath
                            {
                                Source = currentFile,
                                Destination = destinationFilename
                            });
                        }
                    }
                }
                catch (Exception) { }
            }
        });
        if (movedFiles.Count != 0)
        {
            var movedFilesText = new StringBuilder();
            movedFiles.ForEach(file => movedFilesText.Append($"Source: {file.Source}, Destination: {file.Destination}\r\n"));
            _logger.Debug($"Moved files:\r\n{movedFilesText}");
        }
        return movedFiles;
    }

    /// <summary>
    /// Deletes each source folder only when it has neither files nor subfolders. Parents are not
    /// walked, so only one folder level is removed per pair.
    /// </summary>
    private async Task CleanEmptyFolders(IEnumerable<RenamePath> renamePaths)
    {
        await Task.Run(() =>
        {
            // Delete empty folders from source.
            _logger.Debug("Cleaning empty folders.");
            foreach (var renamePath in renamePaths)
            {
                try
                {
                    // This also explictly does not support deletion of several folders up.
                    // If the directory does not exist the files could have been moved by the DestinationAction.Move action.
                    var directories = Directory.GetDirectories(renamePath.Source);
                    var files = Directory.GetFiles(renamePath.Source);
                    if (directories.Length == 0 && files.Length == 0)
                    {
                        Directory.Delete(renamePath.Source);
                    }

                }
                catch (Exception) { }
            }
        });
    }

    /// <summary>
    /// Creates each missing folder of the destination path from the root down and returns true when
    /// the path is ready to use. An empty or null directory, as for a bare file name, needs nothing
    /// and returns true.
    /// </summary>
    private static bool EnsureDirectory(TagToFilenameItem tagToFilenameItem)
    {
        var destinationDirectory = System.IO.Path.GetDirectoryName(tagToFilenameItem.DestinationFilename);
        if (string.IsNullOrEmpty(destinationDirectory))
        {
            return true;
        }
        string currentPath;

        // Check if path is UNC
        List<string> parts;
        // For a UNC path, the server part is kept as the root. For example, \\srv\music\A gives
        // the root \\srv and the parts music and A.
        if (destinationDirectory.StartsWith("\\\\"))
        {
            currentPath = @"\\";
            destinationDirectory = destinationDirectory[2..];
            currentPath = string.Concat(currentPath.AsSpan(), destinationDirectory.AsSpan(0, destinationDirectory.IndexOf('\\')));
            destinationDirectory = destinationDirectory[(destinationDirectory.IndexOf('\\') + 1)..];
            
            parts = [.. destinationDirectory.Split('\\')];
        }
        else
        {
            // For a local path, the text before the first backslash is the root. For example,
            // C:\Music\Artist gives C: and the parts Music and Artist, so the loop builds C:\Music
            // and then C:\Music\Artist.
            currentPath = destinationDirectory[..destinationDirectory.IndexOf('\\')];
            parts = [.. destinationDirectory[(destinationDirectory.IndexOf('\\') + 1)..].Split('\\')];
        }

        try
        {
            foreach (var dir in parts)
            {
                if (!string.IsNullOrEmpty(currentPath))
                {
                    currentPath += "\\" + dir;
                }
                else
                {
                    currentPath = dir;
                }
                if (currentPath is not null && !Directory.Exists(currentPath))
                {
                    try
                    {
                        // Errors from creating a single folder are swallowed, so the method can
                        // still return true; such a failure then shows up as a failed move for
                        // that file.
                        Directory.CreateDirectory(currentPath);
                    }
                    catch
                    {
                    }
                }
            }
            return true;
        }
        catch
        {
            return false;
        }
    }
    /// <summary>
    /// Returns false without acting when the source is missing or the two paths are identical. The
    /// comparison is ordinal, so a change of case alone still invokes the action. Any exception
    /// from the action also gives false. The work runs on the thread pool.
    /// </summary>
    private static async Task<bool> RenameOrMoveFileAsync(string source, string destination, Action<string, string> fileAction)
    {
        return await Task.Run(() =>
        {
            if (!string.Equals(source, destination) && File.Exists(source))
            {
                try
                {
                    fileAction.Invoke(source, destination);
                }
                catch
                {
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        });
    }
}
