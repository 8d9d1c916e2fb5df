/*
 * Refreshes existing tblDetail track rows from audio file tags and keeps the related genre, label,
 * rating, artist, lyrics, picture and album data in step. For SQL Server, SQL Server Compact and
 * MySQL, UpdateRow fills a DataRow that a DataAdapter then writes. SQLite and PostgreSQL go
 * through UpdateItemByParameters with parameterised SQL instead. Updating a track only queues much
 * of the follow-up work in instance lists and the affected-album set. Later calls flush that work,
 * among them DeleteBoundGenresAndLabels, CreateGenreEntries, CreateLabelEntries, AddRatings,
 * AddFoundPictures, UpdateAlbumNamesForAffectedAlbums, UpdateAffectedAlbums and
 * EnsureAlbumArtists. Subtracks described in a track's tags are stored as child rows and are
 * deleted and re-inserted on each refresh.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.Core.Utils;
using static Helium.Dal.Core.Constants;
using static Helium.Dal.Core.Sql.AddUpdateDatabaseSql;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Types;
using Helium.Utils;
using ZalreLia.Abstractions.Factories;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using MySqlConnector;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using FileSystemHelper = Helium.Core.Utils.FileSystemHelper;
namespace Helium.Dal.Core.Repositories
{
    /// <summary>
    /// One instance carries state across many track updates: the lists and sets below grow with
    /// each UpdateItemByCache or UpdateItemByFilename call and are read by the flush methods.
    /// Nothing empties them except ClearStaticData, SetAffectedAlbumIds and the subtrack list reset
    /// inside AddSubtracks. The methods run synchronously, including those that return a Task.
    /// </summary>
    public class UpdateDetailRepository : RepositoryBase, IUpdateDetailRepository, Helium.Dal.Core.Abstractions.Interfaces.IUpdateDetailRepository
    {
        #region class variables
        // common
        private readonly IConnection _connection;
        /// <summary>
        /// Receives the queued genre, label and rating lists in CreateGenreEntries,
        /// CreateLabelEntries and AddRatings, and owns the genre manager that ResetGenres clears.
        /// </summary>
        private readonly Helium.Dal.Core.Abstractions.Interfaces.IUpdateDatabaseRepository _updateDatabaseRepository;
        /// <summary>
        /// Fills each new subtrack row in AddSubtracks from the parent file, the subtrack, its
        /// index and its running offset.
        /// </summary>
        private readonly Helium.Dal.Core.Types.IGenericSubtrackDataSetter _genericSubtrackDataSetter;
        /// <summary>
        /// Recomputes the stored summary of each album in UpdateAffectedAlbums.
        /// </summary>
        private readonly Helium.Dal.Core.Abstractions.Interfaces.IAlbumSummaryUpdaterRepository _albumSummaryUpdater;
        /// <summary>
        /// StoreITunesTags picks the band/album artist branch in UpdateRow, and the whole settings
        /// object is handed to FillDetailFieldsForUpdate on the parameterised path.
        /// </summary>
        private readonly IIMTagSettings _tagSettings;
        private readonly IGeneralSettings _generalSettings;
        /// <summary>
        /// Supplies QuotedArg for values formatted into SQL text, FixedString for sizing tag text
        /// against a column's MaxLength, and typed reads from data readers.
        /// </summary>
        private readonly Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers _databaseHelpers;
        /// <summary>
        /// Exposes DeletedArtists and rebuilds artist ratings and the artist table in
        /// UpdateArtistInformation; it gets this repository's progress and cancellation objects
        /// first.
        /// </summary>
        private readonly Helium.Dal.Core.Abstractions.Interfaces.IArtistUpdaterRepository _artistUpdater;
        /// <summary>
        /// AddSubtracks queues one rating item per user listed here for every inserted subtrack.
        /// </summary>
        private readonly IUserManager _userManager;
        private readonly IPictureManager _pictureManager;
        private readonly IPictureCacheHelper _pictureCacheHelper;
        /// <summary>
        /// Creates the audio file objects whose tags feed UpdateRow and UpdateItemByParameters.
        /// </summary>
        private readonly IIMAudioFileFactory _audioFileFactory;
        /// <summary>
        /// Holds the shared AffectedArtistsList and Biographies collections that several methods
        /// add to, and writes the multiple-artist links for a track.
        /// </summary>
        private readonly Helium.Dal.Core.Abstractions.Interfaces.IArtistDatabaseHelpers _artistDatabaseHelpers;
        /// <summary>
        /// One AddFileItem per refreshed top-level track, built at the end of UpdateRow or
        /// UpdateItemByParameters; subtracks add none.
        /// </summary>
        private readonly List<AddFileItem> _addedFiles = new List<AddFileItem>();
        /// <summary>
        /// Its UserId selects whose rating comes from the tags: in AddSubtracks it is the one user
        /// who gets the subtrack rating, and in UpdateRating it is the only user row updated.
        /// </summary>
        private readonly ICurrentUser _currentUser;
        /// <summary>
        /// Returns the list itself, not a copy, so callers see later additions and ClearStaticData
        /// empties what they hold.
        /// </summary>
        public List<AddFileItem> AddedFileItems => _addedFiles;
        // adds
        private readonly MultipleArtists _multipleArtists = new MultipleArtists();
        /// <summary>
        /// Rating items for newly inserted subtracks, one per user and subtrack; AddRatings passes
        /// the whole list on.
        /// </summary>
        private readonly List<DetailRatingItem> _detailRatingList = new List<DetailRatingItem>();
        /// <summary>
        /// Genre links queued for every refreshed track and every inserted subtrack;
        /// DeleteBoundGenresAndLabels clears the old links of these detail ids and
        /// CreateGenreEntries writes the new ones.
        /// </summary>
        private readonly List<DetailGenreItem> _genreDetailList = new List<DetailGenreItem>();
        /// <summary>
        /// Label links are queued only for top-level tracks; AddSubtracks adds genres and ratings
        /// for subtracks but no labels.
        /// </summary>
        private readonly List<DetailLabelItem> _labelDetailList = new List<DetailLabelItem>();
        /// <summary>
        /// At most one picture item per album id in a run: HandlePictures creates it on the first
        /// track of an album and AddFoundPictures consumes the ones marked IsNew.
        /// </summary>
        private readonly List<UpdateAlbumPictureItem> _newAlbumPictures = new List<UpdateAlbumPictureItem>();
        /// <summary>
        /// Not readonly because SetAffectedAlbumIds replaces it with the caller's set; the
        /// consolidation in UpdateAlbumNamesForAffectedAlbums can also shrink it to a single id.
        /// </summary>
        private HashSet<int> _affectedAlbums = new HashSet<int>();
        /// <summary>
        /// Ids of parent tracks whose subtracks were deleted; DeleteSubtracksForTrack adds them and
        /// ClearStaticData empties the list.
        /// </summary>
        private readonly List<int> _deletedIds = new List<int>();
        /// <summary>
        /// Cleared at the start of every AddSubtracks call, so it only holds the ids inserted by
        /// the most recent call, not by the whole run.
        /// </summary>
        private readonly List<int> _affectedSubtrackIds = new List<int>();
        /// <summary>
        /// Front pictures found in tags, one entry per folder and album name pair (compared without
        /// case), collected by HandleAttachedPictures.
        /// </summary>
        private List<AddAlbumItem> _foundPicturesFromTags = new List<AddAlbumItem>();
        public List<AddAlbumItem> FoundPicturesFromTags => _foundPicturesFromTags;
        /// <summary>
        /// Forwarded from the artist updater; this class never adds to it.
        /// </summary>
        public HashSet<string> DeletedArtists => _artistUpdater.DeletedArtists;

        /// <summary>
        /// The live list; its contents change with the next AddSubtracks call.
        /// </summary>
        public List<int> AffectedSubtrackIds
        {
            get
            {
                return _affectedSubtrackIds;
            }
        }
        /// <summary>
        /// The live list of parent ids whose subtracks were removed, kept until ClearStaticData.
        /// </summary>
        public List<int> DeletedIds
        {
            get
            {
                return _deletedIds;
            }
        }
        #endregion

        #region resets

        /// <summary>
        /// used by UpdateDetailUpdater during folder scan to create setup
        /// genres used to update artists
        /// </summary>
        public void ResetGenres()
        {
            _updateDatabaseRepository.ResetGenreManager();
        }

        /// <summary>
        /// Removes every existing genre and label link of each detail id now queued. It has to run
        /// before CreateGenreEntries and CreateLabelEntries, or it would delete the links those
        /// calls just wrote. A detail queued twice simply gets a second delete that matches
        /// nothing.
        /// </summary>
        public void DeleteBoundGenresAndLabels()
        {
            // The array snapshot keeps the loop independent of any change to the list while the
            // deletes run.
            foreach (DetailGenreItem relationship in _genreDetailList.ToArray())
            {
                var sql = string.Format("DELETE FROM tblGenre_x_Detail WHERE Detail_ID={0}", relationship.DetailId);
                ExecuteNonQuery(sql);
            }

            foreach (DetailLabelItem relationship in _labelDetailList.ToArray())
            {
                var sql = string.Format("DELETE FROM tblLabels_x_Detail WHERE Detail_ID={0}", relationship.DetailId);
                ExecuteNonQuery(sql);
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Empties the queues, the affected albums, the added-file items and the tag pictures. It
        /// leaves _affectedSubtrackIds and _multipleArtists untouched, since both are reset by the
        /// next AddSubtracks or Populate call.
        /// </summary>
        public void ClearStaticData()
        {
            _deletedIds.Clear();
            _detailRatingList.Clear();
            _genreDetailList.Clear();
            _labelDetailList.Clear();
            _newAlbumPictures.Clear();
            _affectedAlbums.Clear();
            _addedFiles.Clear();
            _foundPicturesFromTags.Clear();
        }

        /// <summary>
        /// Returns a copy, unlike AddedFileItems, so changing the returned set does not change this
        /// repository's set.
        /// </summary>
        public HashSet<int> AffectedAlbumIds => new HashSet<int>(_affectedAlbums);

        /// <summary>
        /// Only stores the dependencies; nothing is read from the database until a method is
        /// called.
        /// </summary>
        public UpdateDetailRepository(IConnection connection,
            IImLog log, Helium.Dal.Core.Abstractions.Interfaces.IUpdateDatabaseRepository updateDatabaseRepository,
            Helium.Dal.Core.Abstractions.Interfaces.IAlbumSummaryUpdaterRepository albumSummaryUpdater, IIMTagSettings tagSettings,
            IGeneralSettings generalSettings, Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers databaseHelpers,
            Helium.Dal.Core.Abstractions.Interfaces.IArtistUpdaterRepository _artistUpdater, IUserManager userManager,
            IPictureManager pictureManager, IPictureCacheHelper pictureCacheHelper,
            IIMAudioFileFactory audioFileFactory, Helium.Dal.Core.Abstractions.Interfaces.IArtistDatabaseHelpers artistDatabaseHelpers,
            ICurrentUser currentUser, Helium.Dal.Core.Types.IGenericSubtrackDataSetter genericSubtrackDataSetter, IExtendedLogging extendedLogging) : base(connection, log, extendedLogging)
        {
            _connection = connection;
            _updateDatabaseRepository = updateDatabaseRepository;
            _albumSummaryUpdater = albumSummaryUpdater;
            _tagSettings = tagSettings;
            _generalSettings = generalSettings;
            _databaseHelpers = databaseHelpers;
            // The constructor parameter carries the field's name, so this. is what makes the
            // assignment reach the field; without it the parameter would be assigned to itself and
            // the field stay null.
            this._artistUpdater = _artistUpdater;
            _userManager = userManager;
            _pictureManager = pictureManager;
            _pictureCacheHelper = pictureCacheHelper;
            _audioFileFactory = audioFileFactory;
            _artistDatabaseHelpers = artistDatabaseHelpers;
            _currentUser = currentUser;
            _genericSubtrackDataSetter = genericSubtrackDataSetter;
        }

        /// <summary>
        /// Keeps the caller's set object rather than copying it, so later additions by UpdateRow or
        /// AddAffectedAlbumid appear in the caller's set too, and ClearStaticData clears it.
        /// </summary>
        public void SetAffectedAlbumIds(HashSet<int> newAffectedAlbums)
        {
            _affectedAlbums = newAffectedAlbums;
        }

        public void CreateGenreEntries()
        {
            // GetAwaiter().GetResult() blocks until the async call ends and rethrows its exception
            // directly rather than wrapped in an AggregateException; the same pattern is used for
            // labels and ratings below.
            _updateDatabaseRepository.CreateGenreEntriesAsync(_genreDetailList).GetAwaiter().GetResult();
        }

        public void CreateLabelEntries()
        {
            _updateDatabaseRepository.CreateLabelEntriesAsync(_labelDetailList).GetAwaiter().GetResult();
        }

        public void AddRatings()
        {
            _updateDatabaseRepository.AddRatingsAsync(_detailRatingList).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Resets each affected album's name from its tracks, then tries to merge affected albums
        /// that turn out to be the same release. It runs before UpdateAffectedAlbums in a normal
        /// flush, so the summaries are computed only for albums that survive the merge.
        /// </summary>
        public void UpdateAlbumNamesForAffectedAlbums()
        {
            var sql = string.Empty;
            var albumNames = new Dictionary<int, string>();
            foreach (var albumId in _affectedAlbums.ToList())
            {
                // MAX picks the greatest Album text by the database's string ordering among that
                // album's tracks. For example, tracks tagged "Live" and "Live (Remastered)" name
                // the album "Live (Remastered)"; an album with no tracks gets whatever
                // ExecuteScalarAsString returns for a null result.
                sql = string.Format(@"SELECT Max(tblDetail.Album) FROM tblDetail WHERE album_id={0}", albumId);
                var albumName = ExecuteScalarAsString(sql);
                // The ids come from a set, so each is read once; the guard only matters if that
                // ever changes.
                if (!albumNames.ContainsKey(albumId)) albumNames[albumId] = albumName;
            }

            foreach (var albumId in albumNames.Keys)
            {
                // The name goes into the SQL text through QuotedArg, while the integer id is
                // formatted in as-is.
                sql = string.Format("UPDATE tblAlbums SET AlbumName={0} WHERE Album_id={1}", _databaseHelpers.QuotedArg(albumNames[albumId]), albumId);
                ExecuteNonQuery(sql);
            }

            // here we need to check for duplicates detail that have compilation releases and not
            // point to the same album

            if (_affectedAlbums.Count > 1)
            {
                // get duplicates album data
                var s = string.Join(",", _affectedAlbums);
                // The ids become an IN list; for the set {12, 15} the text is "12,15".
                sql = string.Format("SELECT AlbumName, AlbumArtist, ReleaseType, AlbumPath FROM tblAlbums WHERE Album_id IN ({0})", s);
                var dupAlbums = new List<AlbumCompareHelper>();
                using (var reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        // CD paths are shortened before comparing, so two albums whose paths
                        // differ only in what GetShortenedCdPath removes can still count as equal.
                        var albumPath = _databaseHelpers.GetDbString(reader, 3);
                        if (FileSystemHelper.IsCDPath(albumPath)) albumPath = FileSystemHelper.GetShortenedCdPath(albumPath);
                        dupAlbums.Add(new AlbumCompareHelper()
                        {
                            AlbumName = _databaseHelpers.GetDbString(reader, 0),
                            AlbumArtist = _databaseHelpers.GetDbString(reader, 1),
                            ReleaseType = _databaseHelpers.GetDbInt(reader, 2),
                            AlbumPath = albumPath
                        });
                    }
                }

                // Every other row is compared with the first row read. needsconsolidation turns
                // true at the first difference, so the merge below runs only when all affected
                // albums match the first on name, artist, release type and path.
                var master = dupAlbums[0];
                var needsconsolidation = false;
                for (var i = 1; i < _affectedAlbums.Count; i++)
                {
                    var compare = dupAlbums[i];
                    if (!master.IsEqual(compare))
                    {
                        needsconsolidation = true;
                        break;
                    }
                }

                if (!needsconsolidation)
                {
                    // The master is the first id in the set's enumeration order. Example: affected
                    // {12, 15}, both "Hits" by the same album artist, same type and folder: tracks
                    // of 15 are moved to 12, album 15 is deleted and the set becomes {12}.
                    var affAlbums = _affectedAlbums.ToList();
                    var masterAlbumId = affAlbums[0];
                    for (var i = 1; i < affAlbums.Count; i++)
                    {
                        // Tracks are moved before their album row is deleted, so no track is left
                        // pointing at a removed album at any point in the loop.
                        sql = string.Format("UPDATE tblDetail SET album_id={0} WHERE album_id={1}", masterAlbumId, affAlbums[i]);
                        ExecuteNonQuery(sql);

                        sql = string.Format("DELETE FROM tblAlbums WHERE album_id={0}", affAlbums[i]);
                        ExecuteNonQuery(sql);
                    }

                    // Shrinking the set to the master keeps UpdateAffectedAlbums and
                    // EnsureAlbumArtists from working on album ids that no longer exist.
                    _affectedAlbums.Clear();
                    _affectedAlbums.Add(masterAlbumId);
                }
            }
        }

        public void UpdateAffectedAlbums()
        {
            // Passes an array copy, so the loop is not affected by changes to the set during the
            // summaries.
            UpdateAffectedAlbums(_affectedAlbums.ToArray());
        }

        public void UpdateAffectedAlbums(IEnumerable<int> albumIds)
        {
            foreach (var albumId in albumIds)
            {
                // Each album is summarised in turn on this repository's Connection, and the call
                // blocks until that summary finishes; the fixed arguments after the id are passed
                // the same for every album.
                _albumSummaryUpdater.UpdateAlbumSummaryByIdAsync(albumId, null, false, 0, Connection, string.Empty, string.Empty, false, string.Empty).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Records the artists linked to the child rows of a track (rows whose Parent_Detail_ID is
        /// detailId) in the shared affected-artist list. Unlike UpdateAffectedArtists it deletes no
        /// links.
        /// </summary>
        public void UpdateAffectedArtistsFromSubtrack(int detailId)
        {
            var sql = string.Format("SELECT tblArtist_x_Detail.artist FROM tblArtist_x_Detail INNER JOIN tblDetail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID WHERE tblDetail.Parent_Detail_ID = {0}", detailId);
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    // A null artist is read as an empty string and can be recorded as such.
                    var artist = GetDbString(reader, 0, "");
                    // The list is checked with a case-insensitive comparer, so "ABBA" and "Abba"
                    // are kept once, under the spelling seen first.
                    if (!_artistDatabaseHelpers.AffectedArtistsList.Contains(artist, StringComparer.InvariantCultureIgnoreCase)) _artistDatabaseHelpers.AffectedArtistsList.Add(artist);
                }
            }
        }

        /// <summary>
        /// Removes every child row of a track but keeps the track itself. The artists have to be
        /// recorded first, because once the children are gone the join in
        /// UpdateAffectedArtistsFromSubtrack finds nothing.
        /// </summary>
        private void DeleteSubtracksForTrack(int detailId)
        {
            UpdateAffectedArtistsFromSubtrack(detailId);

            // add id for logging purposes
            _deletedIds.Add(detailId);
            var sql = string.Format("DELETE FROM tblDetail WHERE parent_detail_id={0}", detailId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Inserts one tblDetail child row per subtrack parsed from the XML, through a DataAdapter
        /// whose INSERT is generated from a SELECT that matches no row (Detail_id=-1) and only
        /// supplies the column schema. After each insert it queues a genre link, one rating per
        /// user and the subtrack's artist links for the new id.
        /// </summary>
        private void AddSubtracks(int detailId, string subtracks, string album,
                IIMAudioFile audioFile, IIMAudioFile parentFile, int albumId = -1)
        {
            var addedDetailId = 0;
            var dt = new DataTable();
            SqlCeDataAdapter daSqlCe = null;
            SqlDataAdapter daSqlServer = null;
            MySqlDataAdapter daMySql = null;
            DbCommand cmdInsert;
            // Reset here so AffectedSubtrackIds reports only the rows this call inserts.
            _affectedSubtrackIds.Clear();
            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    // @@IDENTITY returns the last identity value created on this connection, so
                    // running it straight after an insert yields the new Detail_ID.
                    cmdInsert = new SqlCeCommand("SELECT CAST(@@IDENTITY AS INT)", (SqlCeConnection)Connection.DatabaseConnection);

                    daSqlCe = new SqlCeDataAdapter("SELECT current_track, total_tracks, artist, title, remix, subtitle, relyear, bpm, songlength, genre, mood, preference, situation, tempo, lyricist, composer, band_orch, conductor, current_cd, total_cds, obscure, parent_detail_id, recyear, TotalArtists, Album_ID, Album, Path, Filename, songoffset, ParentCurrentTrack, AlbumArtist, Vbr_Cbr, Bitrate, Frequency, PlayCounter, Copyright, Media, Produced, Publisher, AlbumSubtitle, Catalog_id, Albumversion, encoded_by, software_settings, addeddate, titlesortorder, artistsortorder, albumartistsortorder, albumsortorder, track_gain, album_gain FROM tblDetail WHERE Detail_id=-1",
                               (SqlCeConnection)Connection.DatabaseConnection);
                    // The command builder derives the INSERT from the adapter's SELECT, so the
                    // insert covers the columns named there and no others.
                    var cbSqlCe = new SqlCeCommandBuilder(daSqlCe);
                    daSqlCe.InsertCommand = cbSqlCe.GetInsertCommand();
                    // RowUpdated fires after each row is sent; only a successful insert reads the
                    // new id into addedDetailId, which the lambda shares with the loop below.
                    daSqlCe.RowUpdated += (sender, args) =>
                    {
                        if (args.Status == UpdateStatus.Continue && args.StatementType == StatementType.Insert)
                        {
                            addedDetailId = (int)cmdInsert.ExecuteScalar();
                        }
                    };

                    break;
                case DatabaseTypes.SQLServer:
                    cmdInsert = new SqlCommand("SELECT CAST(@@IDENTITY AS INT)", (SqlConnection)Connection.DatabaseConnection);
                    // Only the SQL Server commands get the TIMEOUT_VALUE command timeout in this
                    // method.
                    cmdInsert.CommandTimeout = TIMEOUT_VALUE;
                    daSqlServer = new SqlDataAdapter("SELECT current_track, total_tracks, artist, title, remix, subtitle, relyear, bpm, songlength, genre, mood, preference, situation, tempo, lyricist, composer, band_orch, conductor, current_cd, total_cds, obscure, parent_detail_id, recyear, TotalArtists, Album_ID, Album, Path, Filename, songoffset, ParentCurrentTrack, AlbumArtist, Vbr_Cbr, Bitrate, Frequency, PlayCounter, Copyright, Media, Produced, Publisher, AlbumSubtitle, Catalog_id, Albumversion, encoded_by, software_settings, addeddate, titlesortorder, artistsortorder, albumartistsortorder, albumsortorder, track_gain, album_gain FROM tblDetail WHERE Detail_id=-1",
                         (SqlConnection)Connection.DatabaseConnection);
                    var cbSqlServer = new SqlCommandBuilder(daSqlServer);

                    daSqlServer.InsertCommand = cbSqlServer.GetInsertCommand();
                    daSqlServer.InsertCommand.CommandTimeout = TIMEOUT_VALUE;
                    daSqlServer.RowUpdated += (sender, args) =>
                    {
                        if (args.Status == UpdateStatus.Continue && args.StatementType == StatementType.Insert)
                        {
                            addedDetailId = (int)cmdInsert.ExecuteScalar();
                        }
                    };
                    break;
                case DatabaseTypes.MySQL:
                    daMySql = new MySqlDataAdapter(
                        "SELECT current_track, total_tracks, artist, title, remix, subtitle, relyear, bpm, songlength, genre, mood, preference, situation, tempo, lyricist, composer, band_orch, conductor, current_cd, total_cds, obscure, parent_detail_id, recyear, TotalArtists, Album_ID, Album, Path, Filename, songoffset, ParentCurrentTrack, AlbumArtist, Vbr_Cbr, Bitrate, Frequency, PlayCounter, Copyright, Media, Produced, Publisher, AlbumSubtitle, Catalog_id, Albumversion, encoded_by, software_settings, addeddate, titlesortorder, artistsortorder, albumartistsortorder, albumsortorder, track_gain, album_gain FROM tblDetail WHERE Detail_id=-1",
                        (MySqlConnection)Connection.DatabaseConnection);
                    var cbMySql = new MySqlCommandBuilder(daMySql);

                    daMySql.InsertCommand = cbMySql.GetInsertCommand();
                    daMySql.RowUpdated += (sender, args) =>
                    {
                        if (args.Status == UpdateStatus.Continue && args.StatementType == StatementType.Insert)
                        {
                            // MySQL reports the generated key on the insert command itself, so no
                            // follow-up SELECT is needed.
                            addedDetailId = (int)daMySql.InsertCommand.LastInsertedId;
                        }
                    };
                    break;
            }

            // The same no-match SELECT is run through the repository's reader only to load an
            // empty DataTable with the right columns for NewRow.
            using (var reader = ExecuteReader("SELECT current_track, total_tracks, artist, title, remix, subtitle, relyear, bpm, songlength, genre, mood, preference, situation, tempo, lyricist, composer, band_orch, conductor, current_cd, total_cds, obscure, parent_detail_id, recyear, TotalArtists, Album_ID, Album, Path, Filename, songoffset, ParentCurrentTrack, AlbumArtist, Vbr_Cbr, Bitrate, Frequency, PlayCounter, Copyright, Media, Produced, Publisher, AlbumSubtitle, Catalog_id, Albumversion, encoded_by, software_settings, addeddate, titlesortorder, artistsortorder, albumartistsortorder, albumsortorder, track_gain, album_gain FROM tblDetail WHERE Detail_id=-1"))
            {
                dt.Load(reader);
                var sm = new SubtrackManager();
                sm.ParseXml(subtracks);
                var trackIndex = 0;
                var offsetIndex = 0;
                foreach (var subtrack in sm.Subtracks)
                {
                    // Populate runs per subtrack because the row setter receives the artist count
                    // and AddMultipleArtistsToDatabase at the end of the iteration writes these
                    // artists for the new id.
                    _multipleArtists.Populate(subtrack.Artist, subtrack.Artist, subtrack.MultipleArtists);
                    var row = dt.NewRow();

                    _genericSubtrackDataSetter.SetGenericSubtrackData(row, audioFile, subtrack, trackIndex, dt,
                            sm.Subtracks.Count, detailId, _multipleArtists.Count, album, offsetIndex, albumId, parentFile);

                    // Offsets are a running sum of subtrack lengths: lengths 200, 180 and 240 give
                    // the three rows offsets 0, 200 and 380.
                    offsetIndex += subtrack.SongLength;
                    dt.Rows.Add(row);
                    // Update runs once per row, not once at the end. ADO.NET accepts the changes
                    // of rows it has written, so each call inserts only the new row, and
                    // RowUpdated sets addedDetailId before the genre, rating and artist items
                    // below use it.
                    switch (Connection.DatabaseType)
                    {
                        case DatabaseTypes.SQLServerCompact:
                            daSqlCe.Update(dt);
                            break;
                        case DatabaseTypes.SQLServer:
                            daSqlServer.Update(dt);
                            break;
                        case DatabaseTypes.MySQL:
                            daMySql.Update(dt);
                            break;
                    }

                    // Queued with the database id just read back, together with the subtrack's own
                    // genre text.
                    var detailGenre = new DetailGenreItem()
                    {
                        DetailId = addedDetailId,
                        Genre = subtrack.Genre
                    };
                    _genreDetailList.Add(detailGenre);

                    // One rating per user: everyone gets 0 except the current user, who gets the
                    // subtrack's rating. With three users, three items are queued for each
                    // subtrack.
                    for (var j = 0; j < _userManager.Users.Count; j++)
                    {
                        var drating = new DetailRatingItem
                        {
                            DetailId = addedDetailId,
                            Rating = 0,
                            UserId = _userManager.Users[j].UserId
                        };
                        if (_currentUser.UserId == _userManager.Users[j].UserId)
                            drating.Rating = subtrack.Rating;

                        _detailRatingList.Add(drating);
                    }

                    // will add multiple artist for detail track
                    AddMultipleArtistsToDatabase(addedDetailId);

                    // Collected so callers can find the rows this call created through
                    // AffectedSubtrackIds.
                    _affectedSubtrackIds.Add(addedDetailId);

                    trackIndex++;
                }
            }
        }

        /// <summary>
        /// Records the artists currently linked to the track in the shared list, then deletes those
        /// links. Callers write the new links straight afterwards with
        /// AddMultipleArtistsToDatabase, and the recorded names let the artist updater revisit
        /// artists that may have lost tracks.
        /// </summary>
        public void UpdateAffectedArtists(int detailId)
        {
            var sql = string.Format("SELECT distinct artist FROM tblArtist_x_Detail WHERE detail_id = {0}", detailId);
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    var artist = GetDbString(reader, 0, "");
                    if (!_artistDatabaseHelpers.AffectedArtistsList.Contains(artist, StringComparer.InvariantCultureIgnoreCase)) _artistDatabaseHelpers.AffectedArtistsList.Add(artist);
                }
            }

            sql = string.Format("DELETE FROM tblArtist_x_Detail WHERE detail_id = {0}", detailId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Reads the same links as UpdateAffectedArtists but changes nothing. The HashSet uses the
        /// default case-sensitive comparer, unlike the shared list.
        /// </summary>
        public HashSet<string> GetAffectedArtists(int detailId)
        {
            var artists = new HashSet<string>();
            var sql = string.Format("SELECT distinct artist FROM tblArtist_x_Detail WHERE detail_id = {0}", detailId);
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    artists.Add(GetDbString(reader, 0, ""));
                }
            }

            return artists;
        }

        /// <summary>
        /// Writes the artist links of _multipleArtists for the track now; artists not yet in
        /// tblArtists get a null id, bound later by the artist updater.
        /// </summary>
        private void AddMultipleArtistsToDatabase(int detailId)
        {
            // Writes links for whatever _multipleArtists holds now, so a Populate for this detail
            // has to come first.
            _artistDatabaseHelpers.AddMultipleArtistsToDatabaseFromAdd(detailId, _multipleArtists);
            // CommitChangesAsync is handed a delegate that runs each statement through this
            // repository's ExecNonQueryAsync, and the call blocks until all are done.
            _artistDatabaseHelpers.CommitChangesAsync((sql, parameters) => ExecNonQueryAsync(sql, parameters)).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Deletes the links without recording their artists, unlike UpdateAffectedArtists.
        /// </summary>
        public void DeleteMultipleArtists(int detailId)
        {
            var sql = string.Format("DELETE FROM tblArtist_x_Detail WHERE detail_id = {0}", detailId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Deletes tracks and their rating rows in chunks, emptying the caller's list as it goes.
        /// </summary>
        public void RemoveTracksInBatch(List<int> idList)
        {
            // Chunk size for the IN list. For 5000 ids the loop runs with 2048, 2048 and 904 ids.
            var step = 2048;
            try
            {
                while (idList.Count > 0)
                {
                    var index = 0;
                    var count = step;
                    if (count > idList.Count) count = idList.Count;
                    // Always takes from the front, since each finished chunk is removed from the
                    // list at the end of the pass.
                    var batch = idList.GetRange(index, count);
                    var ids = string.Join(",", batch);
                    var sql = string.Format("DELETE FROM tblDetail WHERE detail_id IN ({0})", ids);
                    ExecuteNonQuery(sql);
                    sql = string.Format("DELETE FROM tblRating WHERE detail_id IN ({0})", ids);
                    ExecuteNonQuery(sql);
                    // Only reached once both deletes succeed; if one throws, the loop ends in the
                    // catch below, and the failed chunk and everything after it stay in idList.
                    idList.RemoveRange(index, count);
                }
            }
            catch (Exception ex)
            {
                Log.Error("RemoveTracksDalEx: " + ex.Message + " st: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Copies the tags of af into an adapter row of tblDetail and queues the track's side work
        /// (artists, subtracks, labels, genres, pictures, added-file item). The caller still has to
        /// call the adapter's Update for the row itself to reach the database.
        /// </summary>
        private void UpdateRow(DataRow row, IIMAudioFile af, DataTable dt, string originalFile, bool updateArtists)
        {
            var detailId = -1;
            // Depending on the provider, Detail_ID can arrive as int or byte; any other type
            // leaves detailId at -1.
            if (row[IDX_DETAIL_ID] is int) detailId = (int)row[IDX_DETAIL_ID];
            else if (row[IDX_DETAIL_ID] is byte)
            {
                byte b = (byte)row[IDX_DETAIL_ID];
                detailId = b;
            }

            var albumId = -1;
            // Album_ID must be an int here; a DBNull or other type throws InvalidCastException.
            albumId = (int)row[IDX_ALBUM_ID];

            if (!_affectedAlbums.Contains(albumId))
                _affectedAlbums.Add(albumId);

            // multiple artists
            var artist = af.Artist.Trim();
            var title = af.Title;
            // The artist links written later in this method, and the TotalArtists value, come from
            // this Populate, so nothing between here and there may repopulate _multipleArtists.
            _multipleArtists.Populate(artist, af.ArtistSortOrder, af.MultipleArtists);

            // Only MySQL gets the id written back into the row.
            if (_connection.DatabaseType == DatabaseTypes.MySQL)
                row[IDX_DETAIL_ID] = detailId;

            row[IDX_ALBUM_ID] = albumId;
            // For CDA items the tag flags, size, bitrate, frequency, length, gain values and
            // last-write time stay as stored.
            if (af.ActiveFileType != AudioFileTypes.CDA)
            {
                // tags present
                row[IDX_TAGS] = af.PresentTagsAsByte;

                // file size
                row[IDX_FILESIZE] = af.GetAudioProperties.FileSize;

                // vbr/cbr
                if (af.GetAudioProperties.IsVbr) row[IDX_VBR_CBR] = 1;
                else row[IDX_VBR_CBR] = 0;
                row[IDX_BITRATE] = af.GetAudioProperties.Bitrate;
                row[IDX_FREQUENCY] = af.GetAudioProperties.SampleRate;
                row[IDX_SONGLENGTH] = af.GetAudioProperties.Duration;

                row[IDX_TRACK_GAIN] = af.TrackGain;
                row[IDX_ALBUM_GAIN] = af.AlbumGain;

                row[IDX_LASTMODIFIED] = File.GetLastWriteTime(af.ActiveFileName);
            }

            // added date
            row[IDX_MODIFIEDDATE] = DateTime.Now;
            row[IDX_PICS] = (byte)af.Pictures.Count;

            // The trimmed artist is used here and as the biography key below.
            row[IDX_ARTIST] = _databaseHelpers.FixedString(artist, dt.Columns[IDX_ARTIST].MaxLength); // Prevent overflows        

            // add biography to the artist table if provided in the audio file.
            if (!string.IsNullOrEmpty(af.Biography))
            {
                // The first biography seen for an artist name in a run is kept; later ones for the
                // same name are ignored.
                if (!_artistDatabaseHelpers.Biographies.ContainsKey(artist))
                    _artistDatabaseHelpers.Biographies.Add(artist, af.Biography);
            }

            row[IDX_TITLE] = _databaseHelpers.FixedString(title, dt.Columns[IDX_TITLE].MaxLength); // Prevent Overflows
            row[IDX_SUBTITLE] = _databaseHelpers.FixedString(af.Subtitle, dt.Columns[IDX_SUBTITLE].MaxLength);

            var album = _databaseHelpers.FixedString(af.Album, dt.Columns[IDX_ALBUM].MaxLength);
            row[IDX_ALBUM] = album;
            row[IDX_REMIX] = _databaseHelpers.FixedString(af.Remix, dt.Columns[IDX_REMIX].MaxLength);
            // Only the year of each date tag is stored.
            row[IDX_RECYEAR] = af.RecordingDate.Year;

            // TryParse leaves 0 on failure, so an empty or non-integer BPM such as "120.5" is
            // stored as 0.
            int.TryParse(af.Bpm, out int result);
            row[IDX_BPM] = result;
            var genre = _databaseHelpers.FixedString(af.Genre, dt.Columns[IDX_GENRE].MaxLength);
            row[IDX_GENRE] = genre;
            row[IDX_CURRENT_TRACK] = af.CurrentTrack;
            row[IDX_TOTAL_TRACKS] = af.TotalTracks;
            row[IDX_CURRENT_CD] = af.CurrentCd;
            row[IDX_TOTAL_CD] = af.TotalCds;
            row[IDX_TEMPO] = _databaseHelpers.FixedString(af.Tempo, dt.Columns[IDX_TEMPO].MaxLength); // kept for larger tempo strings
            row[IDX_MOOD] = _databaseHelpers.FixedString(af.Mood, dt.Columns[IDX_MOOD].MaxLength);
            row[IDX_PREFERENCE] = _databaseHelpers.FixedString(af.Preference, dt.Columns[IDX_PREFERENCE].MaxLength);
            row[IDX_SITUATION] = _databaseHelpers.FixedString(af.Situation, dt.Columns[IDX_SITUATION].MaxLength);

            // Sort orders fall back to the display text: an empty ArtistSortOrder becomes the
            // trimmed artist, an empty TitleSortOrder the title, and an empty AlbumSortOrder the
            // sized album text.
            var artistSortOrder = af.ArtistSortOrder;
            if (string.IsNullOrEmpty(artistSortOrder))
            {
                if (_multipleArtists.HasMultipleArtists)
                {
                    if (!string.IsNullOrEmpty(artistSortOrder)) artistSortOrder = _multipleArtists.GetSortOrderString(artistSortOrder);
                }

                if (string.IsNullOrEmpty(artistSortOrder)) artistSortOrder = artist;
            }

            row[IDX_ARTISTSORTORDER] = _databaseHelpers.FixedString(artistSortOrder, dt.Columns[IDX_ARTISTSORTORDER].MaxLength);

            var titleSortOrder = af.TitleSortOrder;
            if (string.IsNullOrEmpty(titleSortOrder)) titleSortOrder = title;
            row[IDX_TITLESORTORDER] = _databaseHelpers.FixedString(titleSortOrder, dt.Columns[IDX_TITLESORTORDER].MaxLength);


            var albumSortOrder = af.AlbumSortOrder;
            if (string.IsNullOrEmpty(albumSortOrder)) albumSortOrder = album;
            row[IDX_ALBUMSORTORDER] = _databaseHelpers.FixedString(albumSortOrder, dt.Columns[IDX_ALBUMSORTORDER].MaxLength);

            row[IDX_COMMENT] = _databaseHelpers.FixedString(af.Comment, dt.Columns[IDX_COMMENT].MaxLength);
            row[IDX_COMPOSER] = _databaseHelpers.FixedString(af.Composer, dt.Columns[IDX_COMPOSER].MaxLength);
            row[IDX_COPYRIGHT] = _databaseHelpers.FixedString(af.Copyright, dt.Columns[IDX_COPYRIGHT].MaxLength);
            row[IDX_ENCODED_BY] = _databaseHelpers.FixedString(af.EncodedBy, dt.Columns[IDX_ENCODED_BY].MaxLength);
            row[IDX_MEDIA] = _databaseHelpers.FixedString(af.Media, dt.Columns[IDX_MEDIA].MaxLength);
            row[IDX_PRODUCED] = _databaseHelpers.FixedString(af.ProducedNotice, dt.Columns[IDX_PRODUCED].MaxLength);
            var label = _databaseHelpers.FixedString(af.Publisher, dt.Columns[IDX_PUBLISHER].MaxLength);
            row[IDX_PUBLISHER] = label;
            row[IDX_RELYEAR] = af.ReleaseDate.Year;

            // software settings
            row[IDX_SOFTWARESETTINGS] = _databaseHelpers.FixedString(af.SoftwareSettings, dt.Columns[IDX_SOFTWARESETTINGS].MaxLength);
            row[IDX_LYRICIST] = _databaseHelpers.FixedString(af.Lyricist, dt.Columns[IDX_LYRICIST].MaxLength);

            // album subtitle
            var albumSubTitle = _databaseHelpers.FixedString(af.AlbumSubtitle, dt.Columns[IDX_ALBUMSUBTITLE].MaxLength);
            row[IDX_ALBUMSUBTITLE] = albumSubTitle;

            row[IDX_LANG] = _databaseHelpers.FixedString(af.Language, dt.Columns[IDX_LANG].MaxLength);
            row[IDX_ORG_ARTIST] = _databaseHelpers.FixedString(af.OriginalArtist, dt.Columns[IDX_ORG_ARTIST].MaxLength);
            row[IDX_ORG_TITLE] = _databaseHelpers.FixedString(af.OriginalTitle, dt.Columns[IDX_ORG_TITLE].MaxLength);
            row[IDX_ORG_LYRICIST] = _databaseHelpers.FixedString(af.OriginalLyricist, dt.Columns[IDX_ORG_LYRICIST].MaxLength);
            row[IDX_ORG_YEAR] = af.OriginalRecordingDate.Year;

            // An empty album artist sort order falls back to the album artist before the branches
            // below size or replace it.
            var albumartistSortOrder = af.AlbumArtistSortOrder.Trim();
            if (string.IsNullOrEmpty(albumartistSortOrder)) albumartistSortOrder = af.AlbumArtist;

            // bo becomes the album artist recorded in AddFileItem. MPEG files with StoreITunesTags
            // set take the first branch; everything else takes the plain branch at the bottom.
            var bo = af.AlbumArtist;
            // if we have an itunes file and our parameter for using itunes tags is set then:
            if (af.ActiveFileType == AudioFileTypes.MPEG && _tagSettings.StoreITunesTags)
            {
                // bo: if our id3 band_orchestra is null or empty:
                if (string.IsNullOrEmpty(af.BandOrchestra))
                {
                    // bo: then use itunes album artist
                    bo = _databaseHelpers.FixedString(af.AlbumArtist, dt.Columns[IDX_ALBUMARTIST].MaxLength);
                    row[IDX_BANDORCH] = _databaseHelpers.FixedString(af.AlbumArtist, dt.Columns[IDX_BANDORCH].MaxLength);
                    row[IDX_ALBUMARTIST] = bo;

                    // applies the itunes sort order album artist version
                    if (string.IsNullOrEmpty(af.AlbumArtistSortOrder))
                    {
                        // With no album artist sort order in the tags, ITunesTSO2 wins if present.
                        // Example: sort order empty and ITunesTSO2 "Beatles, The" stores "Beatles,
                        // The"; both empty stores the album artist fallback chosen above.
                        if (string.IsNullOrEmpty(af.ITunesTSO2))
                        {
                            // applies the itunes album artist sort string if our album artist sort order is empty
                            albumartistSortOrder = _databaseHelpers.FixedString(albumartistSortOrder, dt.Columns[IDX_ALBUMARTISTSORTORDER].MaxLength);
                            row[IDX_ALBUMARTISTSORTORDER] = albumartistSortOrder; // Prevents overflows
                        }
                        else
                        {
                            // overrides albumartist sort string with ITunes TS02 comment tag then
                            albumartistSortOrder = _databaseHelpers.FixedString(af.ITunesTSO2, dt.Columns[IDX_ALBUMARTISTSORTORDER].MaxLength);
                            row[IDX_ALBUMARTISTSORTORDER] = albumartistSortOrder; // Prevents overflows
                        }
                    }
                    else
                    {
                        albumartistSortOrder = _databaseHelpers.FixedString(albumartistSortOrder, dt.Columns[IDX_ALBUMARTISTSORTORDER].MaxLength);
                        row[IDX_ALBUMARTISTSORTORDER] = albumartistSortOrder; // Prevents overflows
                    }
                }
                else
                {
                    // A band/orchestra tag fills both band_orch and the album artist sort order,
                    // and the AlbumArtist column keeps its stored value.
                    bo = _databaseHelpers.FixedString(af.BandOrchestra, dt.Columns[IDX_BANDORCH].MaxLength);
                    row[IDX_BANDORCH] = bo;
                    albumartistSortOrder = _databaseHelpers.FixedString(af.BandOrchestra, dt.Columns[IDX_ALBUMARTISTSORTORDER].MaxLength);
                    row[IDX_ALBUMARTISTSORTORDER] = albumartistSortOrder;
                }
            }
            else
            {
                // bo: set to albumartist
                bo = _databaseHelpers.FixedString(af.AlbumArtist, dt.Columns[IDX_ALBUMARTIST].MaxLength);
                // Here band_orch gets the band/orchestra tag as is, while AlbumArtist and bo get
                // the tag's album artist.
                row[IDX_BANDORCH] = _databaseHelpers.FixedString(af.BandOrchestra, dt.Columns[IDX_BANDORCH].MaxLength);
                row[IDX_ALBUMARTIST] = bo;
                albumartistSortOrder = _databaseHelpers.FixedString(albumartistSortOrder, dt.Columns[IDX_ALBUMARTISTSORTORDER].MaxLength);
                row[IDX_ALBUMARTISTSORTORDER] = albumartistSortOrder; // Prevents overflows
            }

            row[IDX_CONDUCTOR] = _databaseHelpers.FixedString(af.Conductor, dt.Columns[IDX_CONDUCTOR].MaxLength);
            // Release types below 0 or equal to 255 are stored as 0; other values are cast to
            // byte.
            var rt = (int)af.ReleaseType;
            if (rt < 0 || rt == 255) rt = 0; // 255 came back on a w.germany vinyle rip?
            row[IDX_RELEASETYPE] = (byte)rt;
            var qual = (int)af.Quality;
            // Quality is kept only in the range 0 to 5; for example 7 or -1 is stored as 0.
            if (qual < 0 || qual > 5) qual = 0;
            row[IDX_QUALITY] = (byte)qual;
            row[IDX_PARTOFSERIES] = _databaseHelpers.FixedString(af.PartOfSeries, dt.Columns[IDX_PARTOFSERIES].MaxLength);
            row[IDX_GROUPING] = _databaseHelpers.FixedString(af.ContentGroupDescription, dt.Columns[IDX_GROUPING].MaxLength);
            row[IDX_CATALOGID] = _databaseHelpers.FixedString(af.CatalogNumber, dt.Columns[IDX_CATALOGID].MaxLength);
            row[IDX_ISRC] = _databaseHelpers.FixedString(af.ISRC, dt.Columns[IDX_ISRC].MaxLength);

            // The play counter is written only for files whose name ends in .mp3 in any case.
            // UpdateItemByFilename passes a null originalFile, which gives an empty extension, so
            // that path leaves the counter unchanged.
            var ext = (Path.GetExtension(originalFile) ?? string.Empty).ToLowerInvariant();
            if (ext == ".mp3") row[IDX_PLAYCOUNTER] = af.PlayCounter;

            // row 62 is last played and should not be updated
            row[IDX_TOTALARTISTS] = _multipleArtists.Count;

            // The old links are recorded and removed, then the ones from the Populate above are
            // written. This has to happen before AddSubtracks further down, which repopulates
            // _multipleArtists for each subtrack.
            if (updateArtists)
            {
                UpdateAffectedArtists(detailId);

                // will add multiple artist for detail track
                AddMultipleArtistsToDatabase(detailId);
            }

            row[IDX_FILEOWNER] = _databaseHelpers.FixedString(af.Owner, dt.Columns[IDX_FILEOWNER].MaxLength);
            // Obscure is copied as it is, without sizing.
            row[IDX_OBSCURE] = af.Obscure;
            var customTagField1 = af.CustomTagField1;
            // spotify id for example
            row[IDX_CUSTOM1] = _databaseHelpers.FixedString(af.CustomTagField1, dt.Columns[IDX_CUSTOM1].MaxLength);
            row[IDX_CUSTOM2] = _databaseHelpers.FixedString(af.CustomTagField2, dt.Columns[IDX_CUSTOM2].MaxLength);
            row[IDX_CUSTOM3] = _databaseHelpers.FixedString(af.CustomTagField3, dt.Columns[IDX_CUSTOM3].MaxLength);
            row[IDX_CUSTOM4] = _databaseHelpers.FixedString(af.CustomTagField4, dt.Columns[IDX_CUSTOM4].MaxLength);
            row[IDX_CUSTOM5] = _databaseHelpers.FixedString(af.CustomTagField5, dt.Columns[IDX_CUSTOM5].MaxLength);
            row[IDX_CUSTOM6] = _databaseHelpers.FixedString(af.CustomTagField6, dt.Columns[IDX_CUSTOM6].MaxLength);
            row[IDX_CUSTOM7] = _databaseHelpers.FixedString(af.CustomTagField7, dt.Columns[IDX_CUSTOM7].MaxLength);
            row[IDX_CUSTOM8] = _databaseHelpers.FixedString(af.CustomTagField8, dt.Columns[IDX_CUSTOM8].MaxLength);
            row[IDX_CUSTOM9] = _databaseHelpers.FixedString(af.CustomTagField9, dt.Columns[IDX_CUSTOM9].MaxLength);
            row[IDX_CUSTOM10] = _databaseHelpers.FixedString(af.CustomTagField10, dt.Columns[IDX_CUSTOM10].MaxLength);

            // Only the flag is set here; the lyrics text goes to tblLyrics through AddLyrics or
            // DeleteLyrics in UpdateItemByCache.
            if (!string.IsNullOrEmpty(af.Lyrics)) row[IDX_HASLYRICS] = 1;
            else row[IDX_HASLYRICS] = 0;

            row[IDX_TKEY] = _databaseHelpers.FixedString(af.InitialKey, dt.Columns[IDX_TKEY].MaxLength);

            // 81 is unused

            // 82 added date set above

            // 83 albumversion
            row[IDX_ALBUMVERSION] = _databaseHelpers.FixedString(af.Albumversion, dt.Columns[IDX_ALBUMVERSION].MaxLength);
            // mixmaster 1 marks a track with child rows, and it may arrive as byte or int.
            // Existing children are always dropped and the flag cleared. The flag goes back to 1
            // only if the tags still describe subtracks with lengths. Example: a track that had
            // five subtracks and whose tags now carry none ends with flag 0 and no children.
            var hasSubTracks = 0;
            var obj = row[IDX_MIXMASTER];
            if (obj is byte) hasSubTracks = (byte)obj;
            else if (obj is int) hasSubTracks = (int)obj;

            if (hasSubTracks == 1)
            {
                // just delete them for now - we could compare them I guess like if it's a cda file
                row[IDX_MIXMASTER] = 0;
                DeleteSubtracksForTrack(detailId);
            }

            if (!string.IsNullOrEmpty(af.Subtracks))
            {
                var sm = new SubtrackManager();
                sm.ParseXml(af.Subtracks);
                // Subtracks are re-inserted only when at least one is parsed and the subtracks
                // have lengths.
                var containsLength = sm.Subtracks.Count > 0 && sm.SubtracksHaveLength;
                if (containsLength)
                {
                    row[IDX_MIXMASTER] = 1;
                    // sometimes we lose the cue track artist and other info - this corrects that
                    IIMAudioFile parentFile = null;
                    // A parent file is loaded from originalFile only when one is given;
                    // UpdateItemByFilename passes null, so AddSubtracks gets a null parent there.
                    if (!string.IsNullOrEmpty(originalFile))
                    {
                        parentFile = _audioFileFactory.CreateWithID3v2TagModes();
                        parentFile.LoadFile(originalFile, false);
                    }

                    AddSubtracks(detailId, af.Subtracks, album, af, parentFile, albumId);
                }
            }

            var hasMultipleComments = af.HasMultipleComments;
            if (hasMultipleComments) row[IDX_HASMULTIPLECOMMENTS] = 1;
            else row[IDX_HASMULTIPLECOMMENTS] = 0;

            // The label is the sized publisher text, while the genre link below uses the raw genre
            // tag.
            var detailLabel = new DetailLabelItem()
            {
                DetailId = detailId,
                Label = label
            };
            _labelDetailList.Add(detailLabel);

            var detailGenre = new DetailGenreItem()
            {
                DetailId = detailId,
                Genre = af.Genre,
            };
            _genreDetailList.Add(detailGenre);

            // Runs after the album id is known, since picture items are kept per album.
            HandlePictures(af, albumId);

            // AlbumId is -1 here, and the album, artist, version and label come from the row after
            // sizing, so they match what is stored.
            var fi = new AddFileItem()
            {
                DetailId = detailId,
                AlbumId = -1,
                Album = row[IDX_ALBUM].ToString(),
                Filename = originalFile,
                Artist = row[IDX_ARTIST].ToString(),
                AlbumVersion = row[IDX_ALBUMVERSION].ToString(),
                AlbumLabel = row[IDX_PUBLISHER].ToString(),
                AlbumArtist = bo,
                ArtistSortOrder = artistSortOrder,
                AlbumArtistSortOrder = albumartistSortOrder,
                AlbumSubtitle = albumSubTitle,
                Path = Path.GetDirectoryName(originalFile)
            };

            // For CD paths the full folder is kept in OriginalPath and the shortened form becomes
            // Path.
            fi.IsCdPath = FileSystemHelper.IsCDPath(fi.Path);
            if (fi.IsCdPath)
            {
                fi.OriginalPath = fi.Path;
                fi.Path = FileSystemHelper.GetShortenedCdPath(fi.Path);
            }

            _addedFiles.Add(fi);
        }

        /// <summary>
        /// Stores a picture for each album that HandlePictures marked as new. The picture manager
        /// copies the file and returns the path to store; that path goes into tblAlbums and a
        /// cached image named after the album id is built under ImageCacheFolder, with
        /// "no-album.jpg" passed along as its fallback name.
        /// </summary>
        public void AddFoundPictures()
        {
            var imageCache = _generalSettings.ImageCacheFolder;
            foreach (var newPicture in _newAlbumPictures)
            {
                if (newPicture.IsNew && !string.IsNullOrEmpty(newPicture.Filename))
                {
                    var newPathFilename = newPicture.Filename;

                    if (!string.IsNullOrEmpty(newPathFilename))
                    {
                        var album = new HelperAlbum()
                        {
                            AlbumArtist = newPicture.AlbumArtist,
                            AlbumName = newPicture.Album,
                            AlbumVersion = newPicture.AlbumVersion,
                            AlbumLabel = newPicture.AlbumLabel
                        };
                        // this will copy the picture to the new path based on the base artists folder and deal if overwrite settings
                        newPathFilename = _pictureManager.CopyAlbumPicture(newPathFilename, newPicture.AlbumPath, album, _generalSettings.ForceCopyAlbumPicturesDuringAdd);
                        // The stored path is the one returned by CopyAlbumPicture, not the source
                        // file found in tags or on disk.
                        var sql = string.Format(
                            "UPDATE tblAlbums SET AlbumPicturePath = {0} WHERE Album_ID = {1}",
                            _databaseHelpers.QuotedArg(newPathFilename), newPicture.AlbumId);
                        ExecuteNonQuery(sql);

                        var imagename = _pictureCacheHelper.CacheAlbumPictureFilename(newPicture.AlbumId);
                        imagename = string.Format(Path.Combine(imageCache, imagename));
                        _pictureCacheHelper.CreateImageCache(newPathFilename, imagename, "no-album.jpg", ImageCacheTypes.Album);
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the first matching album row. With no match, the returned object keeps
        /// whatever values a new BasicAlbumData has.
        /// </summary>
        private BasicAlbumData GetBasicAlbumData(int albumId)
        {
            var data = new BasicAlbumData();
            var sql = string.Format("SELECT AlbumName, AlbumArtist, AlbumPicturePath, AlbumPath, AlbumVersion, AlbumLabel FROM tblAlbums WHERE Album_ID = {0}", albumId);
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    data.Album = GetDbString(reader, 0, "");
                    data.AlbumArtist = GetDbString(reader, 1, "");
                    data.AlbumPicturePath = GetDbString(reader, 2, "");
                    data.AlbumPath = GetDbString(reader, 3, "");
                    data.AlbumVersion = GetDbString(reader, 4, "");
                    data.AlbumLabel = GetDbString(reader, 5, "");

                    break;
                }
            }

            return data;
        }

        /// <summary>
        /// Decides once per album and run whether a picture should be added. The first track of an
        /// album creates the item from the database. A stored picture that is missing or no longer
        /// on disk is replaced by the front picture in the tags or, failing that, the first picture
        /// file the folder scan returns. Once an item is marked new, later tracks of the album
        /// leave it alone.
        /// </summary>
        private void HandlePictures(IIMAudioFile af, int albumId)
        {
            var newNtoAlbumItem = _newAlbumPictures.FirstOrDefault(x => x.AlbumId == albumId);
            if (newNtoAlbumItem == null)
            {
                var data = GetBasicAlbumData(albumId);

                newNtoAlbumItem = new UpdateAlbumPictureItem()
                {
                    AlbumId = albumId,
                    Album = data.Album,
                    AlbumArtist = data.AlbumArtist,
                    Filename = data.AlbumPicturePath,
                    AlbumPath = data.AlbumPath,
                    AlbumVersion = data.AlbumVersion,
                    AlbumLabel = data.AlbumLabel,
                    IsNew = false
                };

                _newAlbumPictures.Add(newNtoAlbumItem);
            }

            if (!newNtoAlbumItem.IsNew)
            {
                // An album whose stored picture file still exists is never marked new, so
                // AddFoundPictures leaves it untouched.
                if (string.IsNullOrEmpty(newNtoAlbumItem.Filename) || !File.Exists(newNtoAlbumItem.Filename))
                {
                    var frontPicture = af.ExtractOptimalFrontPicture;

                    if (!string.IsNullOrEmpty(frontPicture))
                    {
                        newNtoAlbumItem.Filename = frontPicture;
                        newNtoAlbumItem.IsNew = true;
                    }
                    else
                    {
                        var recursiveScan = new RecursiveScan();
                        // The scan searches the album folder stored in tblAlbums, not the folder
                        // of the current file, and takes the first result in the scanner's order.
                        var picturesFound = recursiveScan.RecursiveScanPath(newNtoAlbumItem.AlbumPath, HeliumHelpers.AllPictureFilesFilterList, null);
                        if (picturesFound.Count > 0)
                        {
                            newNtoAlbumItem.Filename = picturesFound[0];
                            newNtoAlbumItem.IsNew = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the row of a file located by folder and name, reading the tags from that same
        /// file. For example, "C:\Music\A\01.mp3" is looked up as path "C:\Music\A" and filename
        /// "01.mp3".
        /// </summary>
        public void UpdateItemByFilename(string fullFilename)
        {
            var filename = Path.GetFileName(fullFilename);
            var path = Path.GetDirectoryName(fullFilename);
            // SQLite and PostgreSQL have no data adapter here: the row is written with a
            // parameterised update instead.
            if (Connection.DatabaseType == DatabaseTypes.SQLite || Connection.DatabaseType == DatabaseTypes.PostgreSQL)
            {
                // This path always updates the artist links as well.
                UpdateItemByParameters(fullFilename, true);
                return;
            }
            SqlCeDataAdapter daSqlCe = null;
            SqlDataAdapter daSqlServer = null;
            MySqlDataAdapter daMySql = null;
            var sql = string.Empty;
            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    sql = string.Format("SELECT Detail_ID, Album_ID, Parent_Detail_ID, songoffset, path, filename, artist, title, subtitle, album, remix, recyear, songlength, filesize, bpm, genre, tags, current_track, total_tracks, current_cd, total_cds, vbr_cbr, bitrate, frequency, tempo, mood, preference, situation, artistsortorder, titlesortorder, albumsortorder, ItemType, comment, composer, copyright, encoded_by, media, produced, publisher, relyear, software_settings, lyricist, AlbumSubtitle, lang, org_artist, org_title, org_lyricist, orgyear, pics, band_orch, conductor, mixmaster, HasMultipleComments, releasetype, Quality, PartOfSeries, AlbumArtist, grouping, catalog_id, AddedDate, isrc, PlayCounter, LastPlayed, TotalArtists, FileOwner, Obscure, AlbumArtistSortOrder, track_gain, album_gain, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10, haslyrics, tkey, isdirty, ModifiedDate, AlbumVersion, LastModified, ParentCurrentTrack  FROM tblDetail WHERE Path={0} AND Filename={1}",
                        _databaseHelpers.QuotedArg(path), _databaseHelpers.QuotedArg(filename));
                    daSqlCe = new SqlCeDataAdapter(sql, (SqlCeConnection)Connection.DatabaseConnection);
                    var cbSqlCe = new SqlCeCommandBuilder(daSqlCe);
                    daSqlCe.UpdateCommand = cbSqlCe.GetUpdateCommand();
                    break;
                case DatabaseTypes.SQLServer:
                    sql = string.Format("SELECT Detail_ID, Album_ID, Parent_Detail_ID, songoffset, path, filename, artist, title, subtitle, album, remix, recyear, songlength, filesize, bpm, genre, tags, current_track, total_tracks, current_cd, total_cds, vbr_cbr, bitrate, frequency, tempo, mood, preference, situation, artistsortorder, titlesortorder, albumsortorder, ItemType, comment, composer, copyright, encoded_by, media, produced, publisher, relyear, software_settings, lyricist, AlbumSubtitle, lang, org_artist, org_title, org_lyricist, orgyear, pics, band_orch, conductor, mixmaster, HasMultipleComments, releasetype, Quality, PartOfSeries, AlbumArtist, grouping, catalog_id, AddedDate, isrc, PlayCounter, LastPlayed, TotalArtists, FileOwner, Obscure, AlbumArtistSortOrder, track_gain, album_gain, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10, haslyrics, tkey, isdirty, ModifiedDate, AlbumVersion, LastModified, ParentCurrentTrack  FROM tblDetail WHERE Path={0} AND Filename={1}",
                        _databaseHelpers.QuotedArg(path), _databaseHelpers.QuotedArg(filename));
                    daSqlServer = new SqlDataAdapter("SELECT Detail_ID, Album_ID, Parent_Detail_ID, songoffset, path, filename, artist, title, subtitle, album, remix, recyear, songlength, filesize, bpm, genre, tags, current_track, total_tracks, current_cd, total_cds, vbr_cbr, bitrate, frequency, tempo, mood, preference, situation, artistsortorder, titlesortorder, albumsortorder, ItemType, comment, composer, copyright, encoded_by, media, produced, publisher, relyear, software_settings, lyricist, AlbumSubtitle, lang, org_artist, org_title, org_lyricist, orgyear, pics, band_orch, conductor, mixmaster, HasMultipleComments, releasetype, Quality, PartOfSeries, AlbumArtist, grouping, catalog_id, AddedDate, isrc, PlayCounter, LastPlayed, TotalArtists, FileOwner, Obscure, AlbumArtistSortOrder, track_gain, album_gain, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10, haslyrics, tkey, isdirty, ModifiedDate, AlbumVersion, LastModified, ParentCurrentTrack  FROM tblDetail WHERE Detail_ID=-1",
                        (SqlConnection)Connection.DatabaseConnection);
                    var cbSqlServer = new SqlCommandBuilder(daSqlServer);
                    daSqlServer.UpdateCommand = cbSqlServer.GetUpdateCommand();
                    daSqlServer.UpdateCommand.CommandTimeout = TIMEOUT_VALUE;
                    break;

                case DatabaseTypes.MySQL:
                    sql = string.Format("SELECT Detail_ID, Album_ID, Parent_Detail_ID, songoffset, path, filename, artist, title, subtitle, album, remix, recyear, songlength, filesize, bpm, genre, tags, current_track, total_tracks, current_cd, total_cds, vbr_cbr, bitrate, frequency, tempo, mood, preference, situation, artistsortorder, titlesortorder, albumsortorder, ItemType, comment, composer, copyright, encoded_by, media, produced, publisher, relyear, software_settings, lyricist, AlbumSubtitle, lang, org_artist, org_title, org_lyricist, orgyear, pics, band_orch, conductor, mixmaster, HasMultipleComments, releasetype, Quality, PartOfSeries, AlbumArtist, grouping, catalog_id, AddedDate, isrc, PlayCounter, LastPlayed, TotalArtists, FileOwner, Obscure, AlbumArtistSortOrder, track_gain, album_gain, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10, haslyrics, tkey, isdirty, ModifiedDate, AlbumVersion, LastModified, ParentCurrentTrack  FROM tblDetail WHERE Path={0} AND Filename={1}",
                        _databaseHelpers.QuotedArg(path), _databaseHelpers.QuotedArg(filename));
                    daMySql = new MySqlDataAdapter("SELECT Detail_ID, Album_ID, Parent_Detail_ID, songoffset, path, filename, artist, title, subtitle, album, remix, recyear, songlength, filesize, bpm, genre, tags, current_track, total_tracks, current_cd, total_cds, vbr_cbr, bitrate, frequency, tempo, mood, preference, situation, artistsortorder, titlesortorder, albumsortorder, ItemType, comment, composer, copyright, encoded_by, media, produced, publisher, relyear, software_settings, lyricist, AlbumSubtitle, lang, org_artist, org_title, org_lyricist, orgyear, pics, band_orch, conductor, mixmaster, HasMultipleComments, releasetype, Quality, PartOfSeries, AlbumArtist, grouping, catalog_id, AddedDate, isrc, PlayCounter, LastPlayed, TotalArtists, FileOwner, Obscure, AlbumArtistSortOrder, track_gain, album_gain, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10, haslyrics, tkey, isdirty, ModifiedDate, AlbumVersion, LastModified, ParentCurrentTrack  FROM tblDetail WHERE Detail_ID=-1",
                        (MySqlConnection)Connection.DatabaseConnection);
                    // OverwriteChanges makes the generated UPDATE match on the key alone, so the
                    // row is written even if other columns changed since it was read.
                    var cbMySql = new MySqlCommandBuilder(daMySql)
                    {
                        ConflictOption = ConflictOption.OverwriteChanges
                    };
                    daMySql.UpdateCommand = cbMySql.GetUpdateCommand();
                    break;
            }

            // The table is filled from sql, the query built for the current engine that selects
            // the file's row by path and filename.
            var dt = new DataTable();
            using (var reader = ExecuteReader(sql))
            {
                dt.Load(reader);
                var audioFile = _audioFileFactory.Create();
                audioFile.LoadFile(fullFilename, false);
                // An unreadable file returns here before any write, so the stored row stays as it
                // was.
                if (!audioFile.IsValid) return;

                try
                {
                    // dt.Rows[0] needs a matching row; without one the exception is logged and the
                    // Update below has nothing to send. If UpdateRow throws partway, the columns
                    // it had already set are still written by that Update.
                    UpdateRow(dt.Rows[0], audioFile, dt, null, true);
                }
                catch (Exception ex)
                {
                    Log.Error("Unable to update track: " + ex.Message + " st: " + ex.StackTrace);
                }
                switch (Connection.DatabaseType)
                {
                    case DatabaseTypes.SQLServerCompact:
                        daSqlCe.Update(dt);
                        break;

                    case DatabaseTypes.SQLServer:
                        daSqlServer.Update(dt);
                        break;

                    case DatabaseTypes.MySQL:
                        daMySql.Update(dt);
                        break;
                }
            }
        }

        /// <summary>
        /// The parameterised form of UpdateItemByFilename/UpdateRow: refreshes the top-level row of
        /// the file from its tags and queues the same artist, genre, label, picture and album work.
        /// Given a cached copy (UpdateItemByCache), the tags come from it and the row is the one of
        /// cachedDetailId.
        /// </summary>
        private void UpdateItemByParameters(string fullFilename, bool updateArtists, IIMAudioFile cachedFile = null, int cachedDetailId = -1)
        {
            var detailId = -1;
            var albumId = -1;
            var hasSubTracks = 0;
            var bitsPerSample = 0;
            using (var con = GetConnection)
            {
                // The id query is used whenever a cached file is supplied, since the cached copy's
                // own name does not identify the row.
                var sql = cachedFile == null ? Sql.UpdateDetailSqlRepository.GetBasicTrackInformation() : Sql.UpdateDetailSqlRepository.GetBasicTrackInformationById();
                var arguments = cachedFile == null
                    ? new List<DatabaseParameter>
                      {
                          new DatabaseParameter("@path", Path.GetDirectoryName(fullFilename)),
                          new DatabaseParameter("@filename", Path.GetFileName(fullFilename))
                      }
                    : new List<DatabaseParameter> { new DatabaseParameter("@detailid", cachedDetailId) };
                using (var reader = ExecuteReader(sql, con, arguments))
                {
                    if (reader.Read())
                    {
                        // Missing values default to -1 for the ids and 0 for the flag and bits per
                        // sample.
                        detailId = GetDbInteger(reader, 0, -1);
                        albumId = GetDbInteger(reader, 1, -1);
                        hasSubTracks = GetDbInteger(reader, 2, 0);
                        bitsPerSample = GetDbInteger(reader, 3, 0);
                    }
                }
            }

            // No matching row: nothing to update.
            if (detailId == -1) return;

            // A cached copy is used as already loaded; otherwise the file at fullFilename is read.
            var af = cachedFile ?? _audioFileFactory.Create();
            if (cachedFile == null) af.LoadFile(fullFilename, false);
            if (!af.IsValid) return;

            if (!_affectedAlbums.Contains(albumId))
                _affectedAlbums.Add(albumId);

            var subtrackManager = new SubtrackManager();
            // Builds the update parameters and a holder of derived values such as artist, album
            // and sort orders. subtrackManager is passed in and its SubtracksHaveLength is read
            // afterwards to decide on re-inserting subtracks.
            var (parameters, holder) = AddingHelpers.FillDetailFieldsForUpdate(af, _multipleArtists, bitsPerSample, _tagSettings, fullFilename, subtrackManager);
            // Only parameters marked Include are bound, so the statement from GetUpdateStatement
            // and the bound list have to agree.
            ExecNonQuery(parameters.GetUpdateStatement(detailId, Connection.DatabaseType), parameters.Where(x => x.Include));

            if (!string.IsNullOrEmpty(af.Biography) && !_artistDatabaseHelpers.Biographies.ContainsKey(holder.Artist))
                _artistDatabaseHelpers.Biographies.Add(holder.Artist, af.Biography);

            // As in UpdateRow, the artist links are rewritten before AddSubtracks, which
            // repopulates _multipleArtists.
            if (updateArtists)
            {
                UpdateAffectedArtists(detailId);
                AddMultipleArtistsToDatabase(detailId);
            }

            // Old children go first, then new ones are inserted when the tags have subtracks with
            // lengths; no parent file is loaded on this path.
            if (hasSubTracks == 1)
                DeleteSubtracksForTrack(detailId);
            if (holder.HasSubtracks && subtrackManager.SubtracksHaveLength)
                AddSubtracks(detailId, af.Subtracks, holder.Album, af, null, albumId);

            // The queued items and the AddFileItem below mirror the tail of UpdateRow, with values
            // taken from the holder.
            _labelDetailList.Add(new DetailLabelItem { DetailId = detailId, Label = holder.AddedLabel });
            _genreDetailList.Add(new DetailGenreItem { DetailId = detailId, Genre = af.Genre });

            HandlePictures(af, albumId);

            var fi = new AddFileItem()
            {
                DetailId = detailId,
                AlbumId = -1,
                Album = holder.Album,
                Filename = fullFilename,
                Artist = holder.Artist,
                AlbumVersion = holder.AlbumVersion,
                AlbumLabel = holder.AddedLabel,
                AlbumArtist = holder.AlbumArtist,
                ArtistSortOrder = holder.ArtistSortOrder,
                AlbumArtistSortOrder = holder.AlbumArtistSortOrder,
                AlbumSubtitle = holder.AlbumSubtitle,
                Path = Path.GetDirectoryName(fullFilename)
            };
            fi.IsCdPath = FileSystemHelper.IsCDPath(fi.Path);
            if (fi.IsCdPath)
            {
                fi.OriginalPath = fi.Path;
                fi.Path = FileSystemHelper.GetShortenedCdPath(fi.Path);
            }

            _addedFiles.Add(fi);
        }

        /// <summary>
        /// Writes the tag rating into the current user's existing rating row; if that row does not
        /// exist, nothing is written. A negative rating is treated as 0, and 0 is stored as null,
        /// so -1 or 0 gives null while 80 gives 80.
        /// </summary>
        private void UpdateRating(int detailId, IIMAudioFile af)
        {
            var rating = af.Rating;
            if (rating < 0) rating = 0;
            var sql = string.Format("UPDATE tblRating SET rating={0} WHERE user_id={1} AND detail_id={2}", rating, _currentUser.UserId, detailId);
            if (rating == 0)
                sql = string.Format("UPDATE tblRating SET rating={0} WHERE user_id={1} AND detail_id={2}", "null", _currentUser.UserId, detailId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Providers return the id as int or long; no match, null or any other type gives -1.
        /// </summary>
        public int GetDetailIdByFilename(string fullFilename)
        {
            var filename = Path.GetFileName(fullFilename);
            var path = Path.GetDirectoryName(fullFilename);
            var sql = string.Format("SELECT Detail_ID FROM tblDetail WHERE Path={0} AND Filename={1}",
                        _databaseHelpers.QuotedArg(path), _databaseHelpers.QuotedArg(filename));
            var result = ExecuteScalar(sql);
            // The long branch narrows to int by cast.
            if (result is int) return (int)result;
            if (result is long) return (int)(long)result;
            return -1;
        }

        /// <summary>
        /// Replaces the track's lyrics: the old row is deleted first, so at most one row per detail
        /// is written here. The text goes in as a parameter, not formatted into the SQL.
        /// </summary>
        private void AddLyrics(int detailId, string lyrics)
        {
            var sqlDel = string.Format("DELETE FROM tblLyrics WHERE detail_id={0}", detailId);
            ExecuteNonQuery(sqlDel);

            var sql = "INSERT INTO tblLyrics (detail_id, lyrics ) VALUES (@detailId,@lyrics)";
            DbCommand cmd = null;
            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    cmd = new SqlCeCommand(sql, (SqlCeConnection)Connection.DatabaseConnection);
                    break;
                case DatabaseTypes.SQLServer:
                    cmd = new SqlCommand(sql, (SqlConnection)Connection.DatabaseConnection);
                    cmd.CommandTimeout = TIMEOUT_VALUE;
                    break;
                case DatabaseTypes.MySQL:
                    cmd = new MySqlCommand(sql, (MySqlConnection)Connection.DatabaseConnection);
                    break;
                case DatabaseTypes.SQLite:
                    cmd = new SqliteCommand(sql, (SqliteConnection)Connection.DatabaseConnection);
                    break;
                case DatabaseTypes.PostgreSQL:
                    cmd = new Npgsql.NpgsqlCommand(sql, (Npgsql.NpgsqlConnection)Connection.DatabaseConnection);
                    break;
            }

            // The command is new, so Clear has nothing to remove; the parameters are then added
            // per engine because AddWithValue lives on each provider's own collection type.
            cmd.Parameters.Clear();

            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    ((SqlCeCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                    ((SqlCeCommand)cmd).Parameters.AddWithValue("@lyrics", lyrics);
                    break;
                case DatabaseTypes.SQLServer:
                    ((SqlCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                    ((SqlCommand)cmd).Parameters.AddWithValue("@lyrics", lyrics);
                    break;
                case DatabaseTypes.MySQL:
                    ((MySqlCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                    ((MySqlCommand)cmd).Parameters.AddWithValue("@lyrics", lyrics);
                    break;
                case DatabaseTypes.SQLite:
                    ((SqliteCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                    ((SqliteCommand)cmd).Parameters.AddWithValue("@lyrics", lyrics);
                    break;
                case DatabaseTypes.PostgreSQL:
                    ((Npgsql.NpgsqlCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                    ((Npgsql.NpgsqlCommand)cmd).Parameters.AddWithValue("@lyrics", lyrics);
                    break;
            }

            try
            {
                // Any insert exception is swallowed, so after a failure the track is left with no
                // lyrics row because of the delete above.
                cmd.ExecuteNonQuery();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Records the front picture from a track's tags for its folder and album, at most once per
        /// pair compared without case, into FoundPicturesFromTags.
        /// </summary>
        private void HandleAttachedPictures(IIMAudioFile audioFile, string fullFilename)
        {
            // normal
            var albumPath = Path.GetDirectoryName(fullFilename);
            var albumName = audioFile.Album;
            var addAlbum = _foundPicturesFromTags.FirstOrDefault(a => string.Equals(albumPath, a.AlbumPath, StringComparison.InvariantCultureIgnoreCase) &&
                string.Equals(albumName, a.AlbumName, StringComparison.InvariantCultureIgnoreCase));

            // Once a folder and album pair is recorded, later tracks of it return here without
            // extracting their pictures.
            if (addAlbum is object) return;

            // exception to catch MagicWHM tags issues
            var pic = string.Empty;

            // Any exception while extracting the picture is ignored and leaves pic empty, so that
            // track adds nothing.
            try { pic = audioFile.ExtractOptimalFrontPicture; } catch { }

            if (!string.IsNullOrEmpty(pic))
            {
                if (addAlbum is object)
                {
                    // replace if different just because
                    addAlbum.LocatedPicture = pic;
                }
                else
                {
                    var albumItem = new AddAlbumItem()
                    {
                        AlbumPath = albumPath,
                        AlbumName = albumName,
                        LocatedPicture = pic
                    };
                    _foundPicturesFromTags.Add(albumItem);
                }

            }
        }

        /// <summary>
        /// Updates the row detailId from the tags of a cached copy of fullFilename. The folder and
        /// extension checks use fullFilename, while the tags come from cacheFile. A cache file that
        /// cannot be loaded is logged and nothing else happens.
        /// </summary>
        public void UpdateItemByCache(string cacheFile, string fullFilename, int detailId, bool updateArtists = true)
        {
            IIMAudioFile audioFile = _audioFileFactory.CreateWithID3v2TagModes();
            try
            {
                audioFile.LoadFile(cacheFile, false);
            }
            catch (Exception ex)
            {
                Log.Error("Unable to read file: " + cacheFile + " msg: " + ex.Message);
                return;
            }

            // Tag pictures are collected before the row update, whichever engine is used.
            HandleAttachedPictures(audioFile, fullFilename);

            // SQLite and PostgreSQL have no data adapter here: the row is written with a
            // parameterised update instead. Elsewhere two connections are used: the reader stays
            // open on one while the adapter writes through the other.
            if (Connection.DatabaseType == DatabaseTypes.SQLite || Connection.DatabaseType == DatabaseTypes.PostgreSQL)
                UpdateItemByParameters(fullFilename, updateArtists, audioFile, detailId);
            else using (var conSql = GetConnection)
            {
                // conLook carries the reader below, while the adapter built on conSql sends the
                // update.
                using (var conLook = GetConnection)
                {
                    SqlCeDataAdapter daSqlCE = null;
                    SqlDataAdapter daSqlServer = null;
                    MySqlDataAdapter daMySql = null;
                    var sql = string.Empty;
                    switch (Connection.DatabaseType)
                    {
                        case DatabaseTypes.SQLServerCompact:
                            sql = string.Format("SELECT Detail_ID, Album_ID, Parent_Detail_ID, songoffset, path, filename, artist, title, subtitle, album, remix, recyear, songlength, filesize, bpm, genre, tags, current_track, total_tracks, current_cd, total_cds, vbr_cbr, bitrate, frequency, tempo, mood, preference, situation, artistsortorder, titlesortorder, albumsortorder, ItemType, comment, composer, copyright, encoded_by, media, produced, publisher, relyear, software_settings, lyricist, AlbumSubtitle, lang, org_artist, org_title, org_lyricist, orgyear, pics, band_orch, conductor, mixmaster, HasMultipleComments, releasetype, Quality, PartOfSeries, AlbumArtist, grouping, catalog_id, AddedDate, isrc, PlayCounter, LastPlayed, TotalArtists, FileOwner, Obscure, AlbumArtistSortOrder, track_gain, album_gain, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10, haslyrics, tkey, isdirty, ModifiedDate, AlbumVersion, LastModified, ParentCurrentTrack  FROM tblDetail WHERE Detail_ID={0}", detailId);
                            daSqlCE = new SqlCeDataAdapter(sql, (SqlCeConnection)conSql.DatabaseConnection);
                            var cbSqlCE = new SqlCeCommandBuilder(daSqlCE);
                            daSqlCE.UpdateCommand = cbSqlCE.GetUpdateCommand();
                            break;
                        case DatabaseTypes.SQLServer:
                            sql = string.Format("SELECT Detail_ID, Album_ID, Parent_Detail_ID, songoffset, path, filename, artist, title, subtitle, album, remix, recyear, songlength, filesize, bpm, genre, tags, current_track, total_tracks, current_cd, total_cds, vbr_cbr, bitrate, frequency, tempo, mood, preference, situation, artistsortorder, titlesortorder, albumsortorder, ItemType, comment, composer, copyright, encoded_by, media, produced, publisher, relyear, software_settings, lyricist, AlbumSubtitle, lang, org_artist, org_title, org_lyricist, orgyear, pics, band_orch, conductor, mixmaster, HasMultipleComments, releasetype, Quality, PartOfSeries, AlbumArtist, grouping, catalog_id, AddedDate, isrc, PlayCounter, LastPlayed, TotalArtists, FileOwner, Obscure, AlbumArtistSortOrder, track_gain, album_gain, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10, haslyrics, tkey, isdirty, ModifiedDate, AlbumVersion, LastModified, ParentCurrentTrack  FROM tblDetail WHERE Detail_ID={0}", detailId);
                            daSqlServer = new SqlDataAdapter(sql, (SqlConnection)conSql.DatabaseConnection);
                            var cbSqlServer = new SqlCommandBuilder(daSqlServer);
                            daSqlServer.UpdateCommand = cbSqlServer.GetUpdateCommand();
                            break;

                        case DatabaseTypes.MySQL:
                            sql = string.Format("SELECT Detail_ID, Album_ID, Parent_Detail_ID, songoffset, path, filename, artist, title, subtitle, album, remix, recyear, songlength, filesize, bpm, genre, tags, current_track, total_tracks, current_cd, total_cds, vbr_cbr, bitrate, frequency, tempo, mood, preference, situation, artistsortorder, titlesortorder, albumsortorder, ItemType, comment, composer, copyright, encoded_by, media, produced, publisher, relyear, software_settings, lyricist, AlbumSubtitle, lang, org_artist, org_title, org_lyricist, orgyear, pics, band_orch, conductor, mixmaster, HasMultipleComments, releasetype, Quality, PartOfSeries, AlbumArtist, grouping, catalog_id, AddedDate, isrc, PlayCounter, LastPlayed, TotalArtists, FileOwner, Obscure, AlbumArtistSortOrder, track_gain, album_gain, custom1, custom2, custom3, custom4, custom5, custom6, custom7, custom8, custom9, custom10, haslyrics, tkey, isdirty, ModifiedDate, AlbumVersion, LastModified, ParentCurrentTrack  FROM tblDetail WHERE Detail_ID={0}", detailId);
                            daMySql = new MySqlDataAdapter(sql, (MySqlConnection)conSql.DatabaseConnection);
                            var cbMySql = new MySqlCommandBuilder(daMySql)
                            {
                                ConflictOption = ConflictOption.OverwriteChanges
                            };
                            daMySql.UpdateCommand = cbMySql.GetUpdateCommand();
                            break;
                    }

                    var dt = new DataTable();
                    // The row is selected by Detail_ID, so a missing id makes Rows[0] throw into
                    // the catch below.
                    using (var reader = ExecuteReader(sql, conLook))
                    {
                        dt.Load(reader);
                        try
                        {
                            UpdateRow(dt.Rows[0], audioFile, dt, fullFilename, updateArtists);
                            // Update sits inside the try here, so if UpdateRow throws the row is
                            // not written at all, unlike in UpdateItemByFilename.
                            switch (Connection.DatabaseType)
                            {
                                case DatabaseTypes.SQLServerCompact:
                                    daSqlCE.Update(dt);
                                    break;

                                case DatabaseTypes.SQLServer:
                                    daSqlServer.Update(dt);
                                    break;

                                case DatabaseTypes.MySQL:
                                    daMySql.Update(dt);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("UpdateItemByCache: " + ex.Message + " st:" + ex.StackTrace);
                        }
                    }
                }
            }

            // will push ratings to the database
            UpdateRating(detailId, audioFile);
            // Ratings and lyrics are pushed for every engine, even when the row update above
            // failed and was only logged.
            if (!string.IsNullOrEmpty(audioFile.Lyrics)) AddLyrics(detailId, audioFile.Lyrics);
            else DeleteLyrics(detailId);
        }

        private void DeleteLyrics(int detailId)
        {
            var sqlDel = string.Format("DELETE FROM tblLyrics WHERE detail_id={0}", detailId);
            ExecuteNonQuery(sqlDel);
        }

        /// <summary>
        /// Ratings are rebuilt before the artist table is updated; the updater gets this
        /// repository's progress and cancellation objects first.
        /// </summary>
        public async Task UpdateArtistInformation()
        {
            // run genre fix afterwards to prevent issues
            Log.Debug("ArtistGenreUpdaterRepository");
            _artistUpdater.ProgressUpdater = ProgressUpdater;
            _artistUpdater.Cancellation = Cancellation;
            await _artistUpdater.PopulateArtistRatings();
            await _artistUpdater.UpdateArtistTable(null, false);
        }

        #region async forms (Helium.Dal.Core.Abstractions.Interfaces.IUpdateDetailRepository)

        /// <summary>
        /// These wrappers do the work synchronously on the caller's thread and return an already
        /// completed task; an exception is thrown directly from the call instead of being stored in
        /// the returned task.
        /// </summary>
        public Task CreateGenreEntriesAsync()
        {
            CreateGenreEntries();
            return Task.CompletedTask;
        }

        public Task CreateLabelEntriesAsync()
        {
            CreateLabelEntries();
            return Task.CompletedTask;
        }

        public Task AddRatingsAsync()
        {
            AddRatings();
            return Task.CompletedTask;
        }

        public Task UpdateAlbumNamesForAffectedAlbumsAsync()
        {
            UpdateAlbumNamesForAffectedAlbums();
            return Task.CompletedTask;
        }

        public Task UpdateAffectedAlbumsAsync()
        {
            UpdateAffectedAlbums();
            return Task.CompletedTask;
        }

        public Task UpdateAffectedArtistsAsync(int detailId)
        {
            UpdateAffectedArtists(detailId);
            return Task.CompletedTask;
        }

        public Task UpdateAffectedArtistsFromSubtrackAsync(int detailId)
        {
            UpdateAffectedArtistsFromSubtrack(detailId);
            return Task.CompletedTask;
        }

        public Task UpdateItemByFilenameAsync(string fullFilename)
        {
            UpdateItemByFilename(fullFilename);
            return Task.CompletedTask;
        }

        public Task AddFoundPicturesAsync()
        {
            AddFoundPictures();
            return Task.CompletedTask;
        }

        public Task DeleteBoundGenresAndLabelsAsync()
        {
            DeleteBoundGenresAndLabels();
            return Task.CompletedTask;
        }

        public Task HousekeepGenresAndLabelsAsync()
        {
            HousekeepGenresAndLabels();
            return Task.CompletedTask;
        }

        public Task RemoveTracksInBatchAsync(List<int> idList)
        {
            RemoveTracksInBatch(idList);
            return Task.CompletedTask;
        }

        public Task DeleteMultipleArtistsAsync(int detailId)
        {
            DeleteMultipleArtists(detailId);
            return Task.CompletedTask;
        }

        public Task UpdateAffectedAlbumsAsync(IEnumerable<int> albumIds)
        {
            UpdateAffectedAlbums(albumIds);
            return Task.CompletedTask;
        }

        public Task EnsureAlbumArtistsAsync()
        {
            EnsureAlbumArtists();
            return Task.CompletedTask;
        }

        public Task AddAlbumsCrossArtistsAsync()
        {
            AddAlbumsCrossArtists();
            return Task.CompletedTask;
        }

        /// <summary>
        /// bitsPerSample and tags are read from the cached file itself here.
        /// </summary>
        public Task UpdateItemByCacheAsync(string cacheFile, string fullFilename, int detailId, Func<string, int> getArtistIdFunc, int bitsPerSample, byte tags, bool updateArtists = true)
        {
            // getArtistIdFunc, bitsPerSample and tags are not passed on; only the cache file,
            // target file, id and updateArtists reach UpdateItemByCache.
            UpdateItemByCache(cacheFile, fullFilename, detailId, updateArtists);
            return Task.CompletedTask;
        }

        public Task<HashSet<string>> GetAffectedArtistsAsync(int detailId)
        {
            return Task.FromResult(GetAffectedArtists(detailId));
        }

        public Task<string> GetAlbumArtistFromDetailAsync(int albumId, IDbConnection con, DatabaseTypes databaseType)
        {
            // The con and databaseType arguments go to GetAlbumArtistFromDetail, which does not
            // use them.
            return Task.FromResult(GetAlbumArtistFromDetail(albumId, con, databaseType));
        }

        #endregion

        /// <summary>
        /// The form the current interface names; artist names are bound to ids later by the
        /// artist updater, so getArtistIdFunc is not needed here.
        /// </summary>
        public void UpdateItemByCache(string cacheFile, string fullFilename, int detailId, Func<string, int> getArtistIdFunc, bool updateArtists = true)
        {
            // getArtistIdFunc is dropped.
            UpdateItemByCache(cacheFile, fullFilename, detailId, updateArtists);
        }

        public void AddAffectedAlbumid(int albumId)
        {
            // The set ignores an id that is already present.
            _affectedAlbums.Add(albumId);
        }

        /// <summary>
        /// This repository collects no external id references, so there is nothing to write.
        /// </summary>
        public Task AddAllIdRefs()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Rebuilds the album artist links of the affected albums.
        /// </summary>
        public void EnsureAlbumArtists()
        {
            // Every affected album loses all its artist links first, so the links rebuilt below
            // are the only ones left.
            foreach (var albumId in _affectedAlbums.ToList())
                ExecNonQuery(Sql.UpdateDetailSqlRepository.DeleteFromArtistXAlbums(), new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) });

            AddAlbumsCrossArtists();
        }

        /// <summary>
        /// Links each affected album to the artists of its tracks' album artist, in order.
        /// </summary>
        public void AddAlbumsCrossArtists()
        {
            AddAlbumsCrossArtists(_affectedAlbums.ToArray());
        }

        public void AddAlbumsCrossArtists(IEnumerable<int> albumIds)
        {
            // One parameter list and statement are reused, refilled by FillAlbumsCrossArtists
            // before each insert.
            var (parameters, sql) = AddingHelpers.AddAlbumsCrossArtistsParameters();
            foreach (var albumId in albumIds)
            {
                var albumArtist = ExecuteScalarAsString(Sql.UpdateDetailSqlRepository.GetAlbumArtist(), new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) });
                var artists = new MultipleArtists();
                // The album artist text is split into its artists with the same MultipleArtists
                // parsing used for tracks.
                artists.Populate(albumArtist, string.Empty, string.Empty);
                for (var i = 0; i < artists.Count; i++)
                {
                    var item = artists.GetItem(i);
                    var artistId = ExecuteScalarAsInt("SELECT Artist_ID FROM tblArtists WHERE ArtistName=@name", new List<DatabaseParameter> { new DatabaseParameter("@name", item.Artist) });
                    // Artists not yet in tblArtists are skipped, but i still counts them, so
                    // positions can have gaps. For example, with three artists and the second not
                    // found, links are written at positions 0 and 2.
                    if (artistId == -1) continue;
                    AddingHelpers.FillAlbumsCrossArtists(parameters, artistId, albumId, item.Command ?? string.Empty, i);
                    ExecNonQuery(sql, parameters);
                }
            }
        }

        /// <summary>
        /// The artist of the album's tracks; several different artists give the various artists
        /// text, none an empty string.
        /// </summary>
        public string GetAlbumArtistFromDetail(int albumId, IDbConnection con, DatabaseTypes databaseType)
        {
            var artists = new List<string>();
            // A fresh connection from GetConnection is used; the con and databaseType arguments
            // play no part.
            using (var conn = GetConnection)
            using (var reader = ExecuteReader(Sql.UpdateDetailSqlRepository.GetAlbumArtistFromDetailByAlbumId(), conn, new List<DatabaseParameter> { new DatabaseParameter("@albumid", albumId) }))
            {
                while (reader.Read())
                    artists.Add(GetDbString(reader, 0, ""));
            }

            if (artists.Count == 0) return string.Empty;
            // One returned row gives that artist, and two or more give the VariousArtists setting.
            return artists.Count == 1 ? artists[0] : _generalSettings.VariousArtists;
        }

        /// <summary>
        /// Deletes genres and labels that no detail links to any more. Running it after the links
        /// have been recreated keeps genres and labels that are still in use.
        /// </summary>
        public void HousekeepGenresAndLabels()
        {
            var sql = string.Format(@"DELETE FROM tblGenres WHERE NOT EXISTS
                    (SELECT NULL
                    FROM tblGenre_x_detail 
                    WHERE tblGenre_x_detail.genre_id = tblgenres.Genre_ID) ");
            ExecuteNonQuery(sql);

            sql = string.Format(@"DELETE FROM tblLabels WHERE NOT EXISTS
                    (SELECT NULL
                    FROM tbllabels_x_detail 
                    WHERE tbllabels_x_detail.label_id = tbllabels.label_ID) ");
            ExecuteNonQuery(sql);
        }
        #endregion

        /// <summary>
        /// Holds the album columns compared when deciding whether affected albums are the same
        /// release.
        /// </summary>
        internal class AlbumCompareHelper
        {
            public string AlbumName { get; set; }
            public string AlbumArtist { get; set; }
            public int ReleaseType { get; set; }
            public string AlbumPath { get; set; }
            public bool IsEqual(AlbumCompareHelper item)
            {
                // The strings are compared with ==, which is ordinal and case-sensitive, so "Hits"
                // and "hits" count as different albums.
                if (item.AlbumArtist == AlbumArtist && item.AlbumName == AlbumName && item.AlbumPath == AlbumPath && item.ReleaseType == ReleaseType) return true;
                return false;
            }
        }
    }
}
