/*
 * Reads and writes track data for the current user through an injected database layer. Most public
 * methods take SQL text from TrackDataAccessSql and bind values in one of two ways: by replacing
 * placeholders in the text, or by passing DatabaseParameter lists. The SQL then goes to _db, which
 * returns id lists, scalars, readers or non-query results. Queries that return whole tracks go
 * through the shared GetTracks<T> iterator, which maps each reader row to a Track or TrackEntry
 * and yields it lazily while its connection stays open. Album-wide edits write both the tracks'
 * rows and the album row through UpdateAlbumColumns, and smart playlists and similar tracks are
 * handed to injected services.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Dal.Core.V4.sql;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Types;
using Helium.Api.Utils.Helpers;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Interfaces;
using Newtonsoft.Json;
using Streamer.Models.Api;

namespace Helium.Api.Dal.Core.V4
{
    /// <summary>
    /// TrackDataAccess provides access to database for getting tracks.
    /// </summary>
    public class TrackDataAccess : ITrackDataAccess
    {
        /// <summary>
        /// Executes all SQL in this class; methods that read rows themselves open a connection from
        /// it per call and dispose it before returning or when enumeration ends.
        /// </summary>
        private IDataAccessBase _db;
        /// <summary>
        /// Source of the user Id that scopes per-user data such as favourites, ratings and play
        /// history; it is read on every call, never cached in this class.
        /// </summary>
        private IHeliumUser _heliumUser;
        /// <summary>
        /// Used only by GetIdListBySmartPlaylist, which hands it the stored playlist definition
        /// together with _queryEngine.
        /// </summary>
        private ISmartPlaylist _smartPlaylist;
        /// <summary>
        /// Helpers for turning string arguments into quoted or secured literals before they are
        /// spliced into SQL text, and for reading typed values from a reader.
        /// </summary>
        private IDatabaseHelpers _dbh;
        /// <summary>
        /// Used only in GetFilePathInternal, to apply path redirects to the stored folder before it
        /// is joined with the file name.
        /// </summary>
        private IFileSystem _fileSystem;
        // Providers
        private ISimilarTracks _similarTracksProvider;
        /// <summary>
        /// Not queried directly here; it is only passed on to the smart playlist service.
        /// </summary>
        private IQueryEngine _queryEngine;
        
        
        /// <summary>
        /// Stores the injected services without checking them, so a null dependency only shows up
        /// when a method that uses it runs.
        /// </summary>
        public TrackDataAccess(IDataAccessBase dataAccessBase,
            IHeliumUser heliumUser,
            ISmartPlaylist smartPlaylist,
            IDatabaseHelpers databaseHelpers,
            IFileSystem fileSystem,
            ISimilarTracks similarTracks,
            IQueryEngine queryEngine
        )
        {
            _db = dataAccessBase;
            _heliumUser = heliumUser;
            _smartPlaylist = smartPlaylist;
            _dbh = databaseHelpers;
            _fileSystem = fileSystem;
            _similarTracksProvider = similarTracks;
            _queryEngine = queryEngine;
        }
        
        public IEnumerable<Track> GetAll()
        {
            // The user id is an int, so its text can be spliced straight into the SQL; the
            // parameter list stays empty because no placeholder is left for the driver to bind.
            var sql = TrackDataAccessSql.GetAll().Replace("@userid", _heliumUser.Id.ToString());
            return GetTracks<Track>(sql, new List<DatabaseParameter>());
        }
        
        public IEnumerable<Track> GetByAlbum(int albumId)
        {
            // Both ids are ints and are inserted as text, in the same way as in GetAll.
            var sql = TrackDataAccessSql.GetByAlbum()
                .Replace("@albumid", albumId.ToString())
                .Replace("@userid", _heliumUser.Id.ToString());
            return GetTracks<Track>(sql, new List<DatabaseParameter>());
        }
        
        
        public IEnumerable<Track> GetByArtist(string artistName)
        {
            // The artist name is free text, so it goes through _dbh.QuotedArg before it replaces
            // the placeholder, unlike the numeric ids.
            var sql = TrackDataAccessSql.GetByArtist()
                .Replace("@artistname", _dbh.QuotedArg(artistName))
                .Replace("@userid", _heliumUser.Id.ToString());
            return GetTracks<Track>(sql, new List<DatabaseParameter>());
        }

        public IEnumerable<Track> GetByRootPath(RootPath rootPath)
        {
            string sql = TrackDataAccessSql.GetByRootPath();
            // The trailing % turns the root into a prefix pattern, so a root of "/music/" also
            // covers a file stored under "/music/rock/". rootPath must not be null.
            var dbParams = new List<DatabaseParameter>()
            {
                new DatabaseParameter("@path", rootPath.Path + "%")
            };
            return GetTracks<Track>(sql, dbParams);
        }

        public IEnumerable<Track> Search(string searchText)
        {
            string sql = TrackDataAccessSql.Search();
            // The text is wrapped in % on both sides for a contains match and bound by the driver;
            // a null searchText becomes the pattern "%%".
            var dbParams = new List<DatabaseParameter>()
            {
                new DatabaseParameter("@expr", "%" + searchText + "%")
            };
            return GetTracks<Track>(sql, dbParams);
        }
        
        public ICollection<int> GetIdListByGenre(int genreId)
        {
            var sql = TrackDataAccessSql.GetIdListByGenre();
            // Bound as a real parameter, so the genre id never appears in the SQL text.
            List<DatabaseParameter> dbParams =
            [
                new DatabaseParameter("@genreid", genreId)
            ];
            return _db.GetIdListByQuery(sql, dbParams);
        }
        
        public ICollection<int> GetIdListByRating(int rating)
        {
            // Clamping to 0..255 before the byte cast stops the value from wrapping: 300 becomes
            // 255 and -5 becomes 0, instead of 300 casting to 44. The clamped value is then mapped
            // through RatingHelper.GetClosestRating.
            byte newRating = RatingHelper.GetClosestRating((byte)Math.Clamp(rating, (byte)0, (byte)255));
            string sql = TrackDataAccessSql.GetIdListByRating()
                .Replace("@rating", newRating.ToString())
                .Replace("@userid", _heliumUser.Id.ToString());

            // No parameter list is passed, because the rating and user id are already part of the
            // text.
            return _db.GetIdListByQuery(sql);
        }
        
        public ICollection<int> GetIdListByFavourite()
        {
            // Only the user id is substituted; the favourite condition is part of the stored SQL.
            var sql = TrackDataAccessSql.GetIdListByFavourite()
                .Replace("@userid", _heliumUser.Id.ToString());
            return _db.GetIdListByQuery(sql);
        }

        public ICollection<int> GetByPlayedDate(string playedDate)
        {
            // Accepts any text that DateTime.TryParse reads under the current culture. Text it
            // cannot parse skips the query and returns an empty list.
            if (DateTime.TryParse(playedDate, out DateTime result))
            {
                // Drops the time of day, so an input at 15:30 on some day gives a window from
                // 00:00:00 to 23:59:59 of that same day.
                DateTime startTime = new DateTime(result.Year, result.Month, result.Day);
                DateTime endTime = startTime.AddDays(1).AddSeconds(-1);

                // The bounds are formatted with a fixed pattern and quoted by _dbh.QuotedArg, so
                // the culture does not affect how they appear in the SQL.
                var sql = TrackDataAccessSql.GetByPlayedDate()
                    .Replace("@userid", _heliumUser.Id.ToString())
                    .Replace("@startdate", _dbh.QuotedArg(startTime.ToString("yyyy-MM-dd HH:mm:ss")))
                    .Replace("@enddate", _dbh.QuotedArg(endTime.ToString("yyyy-MM-dd HH:mm:ss")));
                return _db.GetIdListByQuery(sql);
            }
            return new List<int>();
        }
        
        /// <summary>
        /// Same one-day window as GetByPlayedDate, applied to the added-date query; unparsable
        /// input also yields an empty list.
        /// </summary>
        public ICollection<int> GetByAddedDate(string addedDate)
        {
            if (DateTime.TryParse(addedDate, out DateTime result))
            {
                DateTime startTime = new DateTime(result.Year, result.Month, result.Day);
                DateTime endTime = startTime.AddDays(1).AddSeconds(-1);

                var sql = TrackDataAccessSql.GetByAddedDate()
                    .Replace("@userid", _heliumUser.Id.ToString())
                    .Replace("@startdate", _dbh.QuotedArg(startTime.ToString("yyyy-MM-dd HH:mm:ss")))
                    .Replace("@enddate", _dbh.QuotedArg(endTime.ToString("yyyy-MM-dd HH:mm:ss")));
                return _db.GetIdListByQuery(sql);
            }
            return new List<int>();
        }
        
        public ICollection<int> GetByExpression(string expression, SearchTrackFilter searchTrackFilter)
        {
            // Anchored gives a prefix pattern ("abc%"); otherwise it is a contains pattern
            // ("%abc%").
            string q = searchTrackFilter.Anchored ? $"{expression}%" : $"%{expression}%";
            var sql = TrackDataAccessSql.GetByExpression()
                .Replace("@userid", _heliumUser.Id.ToString())
                .Replace("@expr", $"'{_dbh.SecureArg(q, true)}'");
            return _db.GetIdListByQuery(sql);
        }

        public ICollection<int> GetByExpressionWithComplexSearch(string expression,
            SearchTrackFilter searchTrackFilter)
        {            
            // The builder leaves @userid in the SQL, so it is substituted here before the query
            // runs.
            var sql = GetQueryForComplexSearch(expression, searchTrackFilter)
                .Replace("@userid", _heliumUser.Id.ToString());
            return _db.GetIdListByQuery(sql);
        }

        public string GetQueryForComplexSearch(
            string expression, 
            SearchTrackFilter searchTrackFilter)
        {
            // Split on each part for default search;
            var pieces = expression.Split(' ');
            // Collects one parenthesised group per word, joined by AND.
            var searchQuery = new StringBuilder();
            // Collects the OR-joined field conditions that each word is tested against.
            var whereClause = new StringBuilder();
            // Length is checked before each Append, so " OR " goes in front of every selected
            // field except the first. With no field selected, whereClause stays empty and fields
            // becomes the literal "()".
            whereClause.Append(searchTrackFilter.SearchInArtistField ? BuildWhereClausePart("artist", whereClause.Length > 0) : "");
            whereClause.Append(searchTrackFilter.SearchInTitleField ? BuildWhereClausePart("title", whereClause.Length > 0) : "");
            whereClause.Append(searchTrackFilter.SearchInAlbumField ? BuildWhereClausePart("album", whereClause.Length > 0) : "");
            
            // A composite format string in which every field condition has the same {0}, so one
            // word is tested against all selected fields at once.
            var fields = $"({whereClause})";
            
            // With artist and title selected and "foo bar" not anchored, the result is the
            // artist-or-title group for the quoted %foo%, then AND, then the same group for %bar%.
            // Every word must match in at least one of the fields.
            foreach (string s in pieces)
            {
                // The word is the argument to string.Format, not the format string, so braces
                // inside a search word are inserted as plain text.
                var query = _dbh.QuotedArg(GetAnchoredQueryOrDefault(s, searchTrackFilter.Anchored));
                // The first word gets no connector; each later word is prefixed with " AND ".
                string orAnd = (searchQuery.Length > 0) ? " " + "AND" + " " : string.Empty;
                searchQuery.Append(orAnd + string.Format(fields, query));
            }
            return TrackDataAccessSql.ComplexSearch(searchQuery.ToString());
        }

        /// <summary>
        /// For example, ("title", true) gives " OR tblDetail.title LIKE {0}". The {0} is left for
        /// string.Format in GetQueryForComplexSearch.
        /// </summary>
        private static string BuildWhereClausePart(string field, bool hasContent)
        {
            return ((hasContent ? " OR " : string.Empty) 
                    + "tblDetail." + field + " LIKE {0}");
        }

        /// <summary>
        /// Always appends a trailing %, and adds a leading % only when not anchored: "foo" becomes
        /// "foo%" when anchored and "%foo%" otherwise, the same shapes GetByExpression builds.
        /// </summary>
        private static string GetAnchoredQueryOrDefault(string expression, bool anchored)
        {
            var sb = new StringBuilder();
            if (anchored == false)
            {
                sb.Append('%');
            }
            sb.Append($"{expression}%");
            return sb.ToString();
        }

        public ICollection<int> GetIdListByVolume(int volumeId)
        {
            // Both values are ints and are spliced as text, so no parameter list is needed.
            var sql = TrackDataAccessSql.GetIdListByVolume()
                .Replace("@volid", volumeId.ToString())
                .Replace("@userid", _heliumUser.Id.ToString());
            return _db.GetIdListByQuery(sql);
        }
        
        public ICollection<int> GetIdListByYear(int year)
        {
            var sql = TrackDataAccessSql.GetIdListByYear();
            // The year is bound as a parameter and is not checked against any range here.
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@year", year)
            };
            return _db.GetIdListByQuery(sql, dbParams);
        }
        
        public ICollection<int> GetIdListByArtistId(int artistId)
        {
            var sql = TrackDataAccessSql.GetIdListByArtist();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@artistid", artistId)
            };
            return _db.GetIdListByQuery(sql, dbParams);
        }
        
        public ICollection<int> GetIdListByPublisher(int publisherId)
        {
            var sql = TrackDataAccessSql.GetIdListByPublisher();
            // The publisher id is bound under the name @labelid.
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@labelid", publisherId)
            };
            return _db.GetIdListByQuery(sql, dbParams);
        }
        
        public async Task<ICollection<int>> SimilarAsync(int detailId)
        {
            // The method contains no await, so the provider runs on the caller's thread and its
            // result is copied into a new list inside an already completed task. The empty set is
            // the provider's third argument.
            return _similarTracksProvider.GetSimilarTracks(detailId, _heliumUser.Id, new HashSet<int>()).ToList();
        }
        
        public ICollection<int> GetIdListByArtistAndTitle(string artist, string title)
        {
            var sql = TrackDataAccessSql.GetIdListByArtistAndTitle();
            // Both values get only a trailing %, so this is a prefix match on artist and on title,
            // not a contains match.
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@artist", $"{artist}%"),
                new DatabaseParameter("@title", $"{title}%")
            };
            return _db.GetIdListByQuery(sql, dbParams);
        }
        
        public ICollection<int> GetIdListBySearchText(string searchText)
        {
            #region search on title, artist and album
            
            // The first query binds the contains pattern under three names; the artist and album
            // queries below bind it under one name each.
            var sql = TrackDataAccessSql.GetIdListSearchTitle();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@title", $"%{searchText}%"),
                new DatabaseParameter("@artist", $"%{searchText}%"),
                new DatabaseParameter("@album", $"%{searchText}%")
            };
            var titleMatches = _db.GetIdListByQuery(sql, dbParams);

            sql = TrackDataAccessSql.GetIdListSearchArtist();
            dbParams =
            [
                new DatabaseParameter("@artist", $"%{searchText}%")
            ];
            var artistMatches = _db.GetIdListByQuery(sql, dbParams);

            sql = TrackDataAccessSql.GetIdListSearchAlbum();
            dbParams =
            [
                new DatabaseParameter("@album", $"%{searchText}%")
            ];
            var albumMatches = _db.GetIdListByQuery(sql, dbParams);
            // Concat keeps the order of the three queries and Distinct keeps each id's first
            // occurrence. For example, title hits [3,5], artist hits [5,7] and album hits [7,9]
            // give [3,5,7,9].
            return titleMatches
                .Concat(artistMatches)
                .Concat(albumMatches)
                .Distinct().ToList();
            #endregion
        }
        
        public ICollection<int> GetIdListByCustomSearch(string field, string value)
        {
            // The field name goes to the SQL builder, while the value is bound exactly as given,
            // with no wildcards added.
            var sql = TrackDataAccessSql.GetIdListByCustomSearch(field);
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@value", value)
            };
            // ToList copies the result into a new list before it is returned.
            return _db.GetIdListByQuery(sql, dbParams).ToList();
        }
        
        public ICollection<int> GetIdListByFolder(string folder)
        {
            var sql = TrackDataAccessSql.GetIdListByFolder();
            // The folder is bound exactly as given, without the trailing % that GetByRootPath
            // adds, so the match is on one folder rather than a subtree.
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@path", folder)
            };
            return _db.GetIdListByQuery(sql, dbParams, true);
        }

        // get playlist tracks
        public IEnumerable<TrackEntry> GetByPlaylist(int playlistId)
        {
            // Setting originatesFromPlaylist makes GetTracks also read the Manual and Order_ID
            // columns into each TrackEntry. The query runs only when the result is enumerated.
            var query = TrackDataAccessSql.GetByPlaylist()
                     .Replace("@playlistid", playlistId.ToString())
                     .Replace("@userid", _heliumUser.Id.ToString());
            
            return GetTracks<TrackEntry>(query, new List<DatabaseParameter>(), true);
        }

         public async Task<ICollection<int>> GetIdListBySmartPlaylist(int smartPlaylistId)
         {
             var sql = TrackDataAccessSql.GetIdListBySmartPlaylist();
             List<DatabaseParameter> dbParams =
             [
                 new DatabaseParameter("@smpid", smartPlaylistId)
             ];
             // The playlist definition is stored as JSON text in a single scalar and deserialized
             // with Newtonsoft.Json into a SmartPlaylistContainer.
             var jsonData = _db.ExecuteScalarAsString(sql, dbParams);
             var container = JsonConvert.DeserializeObject<SmartPlaylistContainer>(jsonData);
            // The cast requires the service to return a List<int> at run time; any other
            // collection type throws InvalidCastException.
            return (List<int>)await _smartPlaylist.GetTracksForSmartPlaylist(container, _queryEngine);
         }
         
        public Track Get(int trackId)
        {
            string query = TrackDataAccessSql.Get()
                .Replace("@detailid", trackId.ToString())
                .Replace("@userid", _heliumUser.Id.ToString());
            // FirstOrDefault stops after the first row and disposes the enumerator, which closes
            // the reader and connection in GetTracks. It returns null when no row matches.
            return GetTracks<Track>(query, new List<DatabaseParameter>()).FirstOrDefault();
        }
        
        public Track GetSimple(int trackId)
        {
            // Goes through GetTracks like Get, so this query must still return every column that
            // GetTracks looks up by name; a missing name makes GetOrdinal throw
            // IndexOutOfRangeException.
            string query = TrackDataAccessSql.GetSimple();
            
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@detailid", trackId)
            };
            
            return GetTracks<Track>(query, dbParams).FirstOrDefault();
        }
        
        public IEnumerable<Track> GetByParent(int parentId)
        {
            // Parent and user ids are ints and are spliced as text.
            var query =
              TrackDataAccessSql.GetByParent()
                  .Replace("@parentid", parentId.ToString())
                  .Replace("@userid", _heliumUser.Id.ToString());

            return GetTracks<Track>(query, new List<DatabaseParameter>());
        }
        
        public string GetFilePath(int trackId)
        {
            string query = TrackDataAccessSql.GetFilePath();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@detailid", trackId)
            };
            // Any exception from the lookup is written to the console and swallowed, so an error
            // and a missing track both give an empty string.
            try
            {
                return GetFilePathInternal(query, dbParams);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"error: {ex.Message}\n{ex.StackTrace}");
            }
            return string.Empty;


        }
        
        public IEnumerable<string> GetRatings()
        {
            var items = new List<string>();
            var sql = TrackDataAccessSql.GetRatings().Replace("@userid", _heliumUser.Id.ToString());
            // The reader is disposed before the connection, in reverse order of the using
            // statements.
            using (var connection = _db.GetConnection())
            using (var reader = _db.ExecuteReader(sql, Array.Empty<DatabaseParameter>(), connection))
            {
                while (reader.Read())
                {
                    // Each row's first column is read as an int and returned as text; the order is
                    // whatever the SQL returns.
                    var dbInt = _dbh.GetDbInt(reader, 0);
                    items.Add(dbInt.ToString());
                }
                return items;
            }
        }
        
        public string GetLyrics(int detailId)
        {
            string lyrics = string.Empty;
            var sql = TrackDataAccessSql.GetLyrics();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@detailid", detailId)
            };
            using (var connection = _db.GetConnection())
            using (var reader = _db.ExecuteReader(sql, dbParams, connection))
            {
                // Only the first row is read; without a row the result stays an empty string.
                while (reader.Read())
                {
                    lyrics = _dbh.GetDbString(reader, 0);
                    break;
                }
                return lyrics;
            }
        }

        public bool IsSubtrack(int detailId)
        {
            var sql = TrackDataAccessSql.GetIsSubtrack();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@detailid", detailId)
            };
            using (var connection = _db.GetConnection())
            using (var reader = _db.ExecuteReader(sql, dbParams, connection))
            {
                // True when the first row's column is not NULL. It is false both for a NULL value
                // and when no row comes back.
                while (reader.Read())
                {
                    return !reader.IsDBNull(0);
                }
                return false;
            }
        }
        
        public (int cueStart, int cueEnd) GetSubtrackOffsets(int trackId)
        {
            var sql = TrackDataAccessSql.GetSubtrackOffsets();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@detailid", trackId)
            };
            using (var connection = _db.GetConnection())
            using (var reader = _db.ExecuteReader(sql, dbParams, connection))
            {
                // Only the first row counts. The end is offset plus length, so offset 1200 with
                // length 300 gives (1200, 1500).
                while (reader.Read())
                {
                    var offset = _dbh.GetDbInt(reader, 0);
                    var length = _dbh.GetDbInt(reader, 1);
                    return (offset, offset + length);
                }
            }
            // Reached only when the query returns no row.
            return (0,0);
        }
        
        private string GetFilePathInternal(string query, List<DatabaseParameter> dbParameters)
        {
            using (var connection = _db.GetConnection())
            {
                // The reader is not in a using block; the finally below closes it, and a null
                // reader gives an empty path.
                var reader = _db.ExecuteReader(query, dbParameters, connection);

                string filePathInternal = string.Empty;
                if (reader != null)
                {
                    try
                    {
                        // Each row overwrites the result, so if several rows come back the last
                        // one wins.
                        while (reader.Read())
                        {
                            Track track = new Track();
                            int pathOrdinal = reader.GetOrdinal("path");
                            int nameOrdinal = reader.GetOrdinal("filename");
                            track.Path = _db.GetDbString(reader, pathOrdinal, "");
                            // Redirects are applied to the folder only, before it is combined with
                            // the file name.
                            track.Path = _fileSystem.ApplyPathRedirects(track.Path);
                            track.Filename = _db.GetDbString(reader, nameOrdinal, "");
                            // Path.Combine returns just the file name when that name is itself a
                            // rooted path.
                            filePathInternal = Path.Combine(track.Path, track.Filename);
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
                return filePathInternal;
            }
        }

        /// <summary>
        /// An iterator method: nothing runs until the caller enumerates. The connection and reader
        /// stay open between yields and close only when enumeration finishes or the enumerator is
        /// disposed. Each new enumeration of the returned sequence runs the query again.
        /// </summary>
        private IEnumerable<T> GetTracks<T>(string query, List<DatabaseParameter> dbParams, bool originatesFromPlaylist = false) where T : Track, new()
        {
            using (var connection = _db.GetConnection())
            {
                DbDataReader reader = _db.ExecuteReader(query, dbParams, connection);
                if (reader != null)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            var t = new T();

                            // Ordinals are looked up by name on every row. Each named column must
                            // be in the result, or GetOrdinal throws IndexOutOfRangeException, so
                            // every query fed to this method must return the full column set.
                            int idOrdinal = reader.GetOrdinal("Detail_ID");
                            int albumIdOrdinal = reader.GetOrdinal("Album_ID");
                            int pathOrdinal = reader.GetOrdinal("path");
                            int filenameOrdinal = reader.GetOrdinal("filename");
                            int titleOrdinal = reader.GetOrdinal("title");
                            int subTitleOrdinal = reader.GetOrdinal("subtitle");
                            int remixOrdinal = reader.GetOrdinal("remix");
                            int artistOrdinal = reader.GetOrdinal("artist");
                            int languageOrdinal = reader.GetOrdinal("lang");
                            int orderIdOrdinal = reader.GetOrdinal("current_track");
                            int isFavouriteOrdinal = reader.GetOrdinal("isfavourite");
                            int lengthOrdinal = reader.GetOrdinal("songlength");
                            int offsetOrdinal = reader.GetOrdinal("songoffset");
                            int currentCdOrdinal = reader.GetOrdinal("current_cd");
                            int totalCdsOrdinal = reader.GetOrdinal("total_cds");
                            int ratingOrdinal = reader.GetOrdinal("rating");
                            int bpmOrdinal = reader.GetOrdinal("bpm");
                            int bitrateOrdinal = reader.GetOrdinal("bitrate");
                            int albumNameOrdinal = reader.GetOrdinal("AlbumName");
                            int parentIdOrdinal = reader.GetOrdinal("Parent_Detail_ID");
                            int hasSubtracksOrdinal = reader.GetOrdinal("mixmaster");
                            int custom1Ordinal = reader.GetOrdinal("custom1");
                            int custom2Ordinal = reader.GetOrdinal("custom2");
                            int custom3Ordinal = reader.GetOrdinal("custom3");
                            int custom4Ordinal = reader.GetOrdinal("custom4");
                            int custom5Ordinal = reader.GetOrdinal("custom5");
                            int custom6Ordinal = reader.GetOrdinal("custom6");
                            int custom7Ordinal = reader.GetOrdinal("custom7");
                            int custom8Ordinal = reader.GetOrdinal("custom8");
                            int custom9Ordinal = reader.GetOrdinal("custom9");
                            int custom10Ordinal = reader.GetOrdinal("custom10");
                            
                            // Additional fields for playlist tracks
                            int manuallyEnqueuedOrdinal = -1;
                            // These stay at -1 and are never read unless originatesFromPlaylist is
                            // true, so non-playlist queries need not return Manual or Order_ID.
                            int sortIndexOrdinal = -1;
                            // Check if playlist tracks should display these additional fields
                            if (originatesFromPlaylist)
                            {
                                manuallyEnqueuedOrdinal = reader.GetOrdinal("Manual");
                                sortIndexOrdinal = reader.GetOrdinal("Order_ID");
                            }

                            // The parent id is read once and reused below: 0 means the track has
                            // no parent.
                            var parentId = _db.GetDbInteger(reader, parentIdOrdinal, 0, -1);
                            
                            t.Id = _db.GetDbInteger(reader, idOrdinal, 0, -1);
                            // 0 becomes null, so a top-level track has no ParentId, while any
                            // other value is kept as it is.
                            t.ParentId = parentId == 0 ? null : parentId;
                            t.AlbumId = _db.GetDbInteger(reader, albumIdOrdinal, 0, -1);
                            t.Path = _db.GetDbString(reader, pathOrdinal, "");
                            t.Filename = _db.GetDbString(reader, filenameOrdinal, "");
                            t.Title = _db.GetDbString(reader, titleOrdinal, "[Undefined Title]");
                            t.Subtitle = _db.GetDbString(reader, subTitleOrdinal, "");
                            t.Remix = _db.GetDbString(reader, remixOrdinal, "");
                            t.Artist = _db.GetDbString(reader, artistOrdinal, "[Unknown Artist]");
                            t.Language = _db.GetDbString(reader, languageOrdinal, "");
                            t.CurrentTrack = _db.GetDbInteger(reader, orderIdOrdinal, 0, -1);
                            t.CurrentCd = _db.GetDbInteger(reader, currentCdOrdinal, 0, -1);
                            t.TotalCds = _db.GetDbInteger(reader, totalCdsOrdinal, 0, -1);
                            // Only the exact value 1 counts as a favourite, which matches
                            // SetFavourite storing 1 or 0.
                            t.IsFavourite = _db.GetDbInteger(reader, isFavouriteOrdinal, 0, -1) == 1;
                            t.Rating = _db.GetDbByte(reader, ratingOrdinal, 0, (byte)0);
                            t.Bpm = _db.GetDbInteger(reader, bpmOrdinal, 0, -1);
                            // The only column whose ordinal is looked up inline rather than with
                            // the others.
                            t.ReleaseYear = _db.GetDbInteger(reader, reader.GetOrdinal("recyear"), 0, -1);
                            t.SongLength = _db.GetDbInteger(reader, lengthOrdinal, 0, -1);
                            t.Offset = _db.GetDbInteger(reader, offsetOrdinal, 0, -1);
                            t.AlbumName = _db.GetDbString(reader, albumNameOrdinal, "");
                            // True only for a positive parent id, so a negative value sets
                            // ParentId without marking the row as a subtrack.
                            t.IsSubtrack = _db.GetDbInteger(reader, parentIdOrdinal, 0, -1) > 0;
                            // The mixmaster column is read as a byte, and only the value 1 marks a
                            // track that has subtracks.
                            t.HasSubtracks = _db.GetDbByte(reader, hasSubtracksOrdinal, 0, (byte)0) == 1;
                            t.Bitrate = _db.GetDbInteger(reader, bitrateOrdinal, 0, -1);
                            t.Custom1 = _db.GetDbString(reader, custom1Ordinal, "");
                            t.Custom2 = _db.GetDbString(reader, custom2Ordinal, "");
                            t.Custom3 = _db.GetDbString(reader, custom3Ordinal, "");
                            t.Custom4 = _db.GetDbString(reader, custom4Ordinal, "");
                            t.Custom5 = _db.GetDbString(reader, custom5Ordinal, "");
                            t.Custom6 = _db.GetDbString(reader, custom6Ordinal, "");
                            t.Custom7 = _db.GetDbString(reader, custom7Ordinal, "");
                            t.Custom8 = _db.GetDbString(reader, custom8Ordinal, "");
                            t.Custom9 = _db.GetDbString(reader, custom9Ordinal, "");
                            t.Custom10 = _db.GetDbString(reader, custom10Ordinal, "");

                            // Additional fields if track entry (playlist)
                            if (originatesFromPlaylist)
                            {
                                // The type test means a plain Track requested with the playlist
                                // flag simply skips the extra fields.
                                if (t is TrackEntry trackEntry)
                                {
                                    // Any positive Manual value counts as manually enqueued.
                                    trackEntry.ManuallyEnqueued = _db.GetDbInteger(reader, manuallyEnqueuedOrdinal, 0, -1) > 0;
                                    trackEntry.SortIndex = _db.GetDbInteger(reader, sortIndexOrdinal, 0, -1);
                                }
                            }

                            // The row is handed out while the reader is still open, so a slow
                            // consumer keeps the connection open.
                            yield return t;
                        }
                    }
                    finally
                    {
                        // Runs after the last row or when the enumerator is disposed early, for
                        // example by FirstOrDefault or by a break in a foreach.
                        reader.Close();
                    }
                }
            }
        }
        
        /// <summary>
        /// Groups consecutive rows by their first column into one list per track. Rows must arrive
        /// grouped by track id: if the same id came back in two separate runs, dict.Add would throw
        /// ArgumentException. For example, rows for 10, 10, 11 give {10: two artists, 11: one
        /// artist}. A null reader gives an empty dictionary.
        /// </summary>
        public IDictionary<int, List<MultipleArtist>> GetMultipleArtists2()
        {
            var sql = TrackDataAccessSql.GetMultipleArtists2();
            using (var connection = _db.GetConnection())
            {
                var reader = _db.ExecuteReader(sql, connection);
                var dict = new Dictionary<int, List<MultipleArtist>>();
                // The sentinel -1 makes the first row start a new group, unless that row's id is
                // itself -1.
                var currentTrackId = -1;
                var artistsOnTrack = new List<MultipleArtist>();
                if (reader != null)
                {
                    while (reader.Read())
                    {
                        var contextId = _db.GetDbInteger(reader, 0);
                        if (contextId != currentTrackId)
                        {
                            // On a change of id, the finished group for the previous id is stored
                            // before a fresh list is started.
                            if (artistsOnTrack.Count > 0)
                            {
                                dict.Add(currentTrackId, artistsOnTrack);
                                artistsOnTrack = new List<MultipleArtist>();
                            }
                            currentTrackId = contextId;
                            var artist = new MultipleArtist()
                            {
                                DetailId =  contextId,
                                ArtistId = _db.GetDbInteger(reader, 1),
                                Function = _db.GetDbString(reader, 2),
                                Name = _db.GetDbString(reader, 3)
                            };
                            artistsOnTrack.Add(artist);
                            // The row has already been added as the first of its group, so the
                            // shared append below is skipped.
                            continue;
                        }

                        var newArtist = new MultipleArtist()
                        {
                            DetailId =  contextId,
                            ArtistId = _db.GetDbInteger(reader, 1),
                            Function = _db.GetDbString(reader, 2),
                            Name = _db.GetDbString(reader, 3)
                        };
                        artistsOnTrack.Add(newArtist);
                    }
                }
                // The last group is never followed by a change of id, so it is stored here after
                // the loop.
                if (artistsOnTrack.Count > 0)
                {
                        dict.Add(currentTrackId, artistsOnTrack);
                }

                return dict;
            }
        }

        /// <summary>
        /// A lazy iterator like GetTracks: one object per row with no grouping, and the reader is
        /// closed when enumeration ends or the enumerator is disposed.
        /// </summary>
        public IEnumerable<MultipleArtist> GetMultipleArtists()
        {
            var sql = TrackDataAccessSql.GetMultipleArtists();
            using (var connection = _db.GetConnection())
            {
                var reader = _db.ExecuteReader(sql, connection);
                if (reader != null)
                {
                    try
                    {
                        while (reader.Read())
                        {
                            var multipleArtist = new MultipleArtist();
                            int artistIdOrdinal = reader.GetOrdinal("Artist_ID");
                            int detailIdOrdinal = reader.GetOrdinal("Detail_ID");
                            int nameOrdinal = reader.GetOrdinal("artist");
                            int functionOrdinal = reader.GetOrdinal("ArtistFunction");
                            int orderNumberOrdinal = reader.GetOrdinal("OrderNumber");
                            multipleArtist.DetailId = _db.GetDbInteger(reader, detailIdOrdinal, 0, -1);
                            multipleArtist.ArtistId = _db.GetDbInteger(reader, artistIdOrdinal, 0, -1);
                            multipleArtist.Name = _db.GetDbString(reader, nameOrdinal, "");
                            multipleArtist.Function = _db.GetDbString(reader, functionOrdinal, "");
                            multipleArtist.Order = _db.GetDbInteger(reader, orderNumberOrdinal, 0, -1);
                            yield return multipleArtist;
                        }
                    }
                    finally
                    {
                        reader.Close();
                    }
                }
            }
        }
        
        public void UpdatePlayCounter(int trackId)
        {
            // One local timestamp is used for both statements, so the track's last-played value
            // and the history row carry the same time.
            var now = DateTime.Now;
            var sql = TrackDataAccessSql.UpdatePlayCounterInDetail();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@lastplayed", now),
                new DatabaseParameter("@detailid", trackId)
            };
            // The detail update and the per-user history insert run as two separate
            // ExecuteNonQuery calls, in that order.
            _db.ExecuteNonQuery(sql, dbParams);

            sql = TrackDataAccessSql.InsertPlayCounterInHistory();
            dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@detailid", trackId),
                new DatabaseParameter("@playeddate", now),
                new DatabaseParameter("@userid", _heliumUser.Id)
            };
            _db.ExecuteNonQuery(sql, dbParams);
        }
        
        public void SetFavourite(int trackId, bool isFavourite)
        {
            var sql = TrackDataAccessSql.SetFavourite();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@isfavourite", isFavourite ? 1 : 0),
                new DatabaseParameter("@detailid", trackId),
                new DatabaseParameter("@userid", _heliumUser.Id),
            };
            _db.ExecuteNonQuery(sql, dbParams);
        }
        
        public void SetBpm(int trackId, int bpm)
        {
            var sql = TrackDataAccessSql.SetBpm();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@bpm", bpm),
                new DatabaseParameter("@detailid", trackId),
            };
            // The value is written as given, with no range check.
            _db.ExecuteNonQuery(sql, dbParams);
        }
        
        public int SetRating(int trackId, int rating)
        {
            // The caller's rating is converted through RatingHelper.UpsizeRating, and that
            // converted value is both stored and returned, so callers see exactly what was
            // written.
            int upsizedRating = RatingHelper.UpsizeRating(rating);
            var sql = TrackDataAccessSql.SetRating();
            var dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@rating", upsizedRating),
                new DatabaseParameter("@detailid", trackId),
                new DatabaseParameter("@userid", _heliumUser.Id)
            };
            _db.ExecuteNonQuery(sql, dbParams);
            return upsizedRating;
        }

        public ICollection<int> GetArtistIdsForTrack(int trackId)
        {
            // A collection expression builds the parameter list inline.
            return _db.GetIdListByQuery(TrackDataAccessSql.GetArtistIdsForTrack(),
                [new DatabaseParameter("@detailid", trackId)]);
        }

        /// <summary>
        /// Tracks the current user played in the year, each once, in the order first played.
        /// </summary>
        public ICollection<int> GetByPlayedYear(int year)
        {
            // The window runs from the start of the year up to, but not including, the start of
            // the next year. A year outside 1..9999 makes DateTime throw
            // ArgumentOutOfRangeException, and so does 9999, because AddYears(1) overflows.
            var start = new DateTime(year, 1, 1);
            return GetByRange(TrackDataAccessSql.GetByPlayedRange(), start, start.AddYears(1));
        }

        public ICollection<int> GetByPlayedYearMonth(int year, int month)
        {
            // A month outside 1..12 throws ArgumentOutOfRangeException; for December, AddMonths(1)
            // rolls the end over to January of the next year.
            var start = new DateTime(year, month, 1);
            return GetByRange(TrackDataAccessSql.GetByPlayedRange(), start, start.AddMonths(1));
        }

        /// <summary>
        /// Tracks whose album was added in the year, like GetByAddedDate for a day.
        /// </summary>
        public ICollection<int> GetByAddedYear(int year)
        {
            var start = new DateTime(year, 1, 1);
            // Same year window as GetByPlayedYear, applied to the added-date query.
            return GetByRange(TrackDataAccessSql.GetByAddedRange(), start, start.AddYears(1));
        }

        public ICollection<int> GetByAddedYearMonth(int year, int month)
        {
            // Same month window as GetByPlayedYearMonth, applied to the added-date query.
            var start = new DateTime(year, month, 1);
            return GetByRange(TrackDataAccessSql.GetByAddedRange(), start, start.AddMonths(1));
        }

        /// <summary>
        /// From the start (inclusive) to the end (exclusive).
        /// </summary>
        private ICollection<int> GetByRange(string sql, DateTime start, DateTime end)
        {
            // The dates are bound as DateTime parameters, unlike the one-day methods above, which
            // format and quote them into the SQL text.
            return _db.GetIdListByQuery(sql,
            [
                new DatabaseParameter("@userid", _heliumUser.Id),
                new DatabaseParameter("@startdate", start),
                new DatabaseParameter("@enddate", end)
            ]);
        }

        public ICollection<int> GetIdListByAlbumLetter(string letter)
        {
            // The letter gets a trailing %, so any starting text works, not only a single letter.
            return _db.GetIdListByQuery(TrackDataAccessSql.GetIdListByAlbumLetter(), [new DatabaseParameter("@letter", letter + "%")]);
        }

        public ICollection<int> GetIdListByArtistLetter(string letter)
        {
            // Same prefix pattern as the album letter lookup, applied to artists.
            return _db.GetIdListByQuery(TrackDataAccessSql.GetIdListByArtistLetter(), [new DatabaseParameter("@letter", letter + "%")]);
        }

        /// <summary>
        /// The upper-cased first letters of the track titles, each once, in title order.
        /// </summary>
        public IEnumerable<string> GetTitleLetters()
        {
            // The letters keep the order in which they first appear in the query's rows.
            var letters = new List<string>();
            using (var connection = _db.GetConnection())
            using (var reader = _db.ExecuteReader(TrackDataAccessSql.GetTitles(), connection))
            {
                while (reader.Read())
                {
                    // Titles that are blank after trimming are skipped. Substring(0, 1) takes one
                    // UTF-16 char, upper-cased with invariant culture rules.
                    var title = _db.GetDbString(reader, 0).Trim();
                    if (title.Length == 0)
                        continue;
                    var letter = title.Substring(0, 1).ToUpperInvariant();
                    // A linear Contains on the list keeps each letter only once.
                    if (!letters.Contains(letter))
                        letters.Add(letter);
                }
            }
            return letters;
        }

        public IEnumerable<string> GetDistinctTitlesByLetter(string letter)
        {
            var titles = new List<string>();
            using (var connection = _db.GetConnection())
            using (var reader = _db.ExecuteReader(TrackDataAccessSql.GetDistinctTitlesByLetter(), [new DatabaseParameter("@letter", letter + "%")], connection))
            {
                while (reader.Read())
                    titles.Add(_db.GetDbString(reader, 0));
            }
            return titles;
        }

        public ICollection<int> GetIdListByTitleLetter(string letter)
        {
            return _db.GetIdListByQuery(TrackDataAccessSql.GetIdListByTitleLetter(), [new DatabaseParameter("@letter", letter + "%")]);
        }

        public ICollection<int> GetIdListByTitle(string title)
        {
            // The title is bound exactly, with no wildcard, unlike the letter lookups.
            return _db.GetIdListByQuery(TrackDataAccessSql.GetIdListByTitle(), [new DatabaseParameter("@title", title)]);
        }

        public ICollection<int> GetIdListByReleaseType(int releaseType)
        {
            // The release type is bound as an int and is not checked.
            return _db.GetIdListByQuery(TrackDataAccessSql.GetIdListByReleaseType(), [new DatabaseParameter("@releasetype", releaseType)]);
        }

        public ICollection<int> GetIdListBySeries(string series)
        {
            // The series text is bound exactly as given.
            return _db.GetIdListByQuery(TrackDataAccessSql.GetIdListBySeries(), [new DatabaseParameter("@series", series)]);
        }

        public ICollection<int> GetIdListByInitialKey(string initialKey)
        {
            // The key text is bound exactly as given.
            return _db.GetIdListByQuery(TrackDataAccessSql.GetIdListByInitialKey(), [new DatabaseParameter("@initialkey", initialKey)]);
        }

        /// <summary>
        /// The stored temperature is a float; a whole temperature t takes the values from t up to
        /// (not including) t + 1.
        /// </summary>
        public ICollection<int> GetIdListByTemperature(int temperature)
        {
            // For a temperature of 20, @from is 20 and @to is 21.
            return _db.GetIdListByQuery(TrackDataAccessSql.GetIdListByTemperature(),
                [new DatabaseParameter("@from", temperature), new DatabaseParameter("@to", temperature + 1)]);
        }

        public ICollection<int> GetIdListByTemperatureAndYear(int temperature, int year)
        {
            // The same temperature window as GetIdListByTemperature, plus a bound year.
            return _db.GetIdListByQuery(TrackDataAccessSql.GetIdListByTemperatureAndYear(),
                [new DatabaseParameter("@from", temperature), new DatabaseParameter("@to", temperature + 1), new DatabaseParameter("@year", year)]);
        }

        public IEnumerable<TrackGenre> GetMultipleGenres()
        {
            // Read eagerly into a list; the columns are taken by position as track id, genre id
            // and name.
            var genres = new List<TrackGenre>();
            using (var connection = _db.GetConnection())
            using (var reader = _db.ExecuteReader(TrackDataAccessSql.GetMultipleGenres(), connection))
            {
                while (reader.Read())
                {
                    genres.Add(new TrackGenre
                    {
                        DetailId = _db.GetDbInteger(reader, 0),
                        Id = _db.GetDbInteger(reader, 1),
                        Name = _db.GetDbString(reader, 2)
                    });
                }
            }
            return genres;
        }

        /// <summary>
        /// The genres of each track, keyed by track id, in the order they were linked.
        /// </summary>
        public IDictionary<int, List<TrackGenre>> GetMultipleGenres2()
        {
            // GroupBy keeps the first-seen order of keys and of items inside each group, and it
            // does not need rows to be contiguous, unlike the grouping in GetMultipleArtists2.
            return GetMultipleGenres().GroupBy(g => g.DetailId).ToDictionary(g => g.Key, g => g.ToList());
        }

        public void SetTemperature(int trackId, float temperature)
        {
            // The float is bound as is, with no rounding.
            _db.ExecuteNonQuery(TrackDataAccessSql.SetTemperature(),
                [new DatabaseParameter("@temperature", temperature), new DatabaseParameter("@detailid", trackId)]);
        }

        public void SetInitialKey(int trackId, string initialKey)
        {
            // The key text is written as given, and null is not replaced.
            _db.ExecuteNonQuery(TrackDataAccessSql.SetInitialKey(),
                [new DatabaseParameter("@initialkey", initialKey), new DatabaseParameter("@detailid", trackId)]);
        }

        /// <summary>
        /// Updates the lyrics row of the track, or adds one, and sets the track's haslyrics flag.
        /// </summary>
        public void UpdateLyrics(int detailId, string lyrics)
        {
            // A null lyrics value is stored as an empty string.
            List<DatabaseParameter> dbParams =
            [
                new DatabaseParameter("@detailid", detailId),
                new DatabaseParameter("@lyrics", lyrics ?? string.Empty)
            ];
            // An existing row is detected by whether the id query returns anything; that choice
            // decides between an update and an insert.
            var exists = _db.GetIdListByQuery(TrackDataAccessSql.GetLyricsId(), [new DatabaseParameter("@detailid", detailId)]).Count > 0;
            _db.ExecuteNonQuery(exists ? TrackDataAccessSql.UpdateLyrics() : TrackDataAccessSql.InsertLyrics(), dbParams);
            // The flag is 0 for null or empty lyrics and 1 otherwise, so clearing the lyrics also
            // clears the flag.
            _db.ExecuteNonQuery(TrackDataAccessSql.SetHasLyrics(),
                [new DatabaseParameter("@haslyrics", string.IsNullOrEmpty(lyrics) ? 0 : 1), new DatabaseParameter("@detailid", detailId)]);
        }

        /// <summary>
        /// How often the current user played each track of the album, by track id.
        /// </summary>
        public Dictionary<int, int> GetHistoryForAlbumTracks(int albumId)
        {
            // Assigning through the indexer means a repeated track id overwrites the earlier
            // count, so the last row wins.
            var history = new Dictionary<int, int>();
            using (var connection = _db.GetConnection())
            using (var reader = _db.ExecuteReader(TrackDataAccessSql.GetHistoryForAlbumTracks(),
                       [new DatabaseParameter("@albumid", albumId), new DatabaseParameter("@userid", _heliumUser.Id)], connection))
            {
                while (reader.Read())
                    history[_db.GetDbInteger(reader, 0)] = _db.GetDbInteger(reader, 1);
            }
            return history;
        }

        /// <summary>
        /// Writes the fields the request sets (text fields that are not null, numbers that have a
        /// value) into the track's row; a rating goes to the current user's rating row.
        /// </summary>
        public void UpdateTags(int trackId, UpdateTrackTagsRequest request)
        {
            // Each entry pairs a column name with its new value. Each value is later bound as "@"
            // plus its column name, for example "@relyear" for Year.
            var values = new List<(string Column, object Value)>();
            void Text(string column, string value) { if (value != null) values.Add((column, value)); }
            // The value is typed object, so a nullable number without a value boxes to null and is
            // skipped, the same way as a null string.
            void Number(string column, object value) { if (value != null) values.Add((column, value)); }
            // Only null is skipped, so an empty string is still written and clears the column.
            Text("title", request.Title);
            Text("artist", request.Artist);
            Text("remix", request.Remix);
            Text("subtitle", request.Subtitle);
            Text("album", request.Album);
            Text("genre", request.Genre);
            Number("relyear", request.Year);
            Number("bpm", request.Bpm);
            Number("current_track", request.TrackNumber);
            Number("total_tracks", request.TotalTracks);
            Number("current_cd", request.CdNumber);
            Number("total_cds", request.TotalCds);
            Number("releasetype", request.ReleaseType);
            Text("comment", request.Comment);
            Text("AlbumArtist", request.AlbumArtist);
            Text("publisher", request.Publisher);
            Text("catalog_id", request.CatalogNumber);
            Text("AlbumSubtitle", request.AlbumSubtitle);
            Text("copyright", request.Copyright);
            Text("isrc", request.Isrc);
            Text("PartOfSeries", request.PartOfSeries);
            Number("temperature", request.Temperature);
            Text("tkey", request.InitialKey);

            // When nothing was set, no update statement runs at all.
            if (values.Count > 0)
            {
                var dbParams = values.Select(v => new DatabaseParameter("@" + v.Column, v.Value)).ToList();
                dbParams.Add(new DatabaseParameter("@detailid", trackId));
                // The column list passed to the SQL builder has the same order as the parameters
                // built from it.
                _db.ExecuteNonQuery(TrackDataAccessSql.UpdateDetailColumns(values.Select(v => v.Column)), dbParams);
            }

            if (request.Rating.HasValue)
            {
                // The rating goes through SetRating, so it is converted by
                // RatingHelper.UpsizeRating and written to the current user's row after the detail
                // update.
                SetRating(trackId, request.Rating.Value);
            }
        }

        /// <summary>
        /// The library database has no column for Discogs or MusicBrainz ids (they are kept in the
        /// file's tags), so there is nothing to write here.
        /// </summary>
        public void UpdateExternalIds(int trackId, int albumId, UpdateTrackTagsRequest request)
        {
        }

        public void MarkDirty(int trackId)
        {
            // The flag is set for the track as a whole, with no user id.
            _db.ExecuteNonQuery(TrackDataAccessSql.MarkDirty(), [new DatabaseParameter("@detailid", trackId)]);
        }

        public void MarkRatingDirty(int trackId)
        {
            // Unlike MarkDirty, this is scoped to the current user as well as the track.
            _db.ExecuteNonQuery(TrackDataAccessSql.MarkRatingDirty(),
                [new DatabaseParameter("@detailid", trackId), new DatabaseParameter("@userid", _heliumUser.Id)]);
        }

        public void UpdateAlbumName(int albumId, string albumName)
        {
            // The name is written to the album column of every track and to the album's AlbumName
            // column.
            UpdateAlbumColumns(albumId, "album", "AlbumName", albumName);
        }

        public void UpdateAlbumArtist(int albumId, string albumArtist)
        {
            UpdateAlbumColumns(albumId, "AlbumArtist", "AlbumArtist", albumArtist);
        }

        /// <summary>
        /// The album artist becomes the one artist of the album's tracks, or the desktop's
        /// "Various Artists" when the tracks have several.
        /// </summary>
        public void RecalculateAlbumArtist(int albumId)
        {
            // The album's artists are read into a list; the SQL decides whether they are distinct.
            var artists = new List<string>();
            using (var connection = _db.GetConnection())
            using (var reader = _db.ExecuteReader(TrackDataAccessSql.RecalculateAlbumArtist(), [new DatabaseParameter("@albumid", albumId)], connection))
            {
                while (reader.Read())
                    artists.Add(_db.GetDbString(reader, 0));
            }
            // With no rows, the album artist is left unchanged.
            if (artists.Count > 0)
            {
                UpdateAlbumArtist(albumId, artists.Count == 1 ? artists[0] : "Various Artists");
            }
        }

        public void UpdateAlbumYear(int albumId, int year)
        {
            // The year goes to each track's relyear column and to the album's ReleaseYear column.
            UpdateAlbumColumns(albumId, "relyear", "ReleaseYear", year);
        }

        public void UpdateAlbumReleaseType(int albumId, int releaseType)
        {
            // The type goes to each track's releasetype column and to the album's Releasetype
            // column.
            UpdateAlbumColumns(albumId, "releasetype", "Releasetype", releaseType);
        }

        public void UpdateAlbumLabel(int albumId, string albumLabel)
        {
            // The label goes to each track's publisher column and to the album's AlbumLabel
            // column.
            UpdateAlbumColumns(albumId, "publisher", "AlbumLabel", albumLabel);
        }

        /// <summary>
        /// Sets the value on every track of the album and on the album's summary row.
        /// </summary>
        private void UpdateAlbumColumns(int albumId, string detailColumn, string albumColumn, object value)
        {
            // One parameter list is shared by both statements, so both bind the same @value and
            // @albumid.
            List<DatabaseParameter> dbParams = [new DatabaseParameter("@value", value), new DatabaseParameter("@albumid", albumId)];
            // The tracks are updated first, then the album's summary row; the two statements run
            // separately.
            _db.ExecuteNonQuery(TrackDataAccessSql.UpdateAlbumTracksColumn(detailColumn), dbParams);
            _db.ExecuteNonQuery(TrackDataAccessSql.UpdateAlbumColumn(albumColumn), dbParams);
        }
    }
}
