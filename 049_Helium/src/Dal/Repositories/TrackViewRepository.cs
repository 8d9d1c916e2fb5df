/*
 * Reads and updates the music library's track data: tblDetail rows joined to per-user tblRating
 * rows, plus the genre, artist, label, history and album tables. Most reads build a SQL string
 * with string.Format, run it through the base class's ExecuteReader and map each row with
 * DbHelpers. The write path is UpdateTagsOnFiles. It snapshots albums and artists, has the update
 * detail repository re-read each changed file, and lets AlbumHandling decide album states. It then
 * renames and creates albums, links tracks to them and hands the rest to the update detail
 * repository. The private _existing and _affected collections are instance state shared by these
 * steps: each batch clears them at its start, and callers read them through the properties after
 * the call returns. Per-user queries filter on HeliumGlobal.Instance.ActiveUserId.
 */
namespace Helium.Dal.Repositories
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using Microsoft.Data.SqlClient;
    using System.Data.SqlServerCe;
    using Microsoft.Data.Sql;
    using System.IO;
    using System.Linq;
    using MySqlConnector;
    using ZalreLia.Abstractions.Interfaces;
    using FromGenerator;
    using Helium.Abstractions;
    using Helium.Abstractions.Interfaces;
    using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
    using Helium.Abstractions.Interfaces.Dal;
    using Helium.Abstractions.Types;
    using Helium.App.Models.Classes;
    using Helium.App.Models.Helpers;
    using Helium.App.Models.Types;
    using Helium.Dal.Core;
    using Helium.Dal.Core.Helpers;
    using Helium.Dal.Core.Repositories.Base;
    using Helium.Dal.Helpers;
    using Helium.Dal.Interfaces;
    using Helium.Dal.SQL;
    using Helium.Models;
    using Helium.App.Models;
    using Helium.Utils;

    #endregion

    public partial class TrackViewRepository : RepositoryBase, ITrackViewDal
    {
        #region Constructor

        /// <summary>
        /// Only enumerated in CreateAlbumRatings, so every known user gets a rating row for each
        /// new album.
        /// </summary>
        private readonly IUserManager _userManager;
        /// <summary>
        /// Does the per-file re-reading and keeps batch state that this class reads back after each
        /// call: AddedFileItems, AffectedSubtrackIds, AffectedAlbumIds and FoundPicturesFromTags.
        /// </summary>
        private readonly IUpdateDetailRepository _updateDetailRepository;
        /// <summary>
        /// Refreshes an album's summary after a rating change and after tracks are moved into an
        /// album.
        /// </summary>
        private readonly IAlbumSummaryUpdaterRepository _albumSummaryUpdater;
        /// <summary>
        /// Holds the artist collections (existing, affected, new, sort orders, MBIDs, biographies)
        /// that ClearStaticData empties, PopulateExistingArtists fills and the tag and remove flows
        /// read AffectedArtistsList from.
        /// </summary>
        private readonly IArtistDatabaseHelpers _artistDatabaseHelpers;
        /// <summary>
        /// Rebuilds artist summaries after a rating change and the artist table after a removal;
        /// its DeletedArtists is copied out at the end of RemoveTracks.
        /// </summary>
        private readonly IArtistUpdaterRepository _artistGenreUpdater;
        /// <summary>
        /// Only forwarded to by GetSimilarTracks, together with the active user id.
        /// </summary>
        private readonly ISimilarTracks _similarTracks;
        private readonly IGenreRepository _genreRepository;
        private readonly ILabelRepository _labelRepository;
        private readonly IPictureManager _pictureManager;
        private readonly IGeneralSettings _generalSettings;
        /// <summary>
        /// Handed to the AlbumHandling instance that UpdateTagsOnFiles creates for each batch.
        /// </summary>
        private readonly IAlbumHandlingHelpers _albumHandlingHelpers;

        /// <summary>
        /// Keeps every dependency in a field; the connection, log and extended logging go to
        /// RepositoryBase, which supplies ExecuteReader, ExecuteNonQuery, GetConnection and the
        /// other helpers used below.
        /// </summary>
        public TrackViewRepository(IConnection connection, ILog log, IUpdateDetailRepository updateDetailRepository,
                                   IAlbumSummaryUpdaterRepository albumSummaryUpdater,
                                   IArtistDatabaseHelpers artistDatabaseHelpers,
                                   IArtistUpdaterRepository artistGenreUpdater,
                                   ISimilarTracks similarTracks, IGenreRepository genreRepository, ILabelRepository
                                   labelRepository, IExtendedLogging extendedLogging, IUserManager userManager,
                                   IPictureManager pictureManager, IGeneralSettings generalSettings,
                                   IAlbumHandlingHelpers albumHandlingHelpers)
            : base(connection, log, extendedLogging)
        {
            _albumHandlingHelpers = albumHandlingHelpers;
            _updateDetailRepository = updateDetailRepository;
            _albumSummaryUpdater = albumSummaryUpdater;
            _artistDatabaseHelpers = artistDatabaseHelpers;
            _artistGenreUpdater = artistGenreUpdater;
            _similarTracks = similarTracks;
            _genreRepository = genreRepository;
            _labelRepository = labelRepository;
            _userManager = userManager;
            _pictureManager = pictureManager;
            _generalSettings = generalSettings;
            // Tags this repository's log entries with its class name.
            log.SetClassName("TrackViewRepository");
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Snapshot of tblAlbums that PopulateExistingAlbums loads with every album marked
        /// Unchanged. AlbumHandling then marks albums New or Renamed and flags located pictures.
        /// CreateNewAlbums writes the database ids back into these items, and ConnectFilesToAlbums
        /// matches them to added files by AlbumGuid.
        /// </summary>
        private readonly List<AddAlbumItem> _existingAlbums = new List<AddAlbumItem>();
        /// <summary>
        /// A plain list, so a detail id can appear more than once if it is both a listed file and a
        /// reported subtrack.
        /// </summary>
        private readonly List<int> _affectedDetailIds = new List<int>();
        /// <summary>
        /// A HashSet, so album ids merged from CreateNewAlbums and from the update detail
        /// repository collapse to one entry each.
        /// </summary>
        private readonly HashSet<int> _affectedAlbumIds = new HashSet<int>();
        /// <summary>
        /// Filled from the artist helper's AffectedArtistsList after UpdateTagsOnFiles or
        /// RemoveTracks; UpdateArtistTagsOnFiles clears it without refilling it.
        /// </summary>
        private readonly List<string> _affectedArtists = new List<string>();
        /// <summary>
        /// Only written at the end of RemoveTracks, from the artist updater's DeletedArtists.
        /// </summary>
        private readonly List<string> _deletedArtists = new List<string>();
        /// <summary>
        /// Label ids linked to the files of the current tag update, captured before any file is
        /// re-read.
        /// </summary>
        private readonly List<int> _affectedLabels = new List<int>();

        #endregion

        #region Public methods and properties

        /// <summary>
        /// Built anew on every get, so each access runs a query. Every real entry uses the genre
        /// name as both DisplayName and Id, so a filter on Id matches genre names.
        /// </summary>
        public List<TrackGenre> Genres
        {
            get
            {
                // The first entry stands for all genres (the tracks page's filter treats Genres[0] so).
                var list = new List<TrackGenre> { new TrackGenre { DisplayName = "All genres", Id = string.Empty } };
                // Empty names are left out so that the first entry is the only one with an empty
                // Id.
                var query = "SELECT GenreName FROM tblGenres WHERE GenreName <> '' ORDER BY GenreName";
                using (var reader = ExecuteReader(query))
                    while (reader.Read())
                    {
                        var g = DbHelpers.GetDbString(reader, 0);
                        var genre = new TrackGenre
                        {
                            DisplayName = g,
                            Id = g
                        };
                        list.Add(genre);
                    }
                return list;
            }
        }

        /// <summary>
        /// arg is a raw SQL condition placed after WHERE; the result keeps the ORDER BY disc then
        /// track. Three column lists exist: the full list when ExtendedDataLoading is on, a shorter
        /// list when it is off, and the full list for the isOptimized case. The reader helper
        /// chosen below must match whichever list was queried, because rows are read by column
        /// position.
        /// </summary>
        public List<HeliumTrack> GetTracks(string arg, bool isOptimized = false)
        {
            var query = string.Format("SELECT tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, " +
                                      "tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, " +
                                      "tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album," +
                                      " tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, " +
                                      "tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, " +
                                      "tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, " +
                                      "tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, " +
                                      "tblDetail.tempo, tblDetail.mood, tblDetail.preference, tblDetail.situation, " +
                                     "tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, " +
                                     "tblDetail.ItemType, tblDetail.comment, " +
                                     "tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, " +
                                     "tblDetail.produced, tblDetail.publisher, tblDetail.relyear, " +
                                     "tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, " +
                                     "tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, " +
                                     "tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, " +
                                     "tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, " +
                                     "tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, " +
                                     "tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, " +
                                     "tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, " +
                                     "tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, " +
                                     "tblDetail.LastPlayed, tblDetail.TotalArtists, tblDetail.FileOwner, " +
                                     "tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, " +
                                     "tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, " +
                                     "tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, " +
                                     "tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, " +
                                     "tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, " +
                                      "tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified " +
                                      "FROM tblDetail INNER JOIN tblRating " +
                                      "ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE {0} ORDER BY tblDetail.current_cd, tblDetail.current_track ", arg);

            // This if has no braces, so its body is the assignment that follows the blank line:
            // with ExtendedDataLoading off, the shorter column list replaces the full query.
            if (!HeliumGlobal.Instance.ExtendedDataLoading)

            query = string.Format("SELECT tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, " +
                                      "tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, " +
                                      "tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album," +
                                      " tblDetail.remix, tblDetail.recyear, tblDetail.songlength, " +
                                      "tblDetail.genre, tblDetail.current_track, " +
                                      "tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, " +
                                      "tblDetail.publisher, tblDetail.relyear, tblDetail.mixmaster, " +
                                      "tblDetail.songoffset, tblDetail.ParentCurrentTrack, " +
                                      "tblDetail.releasetype, tbldetail.albumartist, " +
                                      "tbldetail.custom1, tbldetail.custom2," +
                                      "tbldetail.custom3, tbldetail.custom4, tbldetail.custom5, " +
                                      "tbldetail.custom6, tbldetail.custom7, tbldetail.custom8, " +
                                      "tbldetail.custom9, tbldetail.custom10, " +
                                      "tblDetail.Obscure, tblDetail.isrc, tblDetail.tkey, " +
                                      "tblDetail.lang, tblDetail.LastPlayed, tblDetail.mood, tblDetail.preference, tblDetail.tempo, tblDetail.situation, " +
                                     "tblDetail.PlayCounter, " +
                                     "tblDetail.composer, tblDetail.lyricist, tblDetail.releasetype,  " +
                                      "tblDetail.track_gain, " +
                                     "tblDetail.album_gain, tblDetail.AlbumArtistSortOrder  " +
                                      "FROM tblDetail INNER JOIN tblRating " +
                                      "ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE {0} ORDER BY tblDetail.current_cd, tblDetail.current_track ", arg);

            // isOptimized overrides both queries above. arg is not used; every track that has a
            // rating row for the active user is returned, with no ORDER BY.
            if (isOptimized)
            {
                query =
             string.Format("SELECT tblDetail.Detail_Id, tblDetail.Album_ID, tblDetail.Parent_Detail_ID, " +
                                      "tblRating.rating, tblRating.isfavourite, tblDetail.path, tblDetail.filename, " +
                                      "tblDetail.artist, tblDetail.title, tblDetail.subtitle, tblDetail.album," +
                                      " tblDetail.remix, tblDetail.recyear, tblDetail.songlength, tblDetail.filesize, " +
                                      "tblDetail.bpm, tblDetail.genre, tblDetail.tags, tblDetail.current_track, " +
                                      "tblDetail.total_tracks, tblDetail.current_cd, tblDetail.total_cds, " +
                                      "tblDetail.vbr_cbr, tblDetail.bitrate, tblDetail.frequency, " +
                                      "tblDetail.tempo, tblDetail.mood, tblDetail.preference, tblDetail.situation, " +
                                     "tblDetail.artistsortorder, tblDetail.titlesortorder, tblDetail.albumsortorder, " +
                                     "tblDetail.ItemType, tblDetail.comment, " +
                                     "tblDetail.composer, tblDetail.copyright, tblDetail.encoded_by, tblDetail.media, " +
                                     "tblDetail.produced, tblDetail.publisher, tblDetail.relyear, " +
                                     "tblDetail.software_settings, tblDetail.lyricist, tblDetail.AlbumSubtitle, " +
                                     "tblDetail.lang, tblDetail.org_artist, tblDetail.org_title, " +
                                     "tblDetail.org_lyricist, tblDetail.orgyear, tblDetail.pics, " +
                                     "tblDetail.band_orch, tblDetail.conductor, tblDetail.mixmaster, " +
                                     "tblDetail.songoffset, tblDetail.ParentCurrentTrack, tblDetail.HasMultipleComments, " +
                                     "tblDetail.releasetype, tblDetail.Quality, tblDetail.PartOfSeries, " +
                                     "tblDetail.AlbumArtist, tblDetail.grouping, tblDetail.catalog_id, " +
                                     "tblDetail.AddedDate, tblDetail.isrc, tblDetail.PlayCounter, " +
                                     "tblDetail.LastPlayed, tblDetail.TotalArtists, tblDetail.FileOwner, " +
                                     "tblDetail.Obscure, tblDetail.AlbumArtistSortOrder, tblDetail.track_gain, " +
                                     "tblDetail.album_gain, tblDetail.custom1, tblDetail.custom2, " +
                                     "tblDetail.custom3, tblDetail.custom4, tblDetail.custom5, " +
                                     "tblDetail.custom6, tblDetail.custom7, tblDetail.custom8, " +
                                     "tblDetail.custom9, tblDetail.custom10, tblDetail.haslyrics, tblDetail.tkey, " +
                                     "tblDetail.isdirty, tblDetail.ModifiedDate, tblDetail.AlbumVersion, tblDetail.LastModified " +
                                      "FROM tblDetail INNER JOIN tblRating " +
                                      "ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE tblRating.User_id={0}", HeliumGlobal.Instance.ActiveUserId);
            }

            // index is the row's position in the result, counted from 0 and passed to the reader
            // helper.
            var list = new List<HeliumTrack>();
            var index = 0;
            using (var reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    // The light mapper is used only when the light query ran. When isOptimized is
                    // set the full column list is always queried, so the full mapper is used even
                    // with ExtendedDataLoading off.
                    if (!HeliumGlobal.Instance.ExtendedDataLoading && !isOptimized)
                        list.Add(ReaderHelpers.GetTrackFromReaderLight(reader, index++));
                    else
                        list.Add(ReaderHelpers.GetTrackFromReader(reader, index++));
                }
            }
            return list;
        }

        /// <summary>
        /// Returns distinct detail ids matching the raw condition sqlArg. DISTINCT is needed
        /// because the join to tblRating yields one row per user for each track. With isOptimized
        /// the condition and the join are both dropped, and every detail id in tblDetail is
        /// returned.
        /// </summary>
        public List<int> GetTrackIds(string sqlArg, bool isOptimized = false)
        {
            var query = string.Format("SELECT DISTINCT tblDetail.Detail_ID FROM tblDetail INNER JOIN tblRating " +
                                      "ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE {0}", sqlArg);
            if (isOptimized)
                query = "SELECT DISTINCT tblDetail.Detail_ID FROM tblDetail";

            var list = new List<int>();
            using (var reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    list.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return list;
        }

        /// <summary>
        /// The flag is written as 1 or as NULL, never as 0, and only the active user's rating row
        /// for the track is changed.
        /// </summary>
        public void SetFavourite(int detailId, bool isFavourite)
        {
            var favString = "NULL";
            if (isFavourite)
                favString = "1";
            var sql = string.Format("UPDATE tblRating SET isfavourite = {0} WHERE detail_Id = {1} AND user_id={2}", favString, detailId, HeliumGlobal.Instance.ActiveUserId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Each genre name is interned, so equal names across the list share one string instance. A
        /// row whose mapping throws is skipped, and reading goes on with the next row.
        /// </summary>
        public List<HeliumGenre> GetGenres()
        {
            var list = new List<HeliumGenre>();
            using (var reader = ExecuteReader("SELECT Genre_ID, GenreName, genre_style_id FROM tblGenres"))
            {
                while (reader.Read())
                {
                    try
                    {
                        var genre = new HeliumGenre
                                        {
                                            Id = DbHelpers.GetDbInt(reader, 0),
                                            Genre = string.Intern(DbHelpers.GetDbString(reader, 1)),
                                            StyleId = DbHelpers.GetDbInt(reader, 2)
                                        };
                        list.Add(genre);
                    }
                    catch
                    {
                        // Ignore corrupted data
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Style names are interned like genre names; unlike GetGenres, a failing row is not caught
        /// here.
        /// </summary>
        public List<HeliumStyle> GetStyles()
        {
            var list = new List<HeliumStyle>();
            using (var reader = ExecuteReader("SELECT genre_style_id, genre_style_name FROM tblGenreStyles"))
            {
                while (reader.Read())
                {
                    var style = new HeliumStyle
                                    {
                                        Id = DbHelpers.GetDbInt(reader, 0),
                                        Style = string.Intern(DbHelpers.GetDbString(reader, 1))
                                    };
                    list.Add(style);
                }
            }
            return list;
        }

        /// <summary>
        /// Groups the cross table into detail id to genre ids. This relies on ORDER BY Detail_Id:
        /// the current list is flushed into the map whenever the id changes. Example: rows (5,1),
        /// (5,3), (7,2) give {5: [1,3], 7: [2]}. On the first row itemId is -1 and the list is
        /// empty, so nothing is flushed. An empty table gives an empty map.
        /// </summary>
        public Dictionary<int, List<int>> GetGenreMappings()
        {
            var map = new Dictionary<int, List<int>>();
            var itemId = -1;
            List<int> genreIds = new List<int>();
            using (var reader = ExecuteReader("SELECT Detail_Id, Genre_Id FROM tblGenre_x_detail ORDER BY Detail_Id"))
            {
                while (reader.Read())
                {
                    var dId = DbHelpers.GetDbInt(reader, 0);
                    if (dId != itemId)
                    {
                        // After a flush the map owns the old list, so a fresh one is started for
                        // the next id.
                        if (genreIds.Count > 0)
                        {
                            map.Add(itemId, genreIds);
                            genreIds = new List<int>();
                        }
                        itemId = dId;
                        genreIds.Add(DbHelpers.GetDbInt(reader, 1));
                    }
                    else
                    {
                        genreIds.Add(DbHelpers.GetDbInt(reader, 1));
                    }
                }
            }
            // The last group has no following id change to flush it, so it is added here.
            if (genreIds.Count > 0)
            {
                map.Add(itemId, genreIds);
            }

            return map;
        }

        /// <summary>
        /// Same grouping as GetGenreMappings, keyed by detail id. Within each track the rows come
        /// ordered by OrderNumber, so each list keeps the artist order. Each item's Id is the
        /// detail id, and its ArtistId, Function and SortName come from the cross row.
        /// </summary>
        public Dictionary<int, List<HeliumArtistDetailItem>> GetArtistMappings()
        {
            var map = new Dictionary<int, List<HeliumArtistDetailItem>>();
            var itemId = -1;
            List<HeliumArtistDetailItem> artistMappingIds = new List<HeliumArtistDetailItem>();

            using (var reader = ExecuteReader("SELECT Detail_id, Artist_id, ArtistFunction, ArtistSortOrder FROM tblArtist_x_detail ORDER BY Detail_id, OrderNumber"))
            {
                while (reader.Read())
                {
                    var dId = DbHelpers.GetDbInt(reader, 0);
                    if (dId != itemId)
                    {
                        if (artistMappingIds.Count > 0)
                        {
                            map.Add(itemId, artistMappingIds);
                            artistMappingIds = new List<HeliumArtistDetailItem>();
                        }
                        itemId = dId;

                        var item = new HeliumArtistDetailItem();
                        item.Id = dId;
                        item.ArtistId = DbHelpers.GetDbInt(reader, 1);
                        item.Function = DbHelpers.GetDbString(reader, 2);
                        item.SortName = DbHelpers.GetDbString(reader, 3);
                        artistMappingIds.Add(item);
                    }
                    else
                    {
                        var item = new HeliumArtistDetailItem();
                        item.Id = dId;
                        item.ArtistId = DbHelpers.GetDbInt(reader, 1);
                        item.Function = DbHelpers.GetDbString(reader, 2);
                        item.SortName = DbHelpers.GetDbString(reader, 3);
                        artistMappingIds.Add(item);
                    }
                }
            }
            if (artistMappingIds.Count > 0)
            {
                map.Add(itemId, artistMappingIds);
            }

            return map;
        }

        #region Artist tagging helpers

        /// <summary>
        /// Artist names linked to a track, in OrderNumber order; UpdateRatingForTrack uses them to
        /// refresh those artists' summaries.
        /// </summary>
        private List<string> GetArtistsForTrack(int detailId)
        {
            var list = new List<string>();
            var query = string.Format("SELECT Artist FROM tblArtist_x_detail WHERE detail_id={0} ORDER BY OrderNumber", detailId);
            using (var reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    list.Add(DbHelpers.GetDbString(reader, 0));
                }
            }
            return list;
        }

        /// <summary>
        /// The main artist is the cross row with OrderNumber 1. Only the first row is read, and -1
        /// is returned when the track has no such row.
        /// </summary>
        private int GetMainArtistIdForTrack(int detailId)
        {
            var query = string.Format("SELECT Artist_Id FROM tblArtist_x_detail WHERE detail_id={0} AND OrderNumber=1",
                                      detailId);
            var artistId = -1;
            using (var reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    artistId = DbHelpers.GetDbInt(reader, 0);
                    break;
                }
            }
            return artistId;
        }

        #endregion

        /// <summary>
        /// Clamps the rating to 0..255 and writes it for the active user. If the track is a
        /// subtrack, the parent gets the truncated average of its subtracks' positive ratings.
        /// Example: siblings rated 200, 100 and NULL give 300 / 2 = 150. The album summary and the
        /// summaries of the track's artists are then refreshed, and any failure there is swallowed.
        /// Returns the names of the artists whose summaries were refreshed.
        /// </summary>
        public async System.Threading.Tasks.Task<List<string>> UpdateRatingForTrack(HeliumTrack track, int newRating)
        {
            if (newRating < 0)
                newRating = 0;
            if (newRating > 255)
                newRating = 255;
            var sql = string.Format("UPDATE tblRating SET Rating={0} WHERE Detail_ID={1} AND User_ID={2}",
                                    newRating, track.DetailId, HeliumGlobal.Instance.ActiveUserId);
            // A rating of 0 is stored as NULL, not as 0.
            if (newRating == 0)
                sql = string.Format("UPDATE tblRating SET Rating={0} WHERE Detail_ID={1} AND User_ID={2}",
                                    "null", track.DetailId, HeliumGlobal.Instance.ActiveUserId);
            Log.Info("TBR:SetRating:" + sql);
            ExecuteNonQuery(sql);

            // -1 is the value the code treats as having no parent track.
            if (track.ParentDetailId != -1)
            {
                var trackCount = 0;
                double sum = 0;
                sql =
                    string.Format(
                        "SELECT Rating  FROM tblRating WHERE detail_id IN (SELECT detail_id FROM tbldetail WHERE Parent_Detail_ID = {0}) AND User_ID={1}",
                        track.ParentDetailId, HeliumGlobal.Instance.ActiveUserId);
                using (var reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        // Only positive ratings count toward the parent's average, so unrated
                        // subtracks do not pull it down.
                        var cr = DbHelpers.GetDbInt(reader, 0);
                        if (cr > 0)
                        {
                            trackCount++;
                            sum = sum + cr;
                        }
                    }
                }

                // The cast truncates: two subtracks rated 255 and 254 give 254.5, which is stored
                // as 254.
                var newSubtrackRating = (int)(sum / trackCount);
                if (newSubtrackRating < 0)
                    newSubtrackRating = 0;
                if (newSubtrackRating > 255)
                    newSubtrackRating = 255;
                sql = string.Format("UPDATE tblRating SET Rating={0} WHERE Detail_ID={1} AND User_ID={2}", newSubtrackRating, track.ParentDetailId, HeliumGlobal.Instance.ActiveUserId);
                ExecuteNonQuery(sql);
            }

            // Starts empty, so an exception thrown before the artist names are read returns an
            // empty list.
            var localAffectedArtists = new List<string>();
            try
            {
                _albumSummaryUpdater
                    .UpdateAlbumSummaryById(track.AlbumId, null, false, 0, null, "", "", false, "");
                localAffectedArtists = GetArtistsForTrack(track.DetailId);
                await _artistGenreUpdater.UpdateArtistSummaryByArtistNameFromAdd(ArtistSummaryUpdateModes.Single,
                    localAffectedArtists);
            }
            catch
            {
                // Ignore
            }

            return localAffectedArtists;
        }

        /// <summary>
        /// Returns the active user's rating for the track from the first matching row, or -1 when
        /// that user has no rating row.
        /// </summary>
        public int GetRatingForTrack(int detailId)
        {
            var rating = -1;
            var query = string.Format("SELECT Rating FROM tblRating WHERE detail_id={0} AND User_ID={1}",
                                      detailId, HeliumGlobal.Instance.ActiveUserId);
            using (var reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    rating = DbHelpers.GetDbInt(reader, 0);
                    break;
                }
            }
            return rating;
        }

        /// <summary>
        /// Hands a reader over all artist ids and names to the artist helper, which fills its
        /// existing-artist data from it; ClearStaticData runs first in both callers, so that data
        /// starts empty.
        /// </summary>
        private void PopulateExistingArtists()
        {
            var reader = ExecuteReader("SELECT Artist_Id, ArtistName FROM tblArtists");
            _artistDatabaseHelpers.PopulateExistingArtists(reader);
        }

        /// <summary>
        /// Empties the artist helper's collections and the update detail repository's cached state;
        /// both tag update flows call it first, so one batch cannot see the previous batch's
        /// artists.
        /// </summary>
        private void ClearStaticData()
        {
            _artistDatabaseHelpers.AffectedArtistsList.Clear();
            _artistDatabaseHelpers.ExistingArtistsList.Clear();
            _artistDatabaseHelpers.ArtistMBIDDict.Clear();
            _artistDatabaseHelpers.NewArtists.Clear();
            _artistDatabaseHelpers.NewArtistSortOrders.Clear();
            _artistDatabaseHelpers.Biographies.Clear();
            _updateDetailRepository.ClearStaticData();
        }

        /// <summary>
        /// These properties return the live collections, not copies. Their contents belong to the
        /// most recent operation and are cleared when the next one starts.
        /// </summary>
        public List<int> AffectedDetailIds
        {
            get { return _affectedDetailIds; }
        }

        public HashSet<int> AffectedAlbumIds
        {
            get { return _affectedAlbumIds; }
        }

        public List<string> AffectedArtists
        {
            get { return _affectedArtists; }
        }

        public List<string> DeletedArtists
        {
            get { return _deletedArtists; }
        }

        public List<int> AffectedLabels
        {
            get { return _affectedLabels; }
        }

        /// <summary>
        /// Replaces _affectedLabels with the distinct labels linked to the given tracks. An empty
        /// id list returns right after clearing, since an empty IN () list is not valid SQL. The
        /// query runs on its own connection from GetConnection, which is disposed afterwards.
        /// </summary>
        private void PopulateAffectedLabels(List<int> detailIds)
        {
            _affectedLabels.Clear();
            if (!detailIds.Any())
                return;

            var ids = string.Join(",", detailIds);
            string sql = string.Format("SELECT DISTINCT label_id FROM tblLabels_x_detail WHERE detail_id IN ({0})", ids);
            using (var localConnection = GetConnection)
            {
                using (var reader = ExecuteReader(sql, localConnection))
                {
                    while (reader.Read())
                    {
                        _affectedLabels.Add(DbHelpers.GetDbInt(reader, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the album snapshot on its own connection. Every album starts as Unchanged, so
        /// only the states that AlbumHandling sets later mark albums for renaming or creation.
        /// </summary>
        private void PopulateExistingAlbums()
        {
            Log.Debug("populateExistingAlbums");
            _existingAlbums.Clear();
            using (var localConnection = GetConnection)
            {
                using (var reader = ExecuteReader("SELECT Album_Id, AlbumName, AlbumArtist, AlbumPath FROM tblAlbums", localConnection))
                    while (reader.Read())
                    {
                        var item = new AddAlbumItem
                        {
                            AlbumId = GetDbInteger(reader, 0, 0, -1),
                            AlbumName = GetDbString(reader, 1),
                            AlbumArtist = GetDbString(reader, 2),
                            AlbumPath = GetDbString(reader, 3),
                            AlbumState = AlbumState.Unchanged
                        };
                        _existingAlbums.Add(item);
                    }
            }
        }

        /// <summary>
        /// Must run after CreateNewAlbums, which writes IsNew = 1, and before UpdateTagsOnFiles
        /// resets IsNew. Example: 3 users and 2 new albums insert 6 rows, each with rating 0.
        /// </summary>
        private void CreateAlbumRatings()
        {
            // All users have to have entries for new albums 
            foreach (var user in _userManager.Users)
            {
                var sql =
                    string.Format(
                        "INSERT INTO tblAlbumRating (Album_ID, User_Id, Rating) SELECT tblAlbums.album_id, {0}, 0 FROM tblAlbums WHERE tblAlbums.IsNew=1",
                        user.UserId);
                ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Calls back with the located picture path and the album id for every album whose picture
        /// was flagged. It runs after CreateNewAlbums, so new albums already have their database
        /// ids.
        /// </summary>
        private void UpdateAlbumPictures(Action<string, int> updateAlbumPictureAction)
        {
            var albumsWithUpdatedPicture = _existingAlbums.Where(a => a.PictureIsUpdated).ToList();
            foreach (var album in albumsWithUpdatedPicture)
            {
                updateAlbumPictureAction.Invoke(album.LocatedPicture, album.AlbumId);
            }
        }

        private void CreateNewAlbums()
        {
            // Shared by the RowUpdated handlers and the SQLite branch; each insert sets it before
            // the album item reads it.
            var addedAlbumId = 0;
            var dt = new DataTable();
            SqlCeDataAdapter adapterCe = null;
            SqlDataAdapter adapter = null;
            MySqlDataAdapter adapterMySql = null;

            using (var connection = GetConnection)
            {
                DbCommand getIdentity;
                // SQLite gets no adapter here; it is handled directly in the insert switch below.
                switch (Connection.DatabaseType)
                {
                    case DatabaseTypes.SQLServerCompact:
                        getIdentity = new SqlCeCommand("SELECT CAST(@@IDENTITY AS INT)",
                                                       (SqlCeConnection)connection.DatabaseConnection);
                        // Album_ID = -1 matches no album, so the select only supplies the schema
                        // that SqlCeCommandBuilder needs to build the INSERT command.
                        adapterCe = new SqlCeDataAdapter("SELECT AlbumName, AlbumArtist, AlbumPath, AlbumPicturePath, IsNew FROM tblAlbums WHERE Album_ID=-1", (SqlCeConnection)connection.DatabaseConnection);
                        var scmd = new SqlCeCommandBuilder(adapterCe);
                        adapterCe.InsertCommand = scmd.GetInsertCommand();

                        adapterCe.RowUpdated += (sender, args) =>
                        {
                            if (args.Status == UpdateStatus.Continue && args.StatementType == StatementType.Insert)
                            {
                                addedAlbumId = (int)getIdentity.ExecuteScalar();
                            }
                        };
                        break;
                    case DatabaseTypes.SQLServer:
                        getIdentity = new SqlCommand("SELECT CAST(@@IDENTITY AS INT)",
                                                     (SqlConnection) connection.DatabaseConnection);
                        // CommandTimeout is in seconds, so the identity read and the insert below
                        // may each run for up to 9999 seconds.
                        getIdentity.CommandTimeout = 9999;
                        adapter = new SqlDataAdapter("SELECT AlbumName, AlbumArtist, AlbumPath, AlbumPicturePath, IsNew FROM tblAlbums WHERE Album_ID=-1",
                                                     (SqlConnection) connection.DatabaseConnection);
                        var cmd = new SqlCommandBuilder(adapter);
                        adapter.InsertCommand = cmd.GetInsertCommand();
                        adapter.InsertCommand.CommandTimeout = 9999;
                        adapter.RowUpdated += (sender, args) =>
                                                  {
                                                      if (args.Status == UpdateStatus.Continue && args.StatementType == StatementType.Insert)
                                                      {
                                                          addedAlbumId = (int)getIdentity.ExecuteScalar();
                                                      }
                                                  };
                        break;

                    case DatabaseTypes.MySQL:
                        
                        adapterMySql = new MySqlDataAdapter("SELECT AlbumName, AlbumArtist, AlbumPath, AlbumPicturePath, IsNew FROM tblAlbums WHERE Album_ID=-1",
                                                            (MySqlConnection)connection.DatabaseConnection);
                        var mycmd = new MySqlCommandBuilder(adapterMySql);
                        adapterMySql.InsertCommand = mycmd.GetInsertCommand();
                        adapterMySql.RowUpdated += (sender, args) =>
                        {
                            if (args.Status == UpdateStatus.Continue && args.StatementType == StatementType.Insert)
                            {
                                addedAlbumId = (int)adapterMySql.InsertCommand.LastInsertedId;
                            }
                        };
                        break;
                }

                // Loading the empty result gives dt the columns AlbumName, AlbumArtist, AlbumPath,
                // AlbumPicturePath and IsNew in that order; the dr[0] to dr[4] indexes below rely
                // on it.
                using (var localConnection = GetConnection)
                using (var reader = ExecuteReader("SELECT AlbumName, AlbumArtist, AlbumPath, AlbumPicturePath, IsNew FROM tblAlbums WHERE Album_ID=-1", localConnection))
                {
                    dt.Load(reader);

                    var newAlbums = _existingAlbums.Where(a => a.AlbumState == AlbumState.New).ToList();
                    // One row is added and sent per album. DataAdapter.Update accepts the changes
                    // of rows it has sent, so later calls insert only the newly added row.
                    foreach (var album in newAlbums.ToArray())
                    {
                        try
                        {
                            var dr = dt.NewRow();
                            var name = album.AlbumName;
                            dr[0] = name;
                            dr[1] = album.AlbumArtist;
                            // A non-empty NewPath takes the place of the stored AlbumPath.
                            if (!String.IsNullOrEmpty(album.NewPath))
                                dr[2] = album.NewPath;
                            else
                                dr[2] = album.AlbumPath;
                            dr[3] = album.LocatedPicture;
                            // IsNew = 1 is what CreateAlbumRatings selects on.
                            dr[4] = 1;
                            dt.Rows.Add(dr);
                            switch (Connection.DatabaseType)
                            {
                                case DatabaseTypes.SQLServerCompact:
                                    adapterCe.Update(dt);
                                    break;
                                case DatabaseTypes.SQLServer:
                                    adapter.Update(dt);
                                    break;
                                case DatabaseTypes.MySQL:
                                    adapterMySql.Update(dt);
                                    break;
                                case DatabaseTypes.SQLite:
                                    ExecuteNonQueryUsingSpecificCon("INSERT INTO tblAlbums (AlbumName, AlbumArtist, AlbumPath, AlbumPicturePath, IsNew) VALUES (@AlbumName, @AlbumArtist, @AlbumPath, @AlbumPicturePath, 1)", connection,
                                        new List<DatabaseParameter> { new DatabaseParameter("@AlbumName", dr[0]), new DatabaseParameter("@AlbumArtist", dr[1]), new DatabaseParameter("@AlbumPath", dr[2]), new DatabaseParameter("@AlbumPicturePath", dr[3]) }, null);
                                    addedAlbumId = ExecuteScalar<int>("SELECT last_insert_rowid()", connection.DatabaseConnection, connection.DatabaseType);
                                    break;
                            }
                            // Later steps such as ConnectFilesToAlbums and the picture update use
                            // this id. When a SqlCeException is thrown, the album's AlbumId is not
                            // changed and no id is recorded.
                            album.AlbumId = addedAlbumId;
                            _affectedAlbumIds.Add(addedAlbumId);
                        }
                        catch (SqlCeException)
                        {
                            // ignore
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links added tracks to their albums. For each album in the snapshot whose AlbumGuid
        /// appears among the added file items, one UPDATE sets album_id on all of that album's
        /// tracks, and the file items get the same AlbumId. Example: guid G on detail ids 10 and
        /// 11, with album id 42, runs UPDATE tblDetail SET album_id = 42 WHERE detail_id IN
        /// (10,11).
        /// </summary>
        private void ConnectFilesToAlbums()
        {
            Log.Debug("connectFilesToAlbums");
            // ProgressUpdater and Cancellation may be null, in which case the null-conditional
            // calls are skipped. A requested cancellation throws OperationCanceledException out of
            // the whole tag update.
            ProgressUpdater?.UpdateUiMultipleSteps(-1, -1, 3);
            Cancellation?.GetCancellationToken.ThrowIfCancellationRequested();
            // First lets find all new albums and all the id's that belonging to them
            var affectedAlbums = _updateDetailRepository.AddedFileItems.Select(a => a.AlbumGuid).Distinct().ToList();
            var albumsWithNewTracks = _existingAlbums.Where(a => affectedAlbums.Contains(a.AlbumGuid));

            foreach (var album in albumsWithNewTracks.ToList())
            {
                var tracksForAlbum = _updateDetailRepository.AddedFileItems.Where(f => f.AlbumGuid == album.AlbumGuid).ToList();
                var ids = string.Join(",", tracksForAlbum.Select(f => f.DetailId));

                var query = string.Format("UPDATE tblDetail SET album_id = {0} WHERE detail_id IN ({1})",
                                          album.AlbumId, ids);

                foreach (var f in tracksForAlbum)
                    f.AlbumId = album.AlbumId;
                ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Re-reads the tags of the given files into the database and rebuilds the albums, artists,
        /// genres and labels they touch. The order of steps matters: snapshots come first, then the
        /// per-file re-reads, then album decisions. Albums are created before pictures, ratings and
        /// track links, since those need the new ids. Afterwards the affected collections hold this
        /// batch's results.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateTagsOnFiles(IMFileList fileList, Action<string, int> updateAlbumPictureAction)
        {
            // The album snapshot is taken before any file is re-read, so AlbumHandling compares
            // the batch against the albums as they were.
            PopulateExistingAlbums();
            _affectedDetailIds.Clear();
            _affectedAlbumIds.Clear();
            _affectedArtists.Clear();
            // The artist data is cleared before PopulateExistingArtists refills it from
            // tblArtists.
            ClearStaticData();
            PopulateExistingArtists();
            _updateDetailRepository.ResetGenres();

            // Every item's DatabaseId is collected here, including those of zero or less, which
            // the loop below skips.
            var idList = fileList.FileList.Select(x => x.DatabaseId).ToList();
            PopulateAffectedLabels(idList);
            foreach (var item in fileList.FileList)
            {
                // Only files that already have a database row are handled. For each one the shared
                // SqlConstants statement is run with its detail id, and then the file is re-read
                // from its temp copy with UpdateItemByCache.
                if (item.DatabaseId > 0)
                {
                    string query = string.Format(SqlConstants.SQL_DELETE_CROSS_GENRE, item.DatabaseId);
                    ExecuteNonQuery(query);
                    _updateDetailRepository.UpdateItemByCache(item.TempFilename, item.Filename, item.DatabaseId, null, true);
                    _affectedDetailIds.Add(item.DatabaseId);
                    // AffectedSubtrackIds is read right after each UpdateItemByCache call, so it
                    // reflects the file just handled.
                    _affectedDetailIds.AddRange(_updateDetailRepository.AffectedSubtrackIds);
                }
            }
            // AlbumHandling sets album states, guids and picture flags on the items of
            // _existingAlbums, using the added file items and the pictures found in tags.
            var handler = new AlbumHandling(Log, _albumHandlingHelpers);
            handler.ProcessFileList(_updateDetailRepository.AddedFileItems, _existingAlbums, null, _updateDetailRepository.FoundPicturesFromTags, false);

            // Update renamed albums with new names
            var renamedAlbums = _existingAlbums.Where(x => x.AlbumState == AlbumState.Renamed).ToList();
            // The new name is quoted with DbHelpers.QuotedArg; the album id stays the same.
            foreach (var album in renamedAlbums)
            {
                var query = string.Format("UPDATE tblAlbums SET AlbumName={0} WHERE album_id={1}", DbHelpers.QuotedArg(album.AlbumName), album.AlbumId);
                ExecuteNonQuery(query);
            }

            // Runs before the picture, rating and track link steps, which all need the new albums'
            // database ids.
            CreateNewAlbums();
            // A picture failure is only logged, so album ratings and track links still get
            // written.
            try
            {
                // Update all pictures that is located
                UpdateAlbumPictures(updateAlbumPictureAction);
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Error updating UpdateAlbumPictures. {0} st: {1}", e.Message, e.StackTrace), null, false);
            }

            // Must come before the IsNew reset below, which clears the flag this step selects on.
            CreateAlbumRatings();

            // A new album that has been used are no longer marked as new
            ExecuteNonQuery("UPDATE tblAlbums SET IsNew = NULL");
            // Runs after CreateNewAlbums, so added tracks get the ids of albums created in this
            // batch.
            ConnectFilesToAlbums();
            _updateDetailRepository.AddRatings();
            _updateDetailRepository.DeleteBoundGenresAndLabels();
            await _updateDetailRepository.UpdateArtistInformation();
            _updateDetailRepository.UpdateAlbumNamesForAffectedAlbums();
            _updateDetailRepository.UpdateAffectedAlbums();
            // The albums made by CreateNewAlbums get their summary and album artist links too, as
            // the add gives them.
            var newAlbumIds = _existingAlbums.Where(a => a.AlbumState == AlbumState.New).Select(a => a.AlbumId).ToList();
            _updateDetailRepository.UpdateAffectedAlbums(newAlbumIds);
            _updateDetailRepository.AddAlbumsCrossArtists(newAlbumIds);
            _updateDetailRepository.CreateGenreEntries();
            _updateDetailRepository.CreateLabelEntries();

            // Album ids from the update detail repository are merged into the set, where they join
            // the ids added by CreateNewAlbums without duplicates.
            foreach (var id in _updateDetailRepository.AffectedAlbumIds)
            {
                _affectedAlbumIds.Add(id);
            }

            // _affectedArtists was cleared at the start, so it ends up holding only this batch's
            // affected artists.
            _affectedArtists.AddRange(_artistDatabaseHelpers.AffectedArtistsList);
            _updateDetailRepository.HousekeepGenresAndLabels();
        }

        /// <summary>
        /// Deletes tracks and rebuilds what depends on them. Album ids and affected artists are
        /// gathered per track before RemoveTracksInBatch runs. The albums are then refreshed, and
        /// the artist table is updated. The names of artists removed from it are copied into
        /// DeletedArtists.
        /// </summary>
        public async System.Threading.Tasks.Task RemoveTracks(List<HeliumTrack> tracks)
        {
            // AsReadOnly wraps the caller's list rather than copying it.
            var localTracks = tracks.AsReadOnly();
            Log.Info("RemoveTracksDal(1)");
            _affectedAlbumIds.Clear();
            _artistDatabaseHelpers.ClearData();

            foreach (var trk in localTracks)
            {
                if (!_affectedAlbumIds.Contains(trk.AlbumId))
                    _affectedAlbumIds.Add(trk.AlbumId);
                _updateDetailRepository.UpdateAffectedArtists(trk.DetailId);
            }

            Log.Info("RemoveTracksDal(2)");
            _affectedArtists.Clear();
            foreach (var artist in _artistDatabaseHelpers.AffectedArtistsList)
            {
                _affectedArtists.Add(artist);
            }

            // UpdateAffectedAlbums, called after the deletion, works on the album ids handed over
            // here.
            _updateDetailRepository.SetAffectedAlbumIds(_affectedAlbumIds);

            Log.Info("RemoveTracksDal(3)");
            var idList = localTracks.Select(id => id.DetailId).ToList();
            _updateDetailRepository.RemoveTracksInBatch(idList);

            Log.Info("RemoveTracksDal(4)");
            _updateDetailRepository.UpdateAffectedAlbums();

            Log.Info("RemoveTracksDal(5)");
            // Update artists used
            await _artistGenreUpdater.UpdateArtistTable(null, false);

            // DeletedArtists is read only after UpdateArtistTable has finished.
            Log.Info("RemoveTracksDal(6)");
            _deletedArtists.Clear();
            foreach (var artist in _artistGenreUpdater.DeletedArtists)
                _deletedArtists.Add(artist);

            Log.Info("RemoveTracksDal(7)");
        }

        /// <summary>
        /// Forwards to the genre repository.
        /// </summary>
        public void RemoveOrphanedGenres()
        {
            _genreRepository.RemoveOrphanedGenres();
        }

        /// <summary>
        /// Forwards to the label repository and returns its list of label ids.
        /// </summary>
        public List<int> RemoveOrphanedLabels()
        {
            return _labelRepository.RemoveOrphanedLabels();
        }

        /// <summary>
        /// double.ToString uses the current culture, so a comma decimal separator is turned into a
        /// dot to form a valid SQL number, for example 1,5 becomes 1.5. With a positive
        /// parentDetailId, every row under that parent gets the same gains as well.
        /// </summary>
        public void UpdateGainForFile(int detailId, double trackGain, double albumGain, int parentDetailId)
        {
            var trackGainToWrite = trackGain.ToString().Replace(",", ".");
            var albumGainToWrite = albumGain.ToString().Replace(",", ".");
            var query = string.Format("UPDATE tblDetail SET track_gain={0}, album_gain={1} WHERE detail_id={2}",
                                                             trackGainToWrite, albumGainToWrite, detailId);
            ExecuteNonQuery(query);
            if (parentDetailId > 0)
            {
                query = string.Format("UPDATE tblDetail SET track_gain={0}, album_gain={1} WHERE parent_detail_id={2}",
                                                            trackGainToWrite, albumGainToWrite, parentDetailId);
                ExecuteNonQuery(query);
            }
        }

        /// <summary>
        /// Returns the tracks of the album that are linked to the artist; there is no DISTINCT, so
        /// a track linked to the artist more than once appears once per link.
        /// </summary>
        public List<int> GetArtistAlbumLessTracks(int albumId, int artistId)
        {
            var list = new List<int>();
            var query = string.Format("select tbldetail.detail_id  from tbldetail inner join tblArtist_x_Detail on tblArtist_x_Detail.detail_id = tblDetail.detail_id  where tbldetail.album_id = {0} and tblartist_x_detail.artist_id={1} ", albumId, artistId);
            using (var reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    list.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return list;
        }

        /// <summary>
        /// Returns every track linked to the artist through the cross table, without DISTINCT.
        /// </summary>
        public List<int> GetTracksFromArtist(int artistId)
        {
            var list = new List<int>();
            var query = string.Format("select tbldetail.detail_id  from tbldetail inner join tblArtist_x_Detail on tblArtist_x_Detail.detail_id = tblDetail.detail_id where tblartist_x_detail.artist_id={0} ", artistId);
            using (var reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    list.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return list;
        }

        /// <summary>
        /// Splits the full name into its directory, with no trailing backslash, and the file name,
        /// which is how rows are matched. Example: C:\Music\a.mp3 is looked up as path C:\Music and
        /// filename a.mp3.
        /// </summary>
        public int GetDetailIdByFilename(string filename)
        {
            string path = Path.GetDirectoryName(filename);
            path = FileSystemHelper.ExcludeTrailingBackslash(path);
            string name = Path.GetFileName(filename);
            var query = string.Format("SELECT detail_id FROM tblDetail WHERE path={0} AND filename={1}", DbHelpers.QuotedArg(path), DbHelpers.QuotedArg(name));
            return ExecuteScalarInt(query);
        }

        /// <summary>
        /// Looks up the album_id column of one tblDetail row.
        /// </summary>
        public int GetAlbumIdForDetailItem(int detailId)
        {
            var query = string.Format("SELECT album_id FROM tblDetail WHERE detail_id={0}", detailId);
            return ExecuteScalarInt(query);
        }

        /// <summary>
        /// Returns the active user's play times for the track, newest first.
        /// </summary>
        public List<DateTime> PlayedDates(int detailId)
        {
            var list = new List<DateTime>();
            var sql = string.Format("SELECT PlayedDate FROM tblHistory WHERE Detail_id={0} AND User_ID={1} ORDER BY PlayedDate DESC", detailId, HeliumGlobal.Instance.ActiveUserId);
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                    list.Add(DbHelpers.GetDbDateTime(reader, 0));
            }
            return list;
        }

        /// <summary>
        /// Forwards to the similar tracks service for the active user, passing the set of filtered
        /// tracks along.
        /// </summary>
        public IEnumerable<int> GetSimilarTracks(HeliumTrack track, HashSet<int> filteredTracks)
        {
            return _similarTracks.GetSimilarTracks(track.DetailId, HeliumGlobal.Instance.ActiveUserId, filteredTracks);
        }

        /// <summary>
        /// Counts history rows for the track across all users, with no user filter; any failure
        /// returns 0.
        /// </summary>
        public int PlayCounter(int detailId)
        {
            try
            {
                var sql = string.Format("select count(detail_id) from tblhistory where detail_id={0}", detailId);
                return ExecuteScalarInt(sql);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the latest play across all users. A database NULL, meaning never played, is
        /// neither DateTime nor string, so null is returned.
        /// </summary>
        public DateTime? LastPlayed(int detailId)
        {
            var sql = string.Format("select max(PlayedDate) from tblhistory where detail_id={0}", detailId);
            object result = ExecuteScalar(sql);
            if (result is DateTime)
                return (DateTime)result;
            // SQLite keeps dates as text.
            if (result is string && DateTime.TryParse((string)result, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var played))
                return played;
            
            return null;
        }

        /// <summary>
        /// qry is a raw SQL condition. FromGenerator builds the FROM clause from the select list
        /// together with that condition, and customSort, if given, is appended verbatim as the
        /// ORDER BY.
        /// </summary>
        public List<int> GetTracksFromQuery(string qry, string customSort)
        {
            var query = "SELECT tbldetail.detail_id ";
            var gen = new global::FromGenerator.FromGenerator(Log);
            var from = gen.GenerateFrom(query + " " + qry);
            var sql = query + " FROM " + from + " WHERE " + qry;
            // optional sorting
            if (!string.IsNullOrEmpty(customSort))
                sql += " ORDER BY " + customSort;
            var list = new List<int>();

            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    list.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }

            return list;
        }

        /// <summary>
        /// A substring match on artist, title, subtitle, remix and album. The same quoted pattern
        /// fills every placeholder, for example love becomes '%love%'. tblDetail is not joined to
        /// anything here, so each track appears at most once.
        /// </summary>
        public List<int> GetTracksFromSearch(string expr)
        {
            var query = string.Format(@"SELECT tblDetail.detail_id FROM tblDetail WHERE tbldetail.artist LIKE {0} OR tbldetail.title LIKE {0} OR tbldetail.subtitle LIKE {0} OR tbldetail.remix LIKE {0} OR tbldetail.album LIKE {0} ", DbHelpers.QuotedArg("%" + expr + "%"));
            var list = new List<int>();

            using (var reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    list.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }

            return list;
        }

        /// <summary>
        /// Counts the active user's plays for each track of the album. The inner join to tblhistory
        /// leaves out tracks that user never played.
        /// </summary>
        public List<StatisticsKeyValue> GetTrackStatisticsForAlbum(HeliumAlbum album)
        {
            var list = new List<StatisticsKeyValue>();
            var sql =
                string.Format(
                    "select tbldetail.detail_id, count(tblhistory.detail_id) as cnt from tbldetail inner join tblhistory on  tblhistory.detail_id = tbldetail.detail_id where tbldetail.album_id = {0} AND tblhistory.user_id={1} group by tbldetail.detail_id ",
                    album.AlbumId, HeliumGlobal.Instance.ActiveUserId);
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    list.Add(new StatisticsKeyValue
                    {
                        DetailId = DbHelpers.GetDbInt(reader, 0),
                        Count = DbHelpers.GetDbInt(reader, 1)
                    }
                        );
                }
            }
            return list;
        }

        /// <summary>
        /// The join to tblrating keeps only tracks that have a rating row for the active user.
        /// </summary>
        public List<int> GetTracksForGenre(int genreId)
        {
            var list = new List<int>();
            var sql =
                string.Format(
                    "select tbldetail.detail_id from tbldetail inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id inner join tblrating on tblrating.detail_id = tbldetail.detail_id where tblgenre_x_detail.genre_id = {0} and tblrating.user_id={1}",
                    genreId, HeliumGlobal.Instance.ActiveUserId);
            using (var reader = ExecuteReader(sql))
                while (reader.Read()) list.Add(DbHelpers.GetDbInt(reader, 0));
            return list;
        }

        /// <summary>
        /// styleId 0 selects genres with no style, so the condition becomes IS NULL; any other
        /// value, for example 4, becomes = 4.
        /// </summary>
        public List<int> GetTracksForGenreStyle(int styleId)
        {
            var list = new List<int>();
            var sqlArg = styleId == 0 ? " IS NULL" : " = " + styleId;
            var sql =
                string.Format(
                    "select tbldetail.detail_id from tbldetail inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id inner join tblrating on tblrating.detail_id = tbldetail.detail_id inner join tblGenres on tblgenres.genre_id = tblGenre_x_Detail.genre_id where tblgenres.genre_style_id {0} and tblrating.user_id={1}",
                    sqlArg, HeliumGlobal.Instance.ActiveUserId);
            using (var reader = ExecuteReader(sql))
                while (reader.Read()) list.Add(DbHelpers.GetDbInt(reader, 0));
            return list;
        }

        /// <summary>
        /// On any failure the ids read so far are returned, which can be a partial list.
        /// </summary>
        public List<int> GetTracksForReleaseYear(int year)
        {
            var list = new List<int>();
            try
            {
                var sql =
                    string.Format(
                        "select tbldetail.detail_id from tbldetail inner join tblrating on tblrating.detail_id = tbldetail.detail_id where tbldetail.relyear = {0} and tblrating.user_id={1}",
                        year, HeliumGlobal.Instance.ActiveUserId);
                using (var reader = ExecuteReader(sql))
                    while (reader.Read()) list.Add(DbHelpers.GetDbInt(reader, 0));
                return list;
            }
            catch
            {
                return list;
            }
        }

        /// <summary>
        /// Subtracks of a parent item are returned ordered by track number, then by offset.
        /// </summary>
        public List<int> GetSubtrackIdsById(int id)
        {
            var list = new List<int>();
            var sql = string.Format("SELECT detail_id FROM tblDetail WHERE parent_detail_id={0} ORDER BY current_track, songoffset", id);
            using (var reader = ExecuteReader(sql))
                while (reader.Read()) list.Add(DbHelpers.GetDbInt(reader, 0));
            return list;
        }

        /// <summary>
        /// Runs the query on every get. It returns a minimal track for each of the active user's
        /// rating rows with isdirty set, carrying only its id, rating, path and filename.
        /// </summary>
        public List<HeliumTrack> GetDirtyItems
        {
            get
            {
                var sql =
                    string.Format(
                        "SELECT tblDetail.Detail_ID, tblRating.Rating, tblDetail.path, tblDetail.filename FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE User_ID={0} AND tblRating.isdirty IS NOT NULL",
                        HeliumGlobal.Instance.ActiveUserId);
                var list = new List<HeliumTrack>();
                using (var reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        list.Add(new HeliumTrack
                        {
                            DetailId = DbHelpers.GetDbInt(reader, 0),
                            Rating = DbHelpers.GetDbInt(reader, 1),
                            Path = DbHelpers.GetDbString(reader, 2),
                            Filename = DbHelpers.GetDbString(reader, 3)
                        });
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Resets isdirty on the active user's rating rows only.
        /// </summary>
        public void ClearDirtyItems()
        {
            string sql = string.Format("UPDATE tblRating SET isdirty=NULL WHERE User_ID={0} AND isdirty IS NOT NULL",
                                       HeliumGlobal.Instance.ActiveUserId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Walks the path tree and reports root folders. A leaf is reported only at level 1. An
        /// inner node that has a parent, is marked Shared and does not have all children shared is
        /// reported as a whole, and its subtree is not searched. Any other inner node is searched
        /// through each of its children.
        /// </summary>
        private static void FindSharedPaths(TreeNode<NodeDataHelper> node, Action<string> addRoot)
        {
            // If we have no child, the node is a file path
            var level = node.NodeLevel();
            if (node.Children == null || node.Children.Count == 0)
            {
                // Only use files from level 1, others makes no sense
                if (level == 1)
                    addRoot.Invoke(node.FullPath());
            }
            else
            {
                if (node.Parent != null && node.Data.Shared && !node.AllChildsAreShared())
                {
                    addRoot.Invoke(node.FullPath());
                }
                else
                {
                    foreach (var child in node.Children)
                    {
                        FindSharedPaths(child, addRoot);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds tblAddPaths from the distinct folders in tblDetail. The folders are grouped by
        /// drive or server, a folder tree is built for each group, and FindSharedPaths picks the
        /// root folders. The table is then emptied and refilled with the roots that exist on disk.
        /// </summary>
        public void HousekeepAddFolders(IEnumerable<string> newFolders)
        {

            var allPaths = new List<string>();

            using (var reader = ExecuteReader("select distinct path from tbldetail"))
            {
                while (reader.Read())
                {
                    allPaths.Add(DbHelpers.GetDbString(reader, 0));
                }
            }
            // Sorting puts folders of the same drive next to each other before the trees are
            // built.
            allPaths.Sort();

            var drives = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var s in allPaths)
            {
                string root = Path.GetPathRoot(s);
                if (!string.IsNullOrEmpty(root))
                {
                    // A drive root such as C:\ becomes C:. A UNC path becomes its server part:
                    // \\nas\music\a loses its leading backslashes to give nas\music\a, is cut at
                    // the next backslash to give nas, and is stored as \\nas.
                    if (root[0] != '\\')
                        drives.Add(root.Substring(0, root.Length - 1));
                    else
                    {
                        var srv = s.Substring(2);
                        srv = srv.Substring(0, srv.IndexOf('\\'));
                        drives.Add(@"\\" + srv);
                    }
                }
            }

            var foundRoots = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var drv in drives)
            {
                // Selects the folders that start with this drive or server key, ignoring case.
                var results = allPaths.Where(x => x.StartsWith(drv, StringComparison.InvariantCultureIgnoreCase)).ToList();

                var tree = new TreeNode<NodeDataHelper>(new NodeDataHelper(drv));
                foreach (var s in results)
                {
                    var t = s;
                    // Check if the drive is a network drive.
                    if (s.StartsWith(@"\\"))
                        t = s.Substring(2);
                    // For a local folder such as C:\Music\Rock the split gives C:, Music and Rock;
                    // for a UNC folder the server comes first. The loop starts at the second
                    // segment because the tree root already stands for the first.
                    var st = tree;
                    var paths = t.Split('\\').ToList();
                    for (int i = 1; i < paths.Count; i++)
                    {
                        TreeNode<NodeDataHelper> node = st.FindNode(paths[i]);
                        if (node == null)
                        {
                            // A segment not found under the current node is added as a child,
                            // which then becomes the current node.
                            st = st.AddChild(new NodeDataHelper(paths[i]));
                        }
                        else
                        {
                            st = node;
                            st.AddChild(new NodeDataHelper(paths[i]));
                        }
                    }
                }
                tree.IterateNode();
                FindSharedPaths(tree, s => foundRoots.Add(s));
            }

            // Write result to tblAddPaths
            ExecuteNonQuery("DELETE FROM tblAddPaths");
            // Each root found that still exists on disk is inserted with AutoSync 0.
            foreach (var str in foundRoots)
            {
                if (Directory.Exists(str))
                {
                    var autoSync = 0;
                    var sql = string.Format("INSERT INTO tblAddPaths (Path, AutoSync) VALUES({0}, 0)", DbHelpers.QuotedArg(str), autoSync);
                    ExecuteNonQuery(sql);
                }
            }
        }

        /// <summary>
        /// Builds the query the same way as GetTracksFromQuery, with no sort, and returns the ids
        /// as a set, so duplicates from joins collapse.
        /// </summary>
        public HashSet<int> GetFilteredTrackIds(string filter)
        {
            var qry = "SELECT tbldetail.detail_id ";
            var gen = new global::FromGenerator.FromGenerator(Log);

            var from = gen.GenerateFrom(qry + " " + filter);
            var sql = qry + " FROM " + from + " WHERE " + filter;
            var hs = new HashSet<int>();
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    hs.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return hs;
        }

        /// <summary>
        /// Both values are quoted with DbHelpers.QuotedArg before being written to the row.
        /// </summary>
        public void UpdateFilenameById(int id, string path, string filename)
        {
            var sql = string.Format("UPDATE tblDetail SET path={0}, filename={1} WHERE detail_id={2}",
                                                DbHelpers.QuotedArg(path), DbHelpers.QuotedArg(filename), id);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Finds tracks whose folder contains rootPath anywhere, not only as a prefix. The LIKE
        /// pattern depends on the database: for MySQL a helper fixes the backslashes, for SQLite
        /// the path is used unchanged, and otherwise every [ is doubled, since [ starts a character
        /// set in those LIKE patterns. Each result joins folder and file, for example C:\Music with
        /// a.mp3 gives C:\Music\a.mp3.
        /// </summary>
        public List<TrackHolder> GetAllFilesInPath(string rootPath)
        {
            var list = new List<TrackHolder>();
            var t = "%" + rootPath + "%";
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                t = "%" + rootPath.FixBackslashForMySql(false) + "%";
            else if (Connection.DatabaseType != DatabaseTypes.SQLite)
                t = "%" + rootPath.Replace("[", "[[") + "%";
            var sql = string.Format("SELECT path, filename, detail_id FROM tblDetail WHERE path LIKE {0}", DbHelpers.QuotedArg(t));
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    list.Add(new TrackHolder
                    {
                        Filename = DbHelpers.GetDbString(reader, 0).IncludeTrailingBackslash() + DbHelpers.GetDbString(reader, 1),
                        Id = DbHelpers.GetDbInt(reader, 2)
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Changes only the folder of one row; its filename stays the same.
        /// </summary>
        public void UpdatePath(int detailId, string newPath)
        {
            var sql = string.Format("UPDATE tblDetail SET path={0} WHERE detail_id={1}", DbHelpers.QuotedArg(newPath), detailId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Reads the file size from disk through FileInfo, so the file must exist when this runs.
        /// Path, name, type, bitrate, sample rate, VBR flag, size and duration are written to the
        /// row. With hasSubtracks, every row whose parent is this detail id gets the same file
        /// data.
        /// </summary>
        public void UpdateFilenameAndTypeById(int detailId, string filename, byte itemType, int bitrate, int sampleRate, int vbrCbr, bool hasSubtracks, long duration)
        {
            var fi = new FileInfo(filename);
            var fileSize = fi.Length;
            var path = Path.GetDirectoryName(filename);
            var name = Path.GetFileName(filename);
            var sql = string.Format("UPDATE tblDetail SET path={0}, filename={1}, itemtype={2}, bitrate={3}, frequency={4}, vbr_cbr={5}, filesize={6}, songlength={7} WHERE detail_id={8}", DbHelpers.QuotedArg(path), DbHelpers.QuotedArg(name), itemType, bitrate, sampleRate, vbrCbr, fileSize, duration, detailId);
            ExecuteNonQuery(sql);
            if (hasSubtracks)
            {
                sql = string.Format("UPDATE tblDetail SET path={0}, filename={1}, itemtype={2}, bitrate={3}, frequency={4}, vbr_cbr={5}, filesize={6}, songlength={7} WHERE parent_detail_id={8}", DbHelpers.QuotedArg(path), DbHelpers.QuotedArg(name), itemType, bitrate, sampleRate, vbrCbr, fileSize, duration, detailId);
                ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Joins each linked track's folder and file name with Path.Combine; there is no DISTINCT,
        /// so a track linked to the artist more than once appears once per link.
        /// </summary>
        public List<TrackHolder> GetFilesFromArtist(int artistId)
        {
            var list = new List<TrackHolder>();
            var sql = string.Format("select tbldetail.detail_id, tbldetail.path, tbldetail.filename from tbldetail inner join tblartist_x_detail on tblartist_x_detail.detail_id = tbldetail.detail_id where tblartist_x_detail.artist_id={0}", artistId);
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    list.Add(new TrackHolder
                    {
                        Id = DbHelpers.GetDbInt(reader, 0),
                        Filename = Path.Combine(DbHelpers.GetDbString(reader, 1), DbHelpers.GetDbString(reader, 2))
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Returns every track of the album with its full file name built by Path.Combine.
        /// </summary>
        public List<TrackHolder> GetFilesFromAlbum(int albumId)
        {
            var list = new List<TrackHolder>();
            var sql = string.Format("select tbldetail.detail_id, tbldetail.path, tbldetail.filename from tbldetail where album_id={0}", albumId);
            using (var reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    list.Add(new TrackHolder
                    {
                        Id = DbHelpers.GetDbInt(reader, 0),
                        Filename = Path.Combine(DbHelpers.GetDbString(reader, 1), DbHelpers.GetDbString(reader, 2))
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// A lighter tag update. It re-reads every listed file with false as UpdateItemByCache's
        /// last argument, and does not skip ids of zero or less. Albums are not reloaded or
        /// rebuilt, and labels are not collected. Afterwards AffectedDetailIds and AffectedAlbumIds
        /// describe the batch, while AffectedArtists stays empty.
        /// </summary>
        public void UpdateArtistTagsOnFiles(IMFileList fileList)
        {
            _affectedDetailIds.Clear();
            _affectedAlbumIds.Clear();
            _affectedArtists.Clear();
            ClearStaticData();
            PopulateExistingArtists();
            _updateDetailRepository.ResetGenres();

            foreach (var item in fileList.FileList)
            {
                _updateDetailRepository.UpdateItemByCache(item.TempFilename, item.Filename, item.DatabaseId, null, false);
                _affectedDetailIds.Add(item.DatabaseId);
                _affectedDetailIds.AddRange(_updateDetailRepository.AffectedSubtrackIds);
            }

            foreach (var id in _updateDetailRepository.AffectedAlbumIds)
            {
                _affectedAlbumIds.Add(id);
            }
        }

        /// <summary>
        /// Moves the tracks by setting their album id, album name and album artist in three updates
        /// over the same id list. Then only the destination album's summary is refreshed, stamped
        /// with the current time; the albums the tracks left are not refreshed here.
        /// </summary>
        public void MoveTracksToAlbum(List<HeliumTrack> tracks, HeliumAlbum destAlbum)
        {
            var idList = tracks.Select(x => x.DetailId).ToList();
            var ids = string.Join(",", idList);
            var sql = string.Format("UPDATE tblDetail SET album_id={0} WHERE detail_id IN ({1})", destAlbum.AlbumId, ids);
            ExecuteNonQuery(sql);
            sql = string.Format("UPDATE tblDetail SET album={0} WHERE detail_id IN ({1})", DbHelpers.QuotedArg(destAlbum.AlbumName), ids);
            ExecuteNonQuery(sql);
            sql = string.Format("UPDATE tblDetail SET albumartist={0} WHERE detail_id IN ({1})", DbHelpers.QuotedArg(destAlbum.AlbumArtist), ids);
            ExecuteNonQuery(sql);
            // Update existing album
            _albumSummaryUpdater
                .UpdateAlbumSummaryById(destAlbum.AlbumId, DateTime.Now, false, 0, null, destAlbum.AlbumArtist, destAlbum.AlbumSortOrder, destAlbum.IsVA, destAlbum.AlbumSubtitle);
        }

        /// <summary>
        /// Returns every track linked to the label through tblLabels_x_detail.
        /// </summary>
        public List<int> AllTracksForLabel(int labelId)
        {
            var list = new List<int>();
            var query =
                string.Format(
                    "select tbldetail.detail_id  from tblDetail inner join tblLabels_x_detail ON tblLabels_x_detail.detail_id = tbldetail.detail_id where tblLabels_x_detail.label_id= {0}",
                    labelId);
            using (var reader = ExecuteReader(query))
            {
                while (reader.Read())
                {
                    list.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }
            return list;
        }

        #endregion
    }
}
