/*
 * Keeps the stored track rows in step with the music folders on disk. A full run clears the shared
 * lists and loads the known artists. It then reads each stored top-level track row under the
 * chosen roots and sorts it into an update list (file still present) or a delete list (file gone).
 * Changed files are re-read through the detail repository, the roots are scanned for files not yet
 * stored, missing rows and emptied albums are removed if enabled, and artist data is refreshed
 * last. The lists are instance fields that each run clears first and that the private steps fill
 * and read in that fixed order, so the steps cannot be reordered. New files are only returned as
 * names; the other public members rewrite stored paths after a rename, repoint album folders and
 * pictures, and list root and child folders.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Types;
using Helium.Utils;

using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using FileSystemHelper = Helium.Core.Utils.FileSystemHelper;
namespace Helium.Dal.Core.Repositories
{
    /// <summary>
    /// Most state lives in instance lists that are rebuilt per run, so a single instance should not
    /// run two updates at once.
    /// </summary>
    public class UpdateLibraryRepository : RepositoryBase, IUpdateLibrary
    {
        private readonly IConnection _connection;
        private readonly IUpdateDetailRepository _updateDetailRepository;
        private readonly Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers _databaseHelpers;
        private readonly IArtistDatabaseHelpers _artistDatabaseHelpers;
        private readonly IGeneralSettings _generalSettings;
        private readonly IAlbumSummaryUpdaterRepository _albumSummaryUpdater;
        private readonly IImLog _log;

        #region valiables

        /// <summary>
        /// Column positions in the SELECT list used by both tblDetail scans (filename,
        /// LastModified, filesize, path, detail_id, totalartists, artist, album_id, mixmaster). The
        /// scan in AddAllFilesFromPath uses the same positions as literal numbers, so a change to
        /// the column order must be made in both places.
        /// </summary>
        private const int FLD_FILENAME = 0;
        private const int FLD_LASTMODIFIED = 1;
        private const int FLD_FILESIZE = 2;
        private const int FLD_PATH = 3;
        private const int FLD_DETAILID = 4;
        private const int FLD_TOTALARTISTS = 5;
        private const int FLD_ARTIST = 6;
        private const int FLD_ALBUM_ID = 7;
        private const int FLD_MIXMASTER = 8;

        /// <summary>
        /// Forwarded from the detail repository, so it holds whatever that repository collected
        /// during the last run.
        /// </summary>
        public HashSet<string> DeletedArtists
        {
            get { return _updateDetailRepository.DeletedArtists; }
        }

        /// <summary>
        /// Album ids of every track removed by RemoveNotFoundFiles, each added once. An album
        /// listed here is only deleted from tblAlbums if no track rows remain for it afterwards.
        /// </summary>
        public List<int> DeletedAlbums { get; }

        /// <summary>
        /// These detail ids are deleted if a synced folder is removed from the db.
        /// This list is used to update the lists in UcLibrary.
        /// These are all valid TRACKS
        /// </summary>
        public List<int> DeletedTracks { get; }
        /// <summary>
        /// These detail ids are deleted if a synced folder is removed from the db.
        /// This list is used to update the lists in UcLibrary.
        /// These are all valid SUBTRACKS
        /// </summary>
        public List<int> DeletedSubtracks { get; }

        /// <summary>
        /// Forwarded from the detail repository, which fills it while re-reading files.
        /// </summary>
        public HashSet<int> AffectedAlbumIds
        {
            get { return _updateDetailRepository.AffectedAlbumIds; }
        }

        /// <summary>
        /// Detail ids of tracks that UpdateFiles re-read without an exception; a file whose re-read
        /// throws is not listed.
        /// </summary>
        public List<int> AffectedTrackIds
        {
            get { return _affectedTrackIds; }
        }

        /// <summary>
        /// Rows whose file still exists; each carries NeedsUpdate, which decides whether
        /// UpdateFiles re-reads it.
        /// </summary>
        private readonly List<SynchronizeItem> _updateList = new List<SynchronizeItem>();
        /// <summary>
        /// Rows whose file or root folder is gone; these are only deleted when
        /// UpdateLibraryRemoveUnavailable is set.
        /// </summary>
        private readonly List<SynchronizeItem> _deleteList = new List<SynchronizeItem>();
        /// <summary>
        /// Files found on disk with no track row; their names are the result of both update
        /// methods.
        /// </summary>
        private readonly List<SynchronizeItem> _newFilesList = new List<SynchronizeItem>();
        /// <summary>
        /// Full file names of every stored row seen by the scan, whether the file exists or not, so
        /// FindNewFiles never reports a stored file as new.
        /// </summary>
        private readonly List<string> _existingFilesList = new List<string>();
        private readonly List<int> _affectedTrackIds = new List<int>();
        /// <summary>
        /// Optional per-run filter read by UpdateFiles and FindNewFiles; null means nothing is
        /// skipped.
        /// </summary>
        private Func<string, bool> _isInQueue;

        #endregion

        /// <summary>
        /// The update database repository is not kept; it is only used here to reset its genre and
        /// label managers once per instance.
        /// </summary>
        public UpdateLibraryRepository(
            IConnection connection,
            IImLog log,
            IUpdateDetailRepository updateDetailRepository,
            IUpdateDatabaseRepository updateDatabaseRepository,
            Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers databaseHelpers,
            IArtistDatabaseHelpers artistDatabaseHelpers,
            IGeneralSettings generalSettings,
            IAlbumSummaryUpdaterRepository albumSummaryUpdater,
            IExtendedLogging extendedLogging) : base(connection, log, extendedLogging)
        {
            _connection = connection;
            _updateDetailRepository = updateDetailRepository;
            _databaseHelpers = databaseHelpers;
            _artistDatabaseHelpers = artistDatabaseHelpers;
            _generalSettings = generalSettings;
            _log = log;

            DeletedAlbums = new List<int>();
            DeletedTracks = new List<int>();
            DeletedSubtracks = new List<int>();

            _albumSummaryUpdater = albumSummaryUpdater;

            updateDatabaseRepository.ResetGenreManager();
            updateDatabaseRepository.ResetLabelManager();
        }

        /// <summary>
        /// Index numbers the folders from 0 in path order, and every folder starts out selected.
        /// </summary>
        public List<AddToDbFolder> GetSyncFolders()
        {
            var index = 0;
            var items = new List<AddToDbFolder>();

            const string sql = "SELECT AddPath_ID, Path FROM tblAddPaths ORDER BY Path";
            using (var conn = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, conn))
                {
                    while (reader.Read())
                    {
                        var item = new AddToDbFolder
                        {
                            Index = index,
                            Id = _databaseHelpers.GetDbInt(reader, 0),
                            FullPath = GetDbString(reader, 1, ""),
                            Selected = true
                        };
                        items.Add(item);

                        index++;
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Loads every artist id and name into the artist helpers so that later steps can match
        /// artist names. Each run calls it right after ClearData.
        /// </summary>
        private void PopulateExistingArtists()
        {
            using (var conn = GetConnection)
            {
                DbDataReader reader = ExecuteReader("SELECT Artist_Id, ArtistName FROM tblArtists", conn);
                _artistDatabaseHelpers.PopulateExistingArtists(reader);
            }
        }

        /// <summary>
        /// Same as the three-argument overload with no queue filter, so no file is skipped.
        /// </summary>
        public Task<List<string>> PerformUpdate(List<string> paths, List<string> filters)
        {
            return PerformUpdate(paths, filters, null);
        }

        /// <summary>
        /// As PerformUpdate; files for which isInQueue returns true (already queued elsewhere) are
        /// neither refreshed nor reported as new.
        /// </summary>
        public async Task<List<string>> PerformUpdate(List<string> paths, List<string> filters, Func<string, bool> isInQueue)
        {
            // The filter and all lists are reset before any scanning. Otherwise, results from an
            // earlier run on this instance would leak into this one.
            _isInQueue = isInQueue;
            _updateDetailRepository.ClearStaticData();
            _artistDatabaseHelpers.ClearData();

            _newFilesList.Clear();
            _deleteList.Clear();
            _updateList.Clear();
            _existingFilesList.Clear();
            DeletedTracks.Clear();

            Log.Info("Update(1)");
            PopulateExistingArtists();
            Log.Info("Update(2)");

            // Must run before FindNewFiles, which uses the file names gathered here to tell new
            // files from stored ones.
            FindAllExistingFiles(paths);
            Log.Info("Update(3)");
            // Any exception from re-reading is logged and the run continues with the new-file
            // scan. This includes a cancellation raised by the progress check inside UpdateFiles.
            try
            {
                UpdateFiles();
            }
            catch (Exception ex)
            {
                Log.Error("Excption: " + ex + " st:" + ex.StackTrace);
            }

            Log.Info("Update(4)");
            FindNewFiles(paths, filters);

            // Without this setting the delete list is filled but never acted on, so rows for
            // missing files stay in the database.
            if (_generalSettings.UpdateLibraryRemoveUnavailable)
                RemoveNotFoundFiles();

            Log.Info("Update(5)");
            await _updateDetailRepository.UpdateArtistInformation();
            Log.Info("Update(6)");

            // Only names are returned; the new files are not written to the database by this
            // method.
            var res = new List<string>();
            foreach (var item in _newFilesList.AsReadOnly())
                res.Add(item.Filename);

            return res;
        }

        /// <summary>
        /// Refreshes the given files only: files with a track are re-read when changed on disk
        /// (or always with forced sync), files of the given types without a track are returned as
        /// new. Missing files are not removed here.
        /// </summary>
        public async Task<List<string>> PerformUpdateFiles(List<string> files, List<string> filters, Func<string, bool> isInQueue)
        {
            // Unlike PerformUpdate, this does not scan folders and never deletes rows. Only the
            // listed files are looked at, and a file that no longer exists is skipped.
            _updateDetailRepository.ClearStaticData();
            _artistDatabaseHelpers.ClearData();
            _isInQueue = isInQueue;

            _newFilesList.Clear();
            _deleteList.Clear();
            _updateList.Clear();
            _existingFilesList.Clear();
            DeletedTracks.Clear();

            PopulateExistingArtists();

            foreach (var file in files)
            {
                if (!File.Exists(file)) continue;

                var detailId = -1;
                var lastModified = DateTime.MinValue;
                using (var conn = GetConnection)
                {
                    // The row is looked up by directory and file name separately, matching how
                    // tblDetail stores them. For example, C:\Music\a.mp3 is looked up as path
                    // C:\Music and filename a.mp3.
                    using (var reader = ExecuteReader(Sql.UpdateLibrarySqlRepository.GetSpecificFile(), conn, new List<DatabaseParameter>
                           {
                               new DatabaseParameter("@path", Path.GetDirectoryName(file)),
                               new DatabaseParameter("@filename", Path.GetFileName(file))
                           }))
                    {
                        if (reader.Read())
                        {
                            lastModified = GetDbDateTime(reader, 1);
                            detailId = GetDbInteger(reader, 4, 0, -1);
                        }
                    }
                }

                // detailId stays -1 when no row matched, which marks the file as unknown to the
                // database.
                if (detailId == -1)
                {
                    // Path.GetExtension includes the dot, so filters must hold entries like
                    // ".mp3"; a null filter list accepts every extension. Unlike FindNewFiles, a
                    // zero-length file is still reported here.
                    if (filters == null || filters.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase))
                    {
                        if (isInQueue == null || !isInQueue(file))
                            _newFilesList.Add(new SynchronizeItem { Filename = file, LastModified = File.GetLastWriteTime(file), FileSize = new FileInfo(file).Length, DetailId = -1 });
                    }
                    continue;
                }

                // NeedsUpdate uses the same one-second rule as the folder scan. For example, a
                // stored time of 10:00:00 and a file time of 10:00:01.5 give 1.5 seconds, so the
                // file is re-read. A file time that is older or less than a second newer leaves it
                // alone.
                _updateList.Add(new SynchronizeItem
                {
                    Filename = file,
                    DetailId = detailId,
                    LastModified = lastModified,
                    NeedsUpdate = (File.GetLastWriteTime(file) - lastModified).TotalSeconds > 1
                });
            }

            // The shared post-processing in UpdateFiles also runs here, so albums, ratings, genres
            // and labels are rebuilt for the re-read files.
            UpdateFiles();
            await _updateDetailRepository.UpdateArtistInformation();

            return _newFilesList.Select(x => x.Filename).ToList();
        }

        /// <summary>
        /// The progress call and the cancellation check both sit inside the null test, so without a
        /// bound ProgressUpdater this stage cannot be cancelled. Roots that no longer exist are
        /// skipped here and handled by FindNewFiles.
        /// </summary>
        private void FindAllExistingFiles(IReadOnlyCollection<string> paths)
        {
            var index = 0;

            foreach (var path in paths)
            {
                if (ProgressUpdater != null)
                {
                    ProgressUpdater.UpdateUiMultipleSteps(index, paths.Count, 0);
                    Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
                }

                if (Directory.Exists(path))
                {
                    AddAllFilesFromPath(path);
                }

            }
        }

        private void AddAllFilesFromPath(string path)
        {
            // add is the root in upper case with a trailing backslash. It is used below to drop
            // rows that the LIKE pattern matched only by prefix.
            var add = FileSystemHelper.IncludeTrailingBackslash(path).ToUpperInvariant();
            path = FileSystemHelper.ExcludeTrailingBackslash(path);
            // The trailing % turns the root into a prefix pattern. For example, C:\Music becomes
            // C:\Music%, which also matches a sibling folder such as C:\Music2.
            path += "%";

            string qpath = _databaseHelpers.QuotedStr(path);
            // MySQL treats backslash as an escape both in string literals and in LIKE patterns, so
            // each backslash is doubled twice. For example, C:\Music% becomes C:\\\\Music%, which
            // reaches the pattern as a single literal backslash.
            if (_connection.DatabaseType == DatabaseTypes.MySQL)
                qpath = _databaseHelpers.QuotedStr(path).Replace(@"\", @"\\\\");

            // Parent_Detail_ID IS NULL keeps only top-level track rows; child rows are handled
            // through their parent.
            string sql = string.Format("SELECT filename, LastModified, filesize, path, detail_id, totalartists, artist, album_id, mixmaster FROM tblDetail WHERE path LIKE {0} AND Parent_Detail_ID IS NULL ",
                                        qpath);
            using (var conn = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, conn))
                {
                    while (reader.Read())
                    {
                        //check every file, if it's in the allowed folders

                        var dbPath = GetDbString(reader, 3, "");
                        var dbPathTwo = FileSystemHelper.IncludeTrailingBackslash(dbPath).ToUpperInvariant();
                        // Comparing upper-cased paths with trailing backslashes makes the test
                        // case-insensitive and rejects prefix-only matches. For example, a row in
                        // C:\MUSIC2\ does not contain C:\MUSIC\ and is skipped. The test is
                        // containment rather than a prefix check.
                        if (dbPathTwo.IndexOf(add, StringComparison.Ordinal) == -1)
                        {
                            continue;
                        }

                        var item = new SynchronizeItem
                        {
                            Filename = FileSystemHelper.IncludeTrailingBackslash(dbPath) + GetDbString(reader, 0, ""),
                            LastModified = GetDbDateTime(reader, 1),
                            FileSize = GetDbInteger(reader, 2, 0, -1),
                            DetailId = GetDbInteger(reader, 4, 0, -1),
                            HasMultipleArtists = GetDbInteger(reader, 5, 0, -1) > 1,
                            Artist = GetDbString(reader, 6, ""),
                            Albumid = GetDbInteger(reader, 7, 0, -1),
                            HasSubtracks = GetDbInteger(reader, 8, 0, -1) == 1

                        };

                        // A present file goes to the update list and a missing one goes to the
                        // delete list. If reading the write time throws an IOException, the row
                        // lands in neither list but is still recorded as existing below.
                        if (File.Exists(item.Filename))
                        {
                            try
                            {
                                DateTime lastUpdateTime = File.GetLastWriteTime(item.Filename);

                                TimeSpan ts = lastUpdateTime - item.LastModified;
                                double totalSeconds = ts.TotalSeconds;

                                item.NeedsUpdate = totalSeconds > 1;

                                _updateList.Add(item);
                            }
                            catch (IOException) { }
                        }
                        else
                        {
                            try
                            {
                                _deleteList.Add(item);
                            }
                            catch (Exception e)
                            {
                                Log.Error("CannotRemoveItem: " + e.Message);
                            }
                        }
                        // Every matched row is recorded here, including missing files. This stops
                        // FindNewFiles from treating them as new.
                        _existingFilesList.Add(item.Filename);
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads changed files one by one, then runs the album, rating, genre and label steps
        /// over everything the detail repository collected. Those later steps depend on the
        /// per-file updates having run first.
        /// </summary>
        private void UpdateFiles()
        {
            var count = 0;
            var oldPercentage = -1;
            foreach (var item in _updateList.AsParallel())
            {
                // Progress is reported only when the whole-number percentage changes. With 400
                // items, that happens every 4 items rather than on each one.
                var percentage = count / (double)_updateList.Count();
                var percentageInt = (int)Math.Truncate(percentage * 100);
                if (oldPercentage != percentageInt)
                {
                    oldPercentage = percentageInt;
                    if (ProgressUpdater != null)
                    {
                        ProgressUpdater.UpdateUiMultipleSteps(oldPercentage, 100, 1);
                        Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
                    }
                }

                // The counter advances before the queue check, so files skipped because they are
                // queued still move the progress along.
                count++;

                if (_isInQueue != null && _isInQueue(item.Filename)) continue;

                bool needsUpdate = item.NeedsUpdate;
                // Forced sync re-reads every file regardless of its write time.
                if (_generalSettings.UpdateLibraryForceSync)
                    needsUpdate = true;

                if (needsUpdate)
                {
                    // A failed re-read is silently skipped, and its id is not added to the
                    // affected tracks.
                    try
                    {
                        _updateDetailRepository.UpdateItemByFilename(item.Filename);
                        _affectedTrackIds.Add(item.DetailId);
                    }
                    catch { }
                }
            }

            //update pictures
            _updateDetailRepository.AddFoundPictures();

            if (ProgressUpdater != null)
            {
                ProgressUpdater.UpdateUiMultipleSteps(1, 1, 2);
                Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
            }

            // These steps run after all files are re-read because they work on the albums and
            // entries that the re-reads collected.
            _updateDetailRepository.UpdateAffectedAlbums();
            _updateDetailRepository.AddRatings();

            // The old genre and label links are removed before the new entries are created from
            // the data just read.
            _updateDetailRepository.DeleteBoundGenresAndLabels();
            _updateDetailRepository.CreateGenreEntries();
            _updateDetailRepository.CreateLabelEntries();

            // Ids deleted by the detail repository during this pass are appended to
            // DeletedSubtracks.
            foreach (var id in _updateDetailRepository.DeletedIds)
            {
                DeletedSubtracks.Add(id);
            }
        }

        /// <summary>
        /// For each root that exists, finds files on disk with no stored row. For each root that is
        /// gone, and only when UpdateLibraryRemoveUnavailableRoots is set, queues all stored rows
        /// under it for deletion.
        /// </summary>
        private void FindNewFiles(IReadOnlyCollection<string> paths, List<string> filters)
        {
            // A snapshot of the stored file names. Each found file is checked against it
            // case-insensitively with a linear search.
            var newpaths = _existingFilesList.ToList();

            var index = 0;
            foreach (var path in paths)
            {
                if (ProgressUpdater != null)
                {
                    ProgressUpdater.UpdateUiMultipleSteps(index, paths.Count, 3);
                    Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
                }

                if (Directory.Exists(path))
                {
                    //exists, but not in the database
                    var rs = new RecursiveScan();
                    // Only files passing the extension filters are returned by the recursive scan.
                    List<string> res = rs.RecursiveScanPath(path, filters, null);

                    foreach (var file in res.AsParallel())
                    {
                        if (newpaths.Contains(file, StringComparer.OrdinalIgnoreCase)) continue;
                        if (_isInQueue != null && _isInQueue(file)) continue;
                        try
                        {
                            var fileSize = new FileInfo(file).Length;
                            // Zero-length files are ignored, and a file that cannot be read is
                            // skipped by the empty catch below.
                            if (fileSize > 0)
                            {
                                var item = new SynchronizeItem
                                {
                                    Filename = file,
                                    LastModified = File.GetLastWriteTime(file),
                                    FileSize = fileSize,
                                    DetailId = -1
                                };
                                _newFilesList.Add(item);
                            }
                        }
                        catch { }
                    }
                }
                else
                {
                    //add file to the deleted list
                    if (_generalSettings.UpdateLibraryRemoveUnavailableRoots)
                    {
                        // The same prefix pattern and MySQL escaping as in AddAllFilesFromPath,
                        // applied to a root that no longer exists on disk.
                        var wPath = FileSystemHelper.ExcludeTrailingBackslash(path);
                        var rootDir = FileSystemHelper.IncludeTrailingBackslash(path).ToUpperInvariant();

                        wPath += "%";

                        string qpath = _databaseHelpers.QuotedStr(wPath);
                        if (_connection.DatabaseType == DatabaseTypes.MySQL)
                            qpath = _databaseHelpers.QuotedStr(wPath).Replace(@"\", @"\\\\");

                        string sql =
                            string.Format(
                                "SELECT filename, LastModified, filesize, path, detail_id, totalartists, artist, album_id, mixmaster FROM tblDetail WHERE path LIKE {0} AND Parent_Detail_ID IS NULL ",
                                qpath);

                        using (var conn = GetConnection)
                        {
                            using (DbDataReader reader = ExecuteReader(sql, conn))
                            {
                                while (reader.Read())
                                {
                                    var rowDir = FileSystemHelper.IncludeTrailingBackslash(GetDbString(reader, FLD_PATH, "")).ToUpperInvariant();
                                    // The prefix check drops sibling folders that the LIKE pattern
                                    // also matched. For example, with root C:\Music, a row in
                                    // C:\MUSIC2\ does not start with C:\MUSIC\ and is skipped.
                                    if (!rowDir.StartsWith(rootDir, StringComparison.Ordinal))
                                        continue;

                                    var item = new SynchronizeItem
                                    {
                                        Filename = FileSystemHelper.IncludeTrailingBackslash(path) + GetDbString(reader, FLD_FILENAME, ""),
                                        LastModified = GetDbDateTime(reader, FLD_LASTMODIFIED),
                                        FileSize = GetDbInteger(reader, FLD_FILESIZE, 0, -1),
                                        DetailId = GetDbInteger(reader, FLD_DETAILID, 0, -1),
                                        HasMultipleArtists = GetDbInteger(reader, FLD_TOTALARTISTS, 0, -1) > 1,
                                        Artist = GetDbString(reader, FLD_ARTIST, ""),
                                        Albumid = GetDbInteger(reader, FLD_ALBUM_ID, 0, -1),
                                        HasSubtracks = GetDbInteger(reader, FLD_MIXMASTER, 0, -1) == 1
                                    };
                                    // The file's existence is not checked here; the whole root is
                                    // treated as missing.
                                    _deleteList.Add(item);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each row in the delete list, it records the affected artists and album, then deletes
        /// the track row and its child rows. After that, it deletes every album that is left with
        /// no track rows.
        /// </summary>
        private void RemoveNotFoundFiles()
        {
            // An empty list returns at once, leaving DeletedAlbums unchanged.
            if (_deleteList.Count == 0) return;
            //dann löschen

            var progressInt = -1;
            var i = 0;

            foreach (var item in _deleteList.AsReadOnly())
            {
                var progress = i / (double)_deleteList.Count;
                var progressInt2 = (int)Math.Truncate(progress * 100);

                if (progressInt2 != progressInt)
                {
                    progressInt = progressInt2;
                    if (ProgressUpdater != null)
                    {
                        ProgressUpdater.UpdateUiMultipleSteps(progressInt, 100, 4);
                        Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
                    }
                }
                i++;

                // The artists of the track are read before the row is deleted so the artist update
                // can still find them. Names are added once, compared case-insensitively.
                string sql = string.Format("SELECT Artist FROM tblArtist_x_Detail WHERE Detail_id={0}", item.DetailId);
                using (var conn = GetConnection)
                {
                    using (var ireader = ExecuteReader(sql, conn))
                    {

                        while (ireader.Read())
                        {
                            string artist = GetDbString(ireader, 0, "");
                            if (!_artistDatabaseHelpers.AffectedArtistsList.Contains(artist, StringComparer.InvariantCultureIgnoreCase))
                                _artistDatabaseHelpers.AffectedArtistsList.Add(artist);
                        }
                    }
                }

                // Tracks with child rows also pass their id to the detail repository, which
                // collects the artists of those child rows.
                if (item.HasSubtracks)
                    _updateDetailRepository.UpdateAffectedArtistsFromSubtrack(item.DetailId);

                if (DeletedAlbums.IndexOf(item.Albumid) == -1)
                    DeletedAlbums.Add(item.Albumid);

                DeletedTracks.Add(item.DetailId);
                Log.Info("Delete track: " + item.Filename);

                sql = string.Format("DELETE FROM tblDetail WHERE detail_id = {0}", item.DetailId);

                // The parent row is deleted first, then every row whose parent_detail_id points to
                // it.
                ExecuteNonQuery(sql);

                sql = string.Format("DELETE FROM tblDetail WHERE parent_detail_id = {0}", item.DetailId);

                ExecuteNonQuery(sql);
            }

            List<int> al = new List<int>();
            // Albums are checked only after all deletions so the count reflects the final state.
            // An album whose remaining track count is 0 is collected for deletion.
            foreach (var item in DeletedAlbums.AsParallel())
            {
                string sql = string.Format("SELECT count(detail_id) FROM tblDetail WHERE album_id={0}", item);
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        var cnt = GetDbInteger(reader, 0, 0, -1);

                        if (cnt == 0)
                        {
                            //delete album
                            al.Add(item);
                        }
                    }
                }
            }

            foreach (var item in al.AsParallel())
            {
                var sql = string.Format("DELETE FROM tblAlbums WHERE album_id={0}", item);
                ExecuteNonQuery(sql);
            }
        }

        #region Public methods

        /// <summary>
        /// Without this call ProgressUpdater stays unset, which also turns off every cancellation
        /// check in the update steps.
        /// </summary>
        public void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater)
        {
            Cancellation = cancellation;
            ProgressUpdater = progressUpdater;
        }

        /// <summary>
        /// file.Id is a detail id. The new directory and name are written to the track row and then
        /// to every child row of that track, so child rows keep the same path and filename as their
        /// parent.
        /// </summary>
        public void RenameFiles(IEnumerable<RenamedFile> files)
        {
            _log.Debug("In repo and gonna rename.");
            var items = files.ToList();
            foreach (var file in items)
            {
                string path = Path.GetDirectoryName(file.Filename);
                string filename = Path.GetFileName(file.Filename);

                string sql = $"UPDATE tblDetail SET path={_databaseHelpers.QuotedArg(path)}, filename={_databaseHelpers.QuotedArg(filename)} WHERE detail_id={file.Id}";
                _log.Debug("Renaming file in db with SQL:");
                _log.Debug(sql);
                ExecuteNonQuery(sql);

                sql = $"UPDATE tblDetail SET path={_databaseHelpers.QuotedArg(path)}, filename={_databaseHelpers.QuotedArg(filename)} WHERE parent_detail_id={file.Id}";
                _log.Debug("Renaming file subtracks in db with SQL:");
                _log.Debug(sql);
                ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// albumIds is matched to both path sequences by position, so it must have at least as many
        /// entries as each of them. The matching renamed file is the first one whose old directory
        /// equals the album or picture folder, compared case-insensitively. A folder with no match
        /// leaves its album unchanged but still advances the index.
        /// </summary>
        public void UpdateAlbumPicturePathsAfterRename(IEnumerable<RenamedFile> files, IEnumerable<string> affectedAlbumPicPaths, IEnumerable<string> affectedAlbumPaths, List<int> albumIds)
        {
            var items = files.ToList();

            var indexCounter = 0;
            foreach (var path in affectedAlbumPaths)
            {
                var albumId = albumIds[indexCounter];

                string absPath = path;
                var file = items.FirstOrDefault(x => Path.GetDirectoryName(x.SourceFilename).Equals(absPath, StringComparison.InvariantCultureIgnoreCase));
                if (file != null)
                {
                    // The album path becomes the renamed file's new directory, with CD paths
                    // shortened first. For example, if C:\A\Album\01.mp3 moved to
                    // D:\B\Album\01.mp3, the AlbumPath of C:\A\Album becomes D:\B\Album.
                    var p = file.Filename;
                    var dirName = Path.GetDirectoryName(p);
                    if (FileSystemHelper.IsCDPath(dirName))
                        dirName = FileSystemHelper.GetShortenedCdPath(dirName);

                    var sql = $"UPDATE tblAlbums SET AlbumPath={_databaseHelpers.QuotedArg(dirName)} WHERE Album_id={albumId}";
                    ExecuteNonQuery(sql);
                }

                indexCounter++;
            }

            indexCounter = 0;
            foreach (var picPath in affectedAlbumPicPaths)
            {
                var albumId = albumIds[indexCounter];
                var picDirName = Path.GetDirectoryName(picPath);

                var file = items.FirstOrDefault(x => Path.GetDirectoryName(x.SourceFilename).Equals(picDirName, StringComparison.InvariantCultureIgnoreCase));
                if (file != null)
                {
                    var p = file.Filename;
                    var dirName = Path.GetDirectoryName(p);
                    if (FileSystemHelper.IsCDPath(dirName))
                        dirName = FileSystemHelper.GetShortenedCdPath(dirName);

                    // The picture keeps its file name and moves to the new folder. For example,
                    // C:\A\Album\cover.jpg becomes D:\B\Album\cover.jpg.
                    string newPicPath = Path.Combine(dirName, Path.GetFileName(picPath));
                    var sql = $"UPDATE tblAlbums SET AlbumPicturePath={_databaseHelpers.QuotedArg(newPicPath)} WHERE Album_id={albumId}";
                    ExecuteNonQuery(sql);
                }

                indexCounter++;
            }
        }

        /// <summary>
        /// Recomputes the summary of each album id in affectedAlbums, one call per album.
        /// </summary>
        public void UpdateAlbumSummaryForRenamedFiles(IEnumerable<RenamedFile> files, HashSet<int> affectedAlbums)
        {
            foreach (var albumId in affectedAlbums)
                _albumSummaryUpdater.UpdateAlbumSummaryById(albumId, null, false, 0, null);
        }

        /// <summary>
        /// Each stored root folder appears once, sorted by path; NULL paths come back as empty
        /// strings.
        /// </summary>
        public List<string> GetRootPaths
        {
            get
            {
                var sql = "SELECT DISTINCT path FROM tblAddPaths ORDER BY path";
                var res = new List<string>();

                using (var conn = GetConnection)
                {
                    using (DbDataReader reader = ExecuteReader(sql, conn))
                    {
                        while (reader.Read())
                        {
                            res.Add(GetDbString(reader, 0, ""));
                        }
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Returns the stored folder paths that lie below the given path. The LIKE prefix gathers
        /// candidates, and the filters keep only paths that start with path plus a backslash,
        /// excluding that folder itself. For example, with C:\Music, the rows C:\Music\ and
        /// C:\Music2\ are dropped and C:\Music\Rock\ is kept.
        /// </summary>
        public List<string> GetChildPaths(string path)
        {
            var baseDir = path + @"\";
            var sb = new StringBuilder();
            sb.AppendLine("SELECT DISTINCT tblDetail.path ");
            sb.AppendLine("FROM tblDetail ");
            sb.AppendFormat("WHERE path LIKE ({0}) ", _databaseHelpers.FixBackslashForMySqlEx(_databaseHelpers.QuotedStr(path + "%"), true));
            sb.AppendLine("ORDER BY path");

            var res = new List<string>();
            using (var conn = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sb.ToString(), conn))
                {
                    while (reader.Read())
                    {
                        var compPath = _databaseHelpers.GetDbString(reader, 0);

                        if (compPath.Equals(baseDir, StringComparison.InvariantCultureIgnoreCase))
                            continue;

                        if (!compPath.StartsWith(baseDir, StringComparison.InvariantCultureIgnoreCase))
                            continue;

                        res.Add(compPath);
                    }
                }
            }

            return res;
        }
    }
    #endregion
}
