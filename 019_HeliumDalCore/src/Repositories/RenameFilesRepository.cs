/*
 * Writes file renames and moves on disk into the library tables. RenameFiles stores each track's
 * new folder and file name. PerformAlbumHandlingAsync then checks each album's renamed files: the
 * album keeps the first folder, and each other folder gets a new album copied from it.
 * UpdateAlbumPicturePathsAfterRename moves album folders and picture paths whose old folder held a
 * renamed file. Every change is a separate ExecNonQuery call through RepositoryBase, and the
 * current user is used only for the rating row of a split-off album.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Repositories.Sql;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;

namespace Helium.Dal.Core.Repositories
{
    /// <summary>
    /// Keeps tracks, albums and album pictures in step with files renamed or moved on disk.
    /// </summary>
    public class RenameFilesRepository : RepositoryBase, IRenameFilesRepository
    {
        /// <summary>
        /// Supplies the user id for the rating row that CreateAlbumFrom adds to each split-off
        /// album.
        /// </summary>
        private readonly ICurrentUser _currentUser;

        public RenameFilesRepository(IConnection connection, IImLog log, IExtendedLogging extendedLogging, ICurrentUser currentUser)
            : base(connection, log, extendedLogging)
        {
            _currentUser = currentUser;
        }

        /// <summary>
        /// Stores the new path and file name of each track and of its subtracks.
        /// </summary>
        public void RenameFiles(IEnumerable<RenamedFile> files)
        {
            // ToList reads the input sequence once before any statement runs, so a lazily built
            // sequence is enumerated only one time.
            foreach (var file in files.ToList())
            {
                // One parameter list serves both statements. @path is the directory part and
                // @filename the name part of the new full name, e.g. C:\Music\A\01.flac gives
                // C:\Music\A and 01.flac.
                var parameters = new List<DatabaseParameter>
                {
                    new DatabaseParameter("@path", Path.GetDirectoryName(file.Filename)),
                    new DatabaseParameter("@filename", Path.GetFileName(file.Filename)),
                    new DatabaseParameter("@detailid", file.Id)
                };
                // The track row is renamed first, then the subtrack statement runs with the same
                // three parameters.
                ExecNonQuery(RenameFilesSqlRepository.RenameItem(), parameters);
                ExecNonQuery(RenameFilesSqlRepository.RenameItemSubtracks(), parameters);
            }
        }

        /// <summary>
        /// For each album, the renamed files (Path already shortened for disc folders) are grouped
        /// by folder. The album follows the first folder; files in any other folder get an album of
        /// their own (same name and album artists, a zero rating for the current user). Returns the
        /// albums touched, old and new, each handed to cacheAlbumAction, and whether every album
        /// ended up in a single folder, so that its folder can be renamed.
        /// </summary>
        public Task<(List<int> Ids, bool SubfolderRenamePossible)> PerformAlbumHandlingAsync(List<AddFileItem> fileItems, List<int> albumIds,
            Func<int, INeonAlbum> getAlbumFunc, Action<int> cacheAlbumAction)
        {
            // Collects the ids to hand back: each existing album that had renamed files, followed
            // by the ids of the albums split off from it.
            var ids = new List<int>();
            // Stays true only while no album has files in more than one folder; a single split
            // album makes it false for the whole call.
            var subfolderRenamePossible = true;

            foreach (var albumId in albumIds)
            {
                // Read before any update, so split-off albums copy the album as it was; a null
                // album still works because CreateAlbumFrom falls back to empty strings.
                var album = getAlbumFunc(albumId);
                // Grouping ignores case, so C:\Music\X and c:\music\x count as one folder. Groups
                // come in the order each folder first appears in fileItems, which decides the
                // folder the album keeps.
                var groups = fileItems.Where(f => f.AlbumId == albumId)
                    .GroupBy(f => f.Path, StringComparer.InvariantCultureIgnoreCase)
                    .ToList();
                // An album with no renamed file is skipped entirely: it is not updated, not
                // returned and not recached.
                if (groups.Count == 0) continue;

                ids.Add(albumId);
                if (groups.Count > 1) subfolderRenamePossible = false;

                // The existing album id keeps the first folder. For example, files in D1 and D2
                // leave the album at D1 and create one new album for D2.
                ExecNonQuery(RenameFilesSqlRepository.RenameItemAlbum(), new List<DatabaseParameter>
                {
                    new DatabaseParameter("@path", groups[0].Key),
                    new DatabaseParameter("@albumid", albumId)
                });

                foreach (var group in groups.Skip(1))
                {
                    var newAlbumId = CreateAlbumFrom(album, albumId, group.Key);
                    // The detail ids are joined into one comma list, e.g. 12,15,17, so all files
                    // of this folder move to the new album in a single update.
                    var detailIds = string.Join(",", group.Select(f => f.DetailId));
                    ExecNonQuery(RenameFilesSqlRepository.UpdateAlbumIdForDetail(detailIds), new List<DatabaseParameter>
                    {
                        new DatabaseParameter("@albumid", newAlbumId)
                    });
                    ids.Add(newAlbumId);
                }
            }

            // Cache callbacks run only after all database updates, once for each returned id, old
            // and new.
            foreach (var id in ids)
                cacheAlbumAction?.Invoke(id);

            // All the work is done synchronously, so the returned task has already completed.
            return Task.FromResult((ids, subfolderRenamePossible));
        }

        /// <summary>
        /// Inserts a copy of album at path and returns its id. The steps run in this order: insert
        /// the row with IsNew 1, read the highest flagged id, copy the source album's artists, add
        /// a rating row, then run ClearIsNewAlbum.
        /// </summary>
        private int CreateAlbumFrom(INeonAlbum album, int albumId, string path)
        {
            ExecNonQuery(RenameFilesSqlRepository.InsertAlbumFields(), new List<DatabaseParameter>
            {
                new DatabaseParameter("@AlbumName", album?.AlbumName ?? string.Empty),
                new DatabaseParameter("@AlbumArtist", album?.AlbumArtist ?? string.Empty),
                new DatabaseParameter("@AlbumPath", path),
                new DatabaseParameter("@AlbumPicturePath", string.Empty),
                new DatabaseParameter("@IsNew", 1)
            });
            // Takes the highest Album_ID still flagged IsNew=1 as the row just inserted.
            var newAlbumId = ExecuteScalarAsInt("SELECT MAX(Album_ID) FROM tblAlbums WHERE IsNew=1", null);

            // All album artists are read and the reader is closed before any insert, so no insert
            // runs while that reader is open.
            var albumArtists = new List<(int ArtistId, string Command, int OrderNumber)>();
            using (var con = GetConnection)
            {
                using (var reader = ExecuteReader(RenameFilesSqlRepository.GetAlbumArtistsForAlbum(), con, new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) }))
                {
                    // Columns 0 to 2 hold the artist id, the command and the order number, read
                    // with 0 or an empty string as the fallback.
                    while (reader.Read())
                        albumArtists.Add((GetDbInteger(reader, 0, 0), GetDbString(reader, 1, ""), GetDbInteger(reader, 2, 0)));
                }
            }

            foreach (var artist in albumArtists)
            {
                ExecNonQuery(RenameFilesSqlRepository.InsertAlbumArtist(), new List<DatabaseParameter>
                {
                    new DatabaseParameter("@artistid", artist.ArtistId),
                    new DatabaseParameter("@albumid", newAlbumId),
                    new DatabaseParameter("@command", artist.Command),
                    new DatabaseParameter("@ordernr", artist.OrderNumber)
                });
            }

            // Only @userid is passed, and this runs while the new row is still flagged IsNew.
            ExecNonQuery(RenameFilesSqlRepository.CreateAlbumRating(), new List<DatabaseParameter> { new DatabaseParameter("@userid", _currentUser.UserId) });
            ExecNonQuery(AddToDatabaseSqlRepository.ClearIsNewAlbum());
            return newAlbumId;
        }

        /// <summary>
        /// albumIds, affectedAlbumPaths and affectedAlbumPicPaths go together by position. An
        /// album whose folder held a renamed file moves to the renamed file's folder (the parent
        /// for disc folders); its picture keeps its file name in that folder.
        /// </summary>
        public void UpdateAlbumPicturePathsAfterRename(IEnumerable<RenamedFile> files, IEnumerable<string> affectedAlbumPicPaths, IEnumerable<string> affectedAlbumPaths, List<int> albumIds)
        {
            // Materialised once because NewFolderFor scans it for every album path and every
            // picture path.
            var items = files.ToList();

            // index pairs each path with albumIds by position, so albumIds needs at least as many
            // entries as each path sequence.
            var index = 0;
            foreach (var path in affectedAlbumPaths)
            {
                // This is null when no renamed file came from this folder; the album then keeps
                // its path, but index still advances.
                var dirName = NewFolderFor(items, path);
                if (dirName != null)
                {
                    ExecNonQuery(RenameFilesSqlRepository.RenameItemAlbum(), new List<DatabaseParameter>
                    {
                        new DatabaseParameter("@path", dirName),
                        new DatabaseParameter("@albumid", albumIds[index])
                    });
                }
                index++;
            }

            // Reset so that the picture paths line up with albumIds from the start again.
            index = 0;
            foreach (var picPath in affectedAlbumPicPaths)
            {
                // The picture's folder is matched, not the picture itself. For example,
                // C:\Old\A\cover.jpg matches files that came from C:\Old\A, and the stored path
                // becomes the new folder plus cover.jpg.
                var dirName = NewFolderFor(items, Path.GetDirectoryName(picPath));
                if (dirName != null)
                {
                    ExecNonQuery(RenameFilesSqlRepository.RenameAlbumPicture(), new List<DatabaseParameter>
                    {
                        new DatabaseParameter("@path", Path.Combine(dirName, Path.GetFileName(picPath))),
                        new DatabaseParameter("@albumid", albumIds[index])
                    });
                }
                index++;
            }
        }

        /// <summary>
        /// Returns the folder where the first renamed file from oldFolder now lies, or null. Only
        /// the first match counts, so if the files of one old folder went to different places, the
        /// album follows the first one in the list. Disc folders are shortened with
        /// FileSystemHelper.
        /// </summary>
        private static string NewFolderFor(List<RenamedFile> files, string oldFolder)
        {
            // Compares oldFolder, ignoring case, with the directory of each file's old name.
            var file = files.FirstOrDefault(x => string.Equals(Path.GetDirectoryName(x.SourceFilename), oldFolder, StringComparison.InvariantCultureIgnoreCase));
            if (file == null) return null;

            var dirName = Path.GetDirectoryName(file.Filename);
            if (FileSystemHelper.IsCDPath(dirName))
                dirName = FileSystemHelper.GetShortenedCdPath(dirName);
            return dirName;
        }
    }
}
