/*
 * Finds albums whose picture file lies under the configured central picture folder. For each one
 * it copies the picture into the album's own folder, records the new path in the database and in
 * the cached album object, and deletes the central file once no album needs it. The async entry
 * point runs the whole pass on a thread-pool thread, and CountPicturesInPictureFolder uses the
 * same filter to size the work beforehand. Albums that share one picture file are handled
 * together, so that file is deleted only after every album in the group has its own copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Models;

namespace Helium.Business;

/// <summary>
/// Moves album pictures that still live in the central picture folder next to the
/// album's audio files, in both the database and on the file system.
/// </summary>
public class AlbumPictureMoveBusiness : IAlbumPictureMoveBusiness
{
    private readonly IAlbumViewDal _dal;
    private readonly IHeliumAlbumCache _albumCache;
    private readonly IPictureManager _pictureManager;
    private readonly IGeneralSettings _settings;
    private readonly IImLog _log;

    /// <summary>
    /// A copied path longer than this counts as a failed move, and the database keeps the old path.
    /// </summary>
    private const int MaxPicturePathLength = 254;

    public AlbumPictureMoveBusiness(IAlbumViewDal dal, IHeliumAlbumCache albumCache, IPictureManager pictureManager, IGeneralSettings settings, IImLog log)
    {
        _dal = dal;
        _albumCache = albumCache;
        _pictureManager = pictureManager;
        _settings = settings;
        _log = log;
    }

    public int CountPicturesInPictureFolder()
    {
        // Counts albums, not files: two albums pointing at one picture count twice, which matches
        // the progress values reported during the move.
        return GetAlbumsWithPictureInPictureFolder().Count;
    }

    public Task<AlbumPictureMoveResult> MovePicturesToAlbumFoldersAsync(IProgress<int>? progress, CancellationToken token)
    {
        // A token that is already cancelled keeps the work from starting at all.
        return Task.Run(() => MovePicturesToAlbumFolders(progress, token), token);
    }

    private AlbumPictureMoveResult MovePicturesToAlbumFolders(IProgress<int>? progress, CancellationToken token)
    {
        // With the copy setting off, nothing is moved and all three counters are zero.
        if (!_settings.CopyPicturesToAlbumFolder)
        {
            return new AlbumPictureMoveResult(0, 0, 0);
        }

        int moved = 0;
        int skippedMissingFolder = 0;
        int failed = 0;
        int processed = 0;

        // Grouped case-insensitively, so all albums that reference one file, whatever the casing,
        // decide together whether that file can be deleted.
        foreach (IGrouping<string, HeliumAlbum> group in GetAlbumsWithPictureInPictureFolder().GroupBy(a => a.AlbumPicturePath, StringComparer.OrdinalIgnoreCase))
        {
            // Cancellation is checked only between groups, so a group that has started is finished
            // before the pass stops.
            token.ThrowIfCancellationRequested();

            string sourceFile = group.Key;
            bool sourceStillUsed = true;

            foreach (HeliumAlbum album in group)
            {
                // Progress counts albums, starting at 1 for the first album.
                progress?.Report(++processed);

                if (string.IsNullOrEmpty(album.AlbumPath) || !Directory.Exists(album.AlbumPath))
                {
                    skippedMissingFolder++;
                    // Any skipped or failed album keeps the source file, because that album still
                    // points at it.
                    sourceStillUsed = false;
                    continue;
                }

                string newPath = _pictureManager.CopyAlbumPicture(sourceFile, album.AlbumPath, album, false, false);

                if (string.IsNullOrEmpty(newPath) || newPath.Length > MaxPicturePathLength || !File.Exists(newPath))
                {
                    _log.Warning($"MovePicturesToAlbumFolders: could not move '{sourceFile}' to album folder '{album.AlbumPath}' (album id {album.AlbumId})");
                    failed++;
                    sourceStillUsed = false;
                    continue;
                }

                // The database is written before the cached object, so the cache changes only
                // after the stored path has.
                _dal.UpdateAlbumPicturePath(album.AlbumId, newPath);
                album.AlbumPicturePath = newPath;
                moved++;
            }

            if (sourceStillUsed)
            {
                // Reached only when every album of the group received its copy.
                DeleteSourceFile(sourceFile);
            }
        }

        _log.Info($"MovePicturesToAlbumFolders: moved {moved}, missing folder {skippedMissingFolder}, failed {failed}");
        return new AlbumPictureMoveResult(moved, skippedMissingFolder, failed);
    }

    private List<HeliumAlbum> GetAlbumsWithPictureInPictureFolder()
    {
        // With no central folder configured there is nothing to move, so an empty list is
        // returned.
        if (string.IsNullOrEmpty(_settings.AlbumImageFolder))
        {
            return [];
        }

        string pictureFolder = FileSystemHelper.IncludeTrailingBackslash(_settings.AlbumImageFolder);

        // Only pictures whose file still exists.
        return _albumCache.Data.Values
            .Where(a => !string.IsNullOrEmpty(a.AlbumPicturePath)
                        && a.AlbumPicturePath.StartsWith(pictureFolder, StringComparison.OrdinalIgnoreCase)
                        && File.Exists(a.AlbumPicturePath))
            .ToList();
    }

    private void DeleteSourceFile(string sourceFile)
    {
        // Only IO and access errors are caught and logged, and the albums keep their new paths;
        // any other exception ends the whole move.
        try
        {
            File.Delete(sourceFile);
        }
        catch (IOException ex)
        {
            _log.Warning("MovePicturesToAlbumFolders: could not delete '" + sourceFile + "': " + ex.Message);
        }
        catch (UnauthorizedAccessException ex)
        {
            _log.Warning("MovePicturesToAlbumFolders: could not delete '" + sourceFile + "': " + ex.Message);
        }
    }
}
