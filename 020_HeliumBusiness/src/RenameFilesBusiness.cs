/*
 * Writes file renames to the database, then brings album records and album pictures in line with
 * the new file locations. RenameFiles writes only entries whose Id is positive. Both album steps
 * look up each file's track in the tracks cache by Id and skip files whose track is not cached.
 * They also collect the distinct album ids of those tracks and return them, so callers know which
 * albums were affected.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core.Repositories;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Helium.Business
{

  public class RenameFilesBusiness : IRenameFilesBusiness
  {
    private IRenameFilesRepository renameFilesRepository;
    private IHeliumTracksCache tracksCache;
    private IHeliumAlbumCache albumCache;
    private IImLog log;

    public RenameFilesBusiness(IRenameFilesRepository renameFilesRepository, IHeliumTracksCache tracksCache, IHeliumAlbumCache albumCache, IImLog log)
    {
      this.renameFilesRepository = renameFilesRepository;
      this.tracksCache = tracksCache;
      this.albumCache = albumCache;
      this.log = log;
    }

    public void RenameFiles(List<RenamedFile> files)
    {
      // Entries with an Id of zero or below are dropped before the repository sees them. Filtering
      // builds a new list, so the caller's list is not changed.
      files = FilterDatabaseFiles(files);
      renameFilesRepository.RenameFiles(files);
    }

    /// <summary>
    /// Builds one AddFileItem per cached track, carrying the track's album data and the renamed
    /// file's path. The repository then regroups these under albums, using albumCache for lookups
    /// and a callback that recaches one album id at a time through albumViewBusiness. The returned
    /// bool is the repository's flag for a changed focus album.
    /// </summary>
    public async Task<(List<int>, bool)> PerformAlbumHandlingAsync(List<RenamedFile> files, IAlbumViewBusiness albumViewBusiness)
    {
      var albumIds = GetAlbumIds(files);

      var newFiles = new List<AddFileItem>();
      foreach (var file in files)
      {
        var track = tracksCache.GetById(file.Id);
        if (track != null)
        {
          var newFile = new AddFileItem
          {
            Album = track.Album,
            DetailId = track.DetailId,
            AlbumId = track.AlbumId,
            Filename = file.Filename,
            Artist = track.Artist,
            AlbumVersion = track.AlbumVersion,
            AlbumLabel = track.Publisher,
            ArtistSortOrder = track.ArtistSortOrder,
            AlbumArtistSortOrder = track.AlbumArtistSortOrder,
            AlbumSubtitle = track.AlbumSubtitle,
            Path = Path.GetDirectoryName(file.Filename),
            ItemType = (int) track.ReleaseType,
            OriginalPath = file.SourceFilename
          };
          newFile.IsCdPath = FileSystemHelper.IsCDPath(newFile.Path);

          // For a CD path, OriginalPath is replaced by the full directory instead of the source
          // file name, and Path is shortened.
          if (newFile.IsCdPath)
          {
            newFile.OriginalPath = newFile.Path;
            newFile.Path = FileSystemHelper.GetShortenedCdPath(newFile.Path);
          }
          newFiles.Add(newFile);
        }
      }

      // The first element of the repository result is discarded; the ids returned are those
      // collected before album handling ran.
      var (_, changedFocusAlbum) = await renameFilesRepository.PerformAlbumHandlingAsync(newFiles, albumIds, id => albumCache.GetById(id), async id =>
      {
        await albumViewBusiness.RecacheAlbumsAsync(new List<int>{id});

      });

      return (albumIds, changedFocusAlbum);
    }

    private List<int> GetAlbumIds(List<RenamedFile> files)
    {
      var albumIds = new List<int>();
      foreach (var file in files)
      {
        var track = tracksCache.GetById(file.Id);
        // The IndexOf check drops repeats while keeping first-seen order. Example: files whose
        // tracks belong to albums 5, 5 and 7 give [5, 7]. The check is a linear search per file.
        if (track != null && albumIds.IndexOf(track.AlbumId) == -1)
        {
          albumIds.Add(track.AlbumId);
        }
      }
      return albumIds;
    }

    public List<int> UpdateAlbumPictures(List<RenamedFile> files)
    {
      // Collects the picture path and folder of each album found in the cache. An album missing
      // either value adds nothing to that list, so the two lists need not line up with albumIds or
      // with each other.
      var albumIds = GetAlbumIds(files);

      var albumPaths = new List<string>();
      var albumPictures = new List<string>();
      foreach (var id in albumIds)
      {
        // A failing album lookup is logged and skipped so the remaining albums are still handled;
        // the repository is called afterward with whatever was gathered.
        try
        {
          var album = albumCache.GetById(id);
          if (album != null)
          {
            if (!string.IsNullOrEmpty(album.AlbumPicturePath))
            {
              albumPictures.Add(album.AlbumPicturePath);
            }

            if (!string.IsNullOrEmpty(album.AlbumPath))
            {
              albumPaths.Add(album.AlbumPath);
            }
          }
        }
        catch (System.Exception ex)
        {
          log.Warning("Unable to rename and remap album picture: " + ex.Message + "\nst:" + ex.StackTrace);
        }
      }

      renameFilesRepository.UpdateAlbumPicturePathsAfterRename(files, albumPictures, albumPaths, albumIds);
      return albumIds;
    }

    #region Private methods

    private List<RenamedFile> FilterDatabaseFiles(IEnumerable<RenamedFile> files)
    {
      return files.Where(x => x.Id > 0).ToList();
    }

    #endregion
  }
}
