/*
 * Reads album data for the current user and writes per-user favourite and rating values. It
 * returns id lists for the browsing indexes (title letter, artist letter, added and played dates,
 * genre, year, label, series, release type, temperature), full Album rows, and a few lookup lists.
 * Query text comes from AlbumDataAccessSql. The current user's id is either substituted into that
 * text with Replace or bound as a parameter, depending on the method. Private iterator methods
 * keep a connection and reader open while they yield, so each public wrapper calls ToList before
 * wrapping the result in a completed Task. Two mappers turn album rows into Album objects: a
 * streaming one and a buffering async one.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.V4.sql;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Types;
using Helium.Api.Utils.Helpers;
using Helium.Dal.Core.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.Dal.Core.Helpers;
using Streamer.Models.Api;
using System.Data;
using System.Data.Common;

namespace Helium.Api.Dal.Core.V4
{
    public class AlbumDataAccess : IAlbumDataAccess
    {
        /// <summary>
        /// Source of connections, readers, scalar and non-query execution, and id-list helpers. All
        /// queries here go through it, apart from GetAlbumsByAddedDate, which builds its own
        /// command on a connection taken from it.
        /// </summary>
        private IRepositoryBase _rb;
        /// <summary>
        /// Used only by UpdateAlbumRating, to load the tracks whose ratings are averaged.
        /// </summary>
        private ITrackDataAccess _trackRepository;
        private ISimilarAlbums _similarAlbums;
        /// <summary>
        /// Its Id scopes favourites, ratings and play history in most queries below.
        /// </summary>
        private IHeliumUser _heliumUser;
        private IDatabaseHelpers _databaseHelpers;
        /// <summary>
        /// Fixed at true and passed to each SQL builder that takes a sort-order flag.
        /// </summary>
        private static bool UseSortOrder => true;
        /// <summary>
        /// First column of a single-column result.
        /// </summary>
        private const int ORDINAL_INDEX_0 = 0;
        /// <summary>
        /// The album rows alone, without a rating, as the share page needs them with or without a
        /// signed-in user; {0} is the list of id parameters.
        /// </summary>
        private const string SIMPLE_BY_ID_LIST_SQL = "SELECT Album_ID, AlbumName, AlbumSubtitle, AlbumArtist, AlbumPicturePath, NULL AS isfavourite, NULL AS Rating, Releasetype, ReleaseYear, AddedDate, TotalItems FROM tblAlbums WHERE Album_ID IN ({0})";

        /// <summary>
        /// Dependencies are stored as given; nothing is checked for null here.
        /// </summary>
        public AlbumDataAccess(IRepositoryBase repositoryBase, ITrackDataAccess trackRepository, ISimilarAlbums similarAlbums, IHeliumUser heliumUser, IDatabaseHelpers databaseHelpers)
        {
            _rb = repositoryBase;
            _trackRepository = trackRepository;
            _similarAlbums = similarAlbums;
            _heliumUser = heliumUser;
            _databaseHelpers = databaseHelpers;
        }

        public async Task<IEnumerable<Album>> GetAll()
        {
            // The user id is written into the query text, so there are no parameters to bind and
            // an empty list is passed.
            string query = AlbumDataAccessSql.GetAll().Replace("@userid", _heliumUser.Id.ToString());
            return await GetAlbumsByQueryAsync(query, new List<DatabaseParameter>());
        }

        public IEnumerable<int> GetSimilar(int albumId)
        {
            return _similarAlbums.GetSimilarAlbums(albumId);
        }

        /// <summary>
        /// A lazy iterator: the connection and reader stay open until enumeration finishes or the
        /// enumerator is disposed. The first column is read as a byte and cast straight to
        /// ReleaseType, so a value with no named member still passes through.
        /// </summary>
        private IEnumerable<ReleaseType> ReadReleaseTypes()
        {
            string query = AlbumDataAccessSql.ReleaseTypes();

            using (IConnection conn = _rb.GetConnection())
            {
                using (DbDataReader dataReader = _rb.ExecuteReader(query, conn))
                {
                    while (dataReader.Read())
                    {
                        yield return (ReleaseType)_databaseHelpers.GetDbByte(dataReader, ORDINAL_INDEX_0);
                    }
                }
            }
        }

        private IEnumerable<int> ReadReleaseYears()
        {
            string query = AlbumDataAccessSql.ReleaseYears();

            using (IConnection conn = _rb.GetConnection())
            {
                DbDataReader dataReader = _rb.ExecuteReader(query, conn);
                // When no reader comes back, the sequence is simply empty. ReadReleaseTypes has no
                // such check.
                if (dataReader != null)
                {
                    try
                    {
                        while (dataReader.Read())
                        {
                            yield return _rb.GetDbInteger(dataReader, ORDINAL_INDEX_0, 0);
                        }
                    }
                    finally
                    {
                        dataReader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// This method has no await, so it runs synchronously and returns an already completed
        /// task. Both the artist id and the user id are substituted into the text.
        /// </summary>
        public async Task<ICollection<int>> GetReleasesByArtistId(int artistId)
        {
            string query = AlbumDataAccessSql.ReleasesByArtist()
                .Replace("@artistid", artistId.ToString())
                .Replace("@userid", _heliumUser.Id.ToString());

            return _rb.GetIdListByQuery(query);
        }

        public async Task<ICollection<int>> GetAlbumArtistReleaseByArtistId(int artistId)
        {
            string query = AlbumDataAccessSql.AlbumArtistReleasesForArtistId();

            // Unlike GetReleasesByArtistId, the artist id is bound here and no user id is applied.
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>()
            {
                new DatabaseParameter("@artistid", artistId)
            };

            return _rb.GetIdListByQuery(query, dbParams);
        }

        /// <summary>
        /// Builds the title-letter index. It lists each distinct upper-cased first letter of the
        /// alphabetic values in the order rows arrive, then adds "0-9" if any value starts with a
        /// digit, then "@" if any starts with something else. Example: rows "abba", "Abc", "10cc",
        /// "!x" give ["A", "0-9", "@"].
        /// </summary>
        public async Task<IEnumerable<string>> GetLetters()
        {
            bool includeNumbers = false;
            bool includeSymbols = false;

            List<string> letters = new List<string>();

            string query = AlbumDataAccessSql.Letters(_rb.ConnectionData.DatabaseType, UseSortOrder);
            using (IConnection conn = _rb.GetConnection())
            {
                using (DbDataReader dataReader = _rb.ExecuteReader(query, conn))
                {
                    while (dataReader.Read())
                    {
                        // A null value, or one that is empty after trimming, leaves the letter
                        // empty, and the row contributes nothing.
                        string letter = string.Empty;
                        if (!dataReader.IsDBNull(ORDINAL_INDEX_0))
                        {
                            letter = dataReader.GetString(0).Trim();
                            if (letter != string.Empty)
                            {
                                letter = letter.Substring(0, 1);
                                letter = letter.ToUpper();
                            }
                        }

                        if (letter != string.Empty)
                        {
                            if (DatabaseHelpers.IsAlpha(letter))
                            {
                                // IndexOf is a linear check, used here to drop duplicates while
                                // keeping first-seen order.
                                if (letters.IndexOf(letter) == -1)
                                {
                                    letters.Add(letter);
                                }
                            }
                            else
                            {
                                // Once a digit has been seen the flag stays true; later rows
                                // cannot reset it.
                                if (!includeNumbers)
                                {
                                    includeNumbers = DatabaseHelpers.IsNumeric(letter);
                                }

                                if (!DatabaseHelpers.IsNumeric(letter) && !includeSymbols)
                                {
                                    includeSymbols = true;
                                }
                            }
                        }
                    }
                }
            }

            // These two tokens are the same strings that GetIdListByLetter matches to choose its
            // numbers or symbols query.
            if (includeNumbers)
            {
                letters.Add("0-9");
            }

            if (includeSymbols)
            {
                letters.Add("@");
            }

            return letters;
        }

        /// <summary>
        /// Turns an index token back into a query: "@" selects the symbols query, "0-9" the numbers
        /// query, and anything else the plain letter query. The result is computed synchronously
        /// and wrapped with Task.FromResult.
        /// </summary>
        public Task<ICollection<int>> GetIdListByLetter(string letter)
        {
            string query;

            if (letter == "@")
            {
                query = AlbumDataAccessSql.GetIdListByLetterSymbols(_rb.ConnectionData.DatabaseType, UseSortOrder);
            }
            else if (letter == "0-9")
            {
                query = AlbumDataAccessSql.GetIdListByLetterNumbers(_rb.ConnectionData.DatabaseType, UseSortOrder);
            }
            else
            {
                query = AlbumDataAccessSql.GetIdListByLetters(UseSortOrder);
            }


            // The user id is substituted after the query is chosen, so all three query forms
            // receive it.
            query = query
                .Replace("@userid", _heliumUser.Id.ToString());

            // The token always gets a trailing %, even for "@" and "0-9" (giving "@%" and "0-9%").
            // For example, "B" becomes "B%" as a prefix pattern.
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>()
            {
                new DatabaseParameter("@letter", letter + "%")
            };

            return Task.FromResult(_rb.GetIdListByQuery(query, dbParams));
        }

        public async Task<ICollection<int>> GetIdListByFavourite()
        {
            // Here the user id is bound as a typed parameter instead of being written into the
            // text.
            string query = AlbumDataAccessSql.Favourites();

            var dbParams = new List<DatabaseParameter>()
            {
                new DatabaseParameter("@userid", _heliumUser.Id)
            };
            return _rb.GetIdListByQuery(query, dbParams);
        }

        /// <summary>
        /// DateTime.Parse uses the current culture and throws FormatException on text it cannot
        /// read. The window runs from the parsed moment to exactly one day later, so a date-only
        /// string covers midnight to the next midnight.
        /// </summary>
        public async Task<ICollection<int>> GetAlbumsByAddedDate(string addedDate)
        {
            DateTime date = DateTime.Parse(addedDate);
            DateTime nextDay = date.AddDays(1);
            var list = new List<int>();

            // Both bounds are formatted as text, wrapped by QuotedArg and written into the query,
            // so no parameters are needed.
            string query = AlbumDataAccessSql.AddedDate(UseSortOrder)
                .Replace("@startdate", _databaseHelpers.QuotedArg(date.ToString("yyyy-MM-dd HH:mm:ss")))
                .Replace("@enddate", _databaseHelpers.QuotedArg(nextDay.ToString("yyyy-MM-dd HH:mm:ss")))
                .Replace("@userid", _heliumUser.Id.ToString());

            using IConnection conn = _rb.GetConnection();
            using DbCommand cmd = (DbCommand)conn.DatabaseConnection.CreateCommand();
            // The command is created on the raw DatabaseConnection rather than through _rb. The
            // using declarations dispose the reader, command and connection at method exit, after
            // the list is filled.
            cmd.CommandText = query;
            using DbDataReader dataReader = cmd.ExecuteReader();

            while (dataReader.Read())
            {
                // Every row is added, so any duplicate ids the query returns are kept.
                list.Add(_databaseHelpers.GetDbInt(dataReader, 0));
            }

            return list;
        }

        /// <summary>
        /// Collects distinct years of the first column, skipping nulls. The connection closes
        /// before the first year is yielded. Years are not sorted here; their order is whatever
        /// HashSet enumeration gives.
        /// </summary>
        private IEnumerable<string> ReadAddedYears()
        {
            var years = new HashSet<int>();

            string query = AlbumDataAccessSql.AddedYearLetter();

            using (IConnection conn = _rb.GetConnection())
            {
                using (DbDataReader dataReader = _rb.ExecuteReader(query, conn))
                {
                    while (dataReader.Read())
                    {
                        if (dataReader[0] is not DBNull)
                        {
                            DateTime date = Convert.ToDateTime(dataReader[0]);
                            int year = date.Year;
                            years.Add(year);
                        }
                    }
                }
            }

            foreach (int year in years)
            {
                yield return year.ToString();
            }
        }

        /// <summary>
        /// Lists the months of the given year that have added albums, as unpadded numbers in
        /// ascending order. The bounds are the first and last day of the year, both at midnight,
        /// and are bound as parameters.
        /// </summary>
        public async Task<IEnumerable<string>> AddedYearsMonths(int year)
        {
            var list = new List<int>();
            var items = new List<string>();

            DateTime startDate = new DateTime(year, 1, 1);
            DateTime endDate = new DateTime(year, 12, 31);

            string query = AlbumDataAccessSql.AddedMonthLetter();

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>()
            {
                new DatabaseParameter("@start", startDate),
                new DatabaseParameter("@end", endDate)
            };

            using (IConnection conn = _rb.GetConnection())
            {
                using (DbDataReader dataReader = _rb.ExecuteReaderWithParams(query, conn, dbParams))
                {
                    while (dataReader.Read())
                    {
                        // A null value in the first column throws InvalidCastException.
                        DateTime date = Convert.ToDateTime(dataReader[0]);
                        int value = date.Month;

                        // Linear duplicate check; at most twelve distinct values can build up.
                        if (list.IndexOf(value) == -1)
                        {
                            list.Add(value);
                        }
                    }
                }
            }

            // The sort is done on the integers before conversion, so months 11, 3, 3 come out as
            // ["3", "11"], not in string order.
            list.Sort();

            foreach (int month in list)
            {
                items.Add(month.ToString());
            }

            return items;
        }

        /// <summary>
        /// Lists the distinct days of one month as yyyy-MM-dd strings, in the order the rows
        /// arrive; they are not sorted. AddMonths rolls December into January of the next year, so
        /// the end bound is always the first day of the following month.
        /// </summary>
        public async Task<IEnumerable<string>> AddedYearsMonthsDays(int year, int month)
        {
            var list = new List<DateTime>();
            var items = new List<string>();

            DateTime startDate = new DateTime(year, month, 1);
            DateTime endDate = startDate.AddMonths(1);

            string query = AlbumDataAccessSql.AddedMonthDaysLetter();

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>()
            {
                new DatabaseParameter("@start", startDate),
                new DatabaseParameter("@end", endDate)
            };

            using (IConnection conn = _rb.GetConnection())
            {
                using (DbDataReader dataReader = _rb.ExecuteReaderWithParams(query, conn, dbParams))
                {
                    while (dataReader.Read())
                    {
                        DateTime date = Convert.ToDateTime(dataReader[0]);
                        // The time of day is dropped, so two entries on the same day collapse into
                        // one.
                        var value = new DateTime(date.Year, date.Month, date.Day);

                        if (list.IndexOf(value) == -1)
                        {
                            list.Add(value);
                            // D4 and D2 pad the parts, so year 5, month 3, day 9 gives
                            // "0005-03-09".
                            items.Add($"{date.Year:D4}-{date.Month:D2}-{date.Day:D2}");
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Same shape as ReadAddedYears, but it reads the current user's play dates, with the user
        /// id written into the text.
        /// </summary>
        private IEnumerable<string> ReadPlayedYears()
        {
            var years = new HashSet<int>();

            string query = AlbumDataAccessSql.PlayedYearLetter()
                .Replace("@userid", _heliumUser.Id.ToString());

            using (IConnection conn = _rb.GetConnection())
            {
                using (DbDataReader dataReader = _rb.ExecuteReader(query, conn))
                {
                    while (dataReader.Read())
                    {
                        if (dataReader[0] is not DBNull)
                        {
                            DateTime date = Convert.ToDateTime(dataReader[0]);
                            int year = date.Year;
                            years.Add(year);
                        }
                    }
                }
            }

            foreach (int year in years)
            {
                yield return year.ToString();
            }
        }

        /// <summary>
        /// Mirrors AddedYearsMonths for play history. Here the bounds and the user id are written
        /// into the text as quoted strings rather than bound.
        /// </summary>
        public async Task<IEnumerable<string>> PlayedYearsMonths(int year)
        {
            var list = new List<int>();
            var items = new List<string>();

            DateTime startDate = new DateTime(year, 1, 1);
            DateTime endDate = new DateTime(year, 12, 31);

            string query = AlbumDataAccessSql.PlayedMonthLetter()
                .Replace("@start", _databaseHelpers.QuotedArg(startDate.ToString("yyyy-MM-dd HH:mm:ss")))
                .Replace("@end", _databaseHelpers.QuotedArg(endDate.ToString("yyyy-MM-dd HH:mm:ss")))
                .Replace("@userid", _heliumUser.Id.ToString());

            using (IConnection conn = _rb.GetConnection())
            {
                using (DbDataReader dataReader = _rb.ExecuteReader(query, conn))
                {
                    while (dataReader.Read())
                    {
                        // This method has no DBNull check, so the first column must hold a
                        // convertible value.
                        DateTime date = Convert.ToDateTime(dataReader[0]);
                        int value = date.Month;

                        if (list.IndexOf(value) == -1)
                        {
                            list.Add(value);
                        }
                    }
                }
            }

            list.Sort();

            foreach (int month in list)
            {
                items.Add(month.ToString());
            }

            return items;
        }

        /// <summary>
        /// Mirrors AddedYearsMonthsDays for play history, with bounds and user id substituted into
        /// the text.
        /// </summary>
        public async Task<IEnumerable<string>> PlayedYearsMonthsDays(int year, int month)
        {
            var list = new List<DateTime>();
            var items = new List<string>();

            DateTime startDate = new DateTime(year, month, 1);
            DateTime endDate = startDate.AddMonths(1);

            string query = AlbumDataAccessSql.PlayedMonthDaysLetter()
                .Replace("@start", _databaseHelpers.QuotedArg(startDate.ToString("yyyy-MM-dd HH:mm:ss")))
                .Replace("@end", _databaseHelpers.QuotedArg(endDate.ToString("yyyy-MM-dd HH:mm:ss")))
                .Replace("@userid", _heliumUser.Id.ToString());

            using (IConnection conn = _rb.GetConnection())
            {
                using (DbDataReader dataReader = _rb.ExecuteReader(query, conn))
                {
                    while (dataReader.Read())
                    {
                        DateTime date = Convert.ToDateTime(dataReader[0]);
                        var value = new DateTime(date.Year, date.Month, date.Day);

                        if (list.IndexOf(value) == -1)
                        {
                            list.Add(value);
                            items.Add($"{date.Year:D4}-{date.Month:D2}-{date.Day:D2}");
                        }
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// A prefix search: "beat" is bound as "beat%". Any wildcard characters already in the
        /// expression pass through unchanged.
        /// </summary>
        public async Task<ICollection<int>> GetIdListBySearch(string expr)
        {
            string query = AlbumDataAccessSql.GetIdListFromSearch(UseSortOrder)
                .Replace("@userid", _heliumUser.Id.ToString());

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>()
            {
                new DatabaseParameter("@expression", expr + "%")
            };

            return _rb.GetIdListByQuery(query, dbParams);
        }

        public async Task<ICollection<int>> GetAppearancesByArtistId(int artistId)
        {
            // The artist id and user id are substituted into the text, as in
            // GetReleasesByArtistId.
            string query = AlbumDataAccessSql.Appearances()
                .Replace("@artistid", artistId.ToString())
                .Replace("@userid", _heliumUser.Id.ToString());

            return _rb.GetIdListByQuery(query);
        }

        public async Task<ICollection<int>> GetIdListByLabel(int labelId)
        {
            string query = AlbumDataAccessSql.GetIdListByLabelId();

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@labelid", labelId)
            };

            // This one awaits the async id-list helper; the other id-list methods here call the
            // synchronous one.
            return await _rb.GetIdListByQueryAsync(query, dbParams);
        }

        public async Task<IEnumerable<Album>> GetByIdListAsync(IEnumerable<int> idList)
        {
            // The ids are joined into the query text, so [4, 7, 9] becomes "4,7,9".
            // GetSimpleByIdListAsync binds each id separately instead.
            string query = AlbumDataAccessSql.GetByIdList(string.Join(",", idList))
                .Replace("@userid", _heliumUser.Id.ToString());

            return await GetAlbumsByQueryAsync(query, new List<DatabaseParameter>());
        }

        /// <summary>
        /// The rows are read into a list before the connection closes.
        /// </summary>
        public async Task<IEnumerable<Album>> GetReleasesByArtistName(string artistName)
        {
            string query = AlbumDataAccessSql.ReleasesByArtistName()
                .Replace("@userid", _heliumUser.Id.ToString());

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>()
            {
                new DatabaseParameter("@artist", artistName)
            };

            // The name is bound exactly as given, with no % appended, unlike GetIdListBySearch.
            return GetAlbumsByQuery(query, dbParams).ToList();
        }

        public async Task SetFavourite(int id, bool isFavourite)
        {
            // The flag is stored as 1 or 0, and the album mappers treat only 1 as a favourite.
            string query = AlbumDataAccessSql.SetFavourite();

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@isfavourite", isFavourite ? 1 : 0),
                new DatabaseParameter("@albumid", id),
                new DatabaseParameter("@userid", _heliumUser.Id)
            };

            await _rb.ExecuteNonQueryAsync(query, dbParams);
        }

        public async Task<ICollection<int>> GetIdListByAlbumCollection(int albumCollectionId)
        {
            string query = AlbumDataAccessSql.GetIdListByAlbumCollection();

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@collectionid", albumCollectionId)
            };

            return await _rb.GetIdListByQueryAsync(query, dbParams);
        }

        /// <summary>
        /// Averages the ratings of the album's rated tracks, snaps the average with
        /// RatingHelper.GetClosestRating, and stores it for the current user. Tracks rated 0 are
        /// left out of the count and add nothing to the sum. Integer division truncates: ratings
        /// 80, 60 and 0 give 140 / 2 = 70.
        /// </summary>
        public async Task<int> UpdateAlbumRating(int albumId)
        {
            List<Models.Entities.Track> trackList = _trackRepository.GetByAlbum(albumId).ToList();

            int numRated = trackList.Count(t => t.Rating > 0);
            int total = trackList.Sum(z => z.Rating);
            total = numRated > 0 ? total / numRated : 0;

            // The average is cast to byte before snapping; the snapped value is what gets stored
            // and returned.
            total = RatingHelper.GetClosestRating((byte)total);

            string query = AlbumDataAccessSql.UpdateAlbumRating();

            // A result of 0 (no rated tracks, or a snapped 0) is stored as NULL, which clears the
            // rating, and 0 is returned.
            List<DatabaseParameter> dbParams = new List<DatabaseParameter>
            {
                new DatabaseParameter("@rating", total > 0 ? total : DBNull.Value),
                new DatabaseParameter("@albumid", albumId),
                new DatabaseParameter("@userid", _heliumUser.Id)
            };

            // The write is synchronous even though the method signature is async.
            _rb.ExecuteNonQuery(query, dbParams);

            return total;
        }

        /// <summary>
        /// Reads every album-to-artist link row into a list before the connection closes. A null
        /// reader gives an empty list.
        /// </summary>
        public async Task<IEnumerable<MultipleAlbumArtist>> GetMultipleAlbumArtists()
        {
            string query = AlbumDataAccessSql.MultipleArtists();

            using (IConnection conn = _rb.GetConnection())
            {
                DbDataReader dataReader = await _rb.ExecuteReaderAsync(query, conn);

                List<MultipleAlbumArtist> maaList = new List<MultipleAlbumArtist>();
                if (dataReader != null)
                {
                    try
                    {
                        while (await dataReader.ReadAsync())
                        {
                            var item = new MultipleAlbumArtist();

                            // Ordinals are looked up by name on every row, so the column order in
                            // the query does not matter.
                            int artistIdIndex = dataReader.GetOrdinal("Artist_ID");
                            int albumIdIndex = dataReader.GetOrdinal("Album_ID");
                            int artistNameIndex = dataReader.GetOrdinal("ArtistName");
                            int commandIndex = dataReader.GetOrdinal("Command");
                            int orderIndex = dataReader.GetOrdinal("OrderNumber");

                            item.AlbumId = _rb.GetDbInteger(dataReader, albumIdIndex, 0);
                            item.ArtistId = _rb.GetDbInteger(dataReader, artistIdIndex, 0);
                            item.Name = _rb.GetDbString(dataReader, artistNameIndex, "");
                            item.Order = _rb.GetDbInteger(dataReader, orderIndex, 0);

                            string function = _rb.GetDbString(dataReader, commandIndex, "");

                            // mainly ,
                            if (string.IsNullOrEmpty(function))
                            {
                                // Only the connector is filled in. A row with Order 1 and no
                                // Command gets ",", while Order 0 with no Command keeps "".
                                if (item.Order > 0)
                                {
                                    function = ",";
                                }
                            }

                            item.Function = function;

                            maaList.Add(item);
                        }
                    }
                    finally
                    {
                        await dataReader.CloseAsync();
                    }
                }

                return maaList;
            }
        }

        /// <summary>
        /// Genre id and user id are substituted into the text. GetInt32 is called directly, so a
        /// null id in a row throws instead of defaulting.
        /// </summary>
        private IEnumerable<int> ReadByGenre(int id)
        {
            string query = AlbumDataAccessSql.AlbumsFromGenre()
                .Replace("@genreid", id.ToString())
                .Replace("@userid", _heliumUser.Id.ToString());

            using (IConnection conn = _rb.GetConnection())
            {
                DbDataReader dataReader = _rb.ExecuteReader(query, conn);
                if (dataReader != null)
                {
                    try
                    {
                        while (dataReader.Read())
                        {
                            yield return dataReader.GetInt32(ORDINAL_INDEX_0);
                        }
                    }
                    finally
                    {
                        dataReader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// The year is bound as a parameter, and no user id is applied.
        /// </summary>
        private IEnumerable<int> ReadByYear(int year)
        {
            string query = AlbumDataAccessSql.AlbumsFromYear();

            List<DatabaseParameter> dbParams = new List<DatabaseParameter>();
            dbParams.Add(new DatabaseParameter("@year", year));

            using (IConnection conn = _rb.GetConnection())
            {
                DbDataReader dataReader = _rb.ExecuteReaderWithParams(query, conn, dbParams);
                if (dataReader != null)
                {
                    try
                    {
                        while (dataReader.Read())
                        {
                            yield return dataReader.GetInt32(ORDINAL_INDEX_0);
                        }
                    }
                    finally
                    {
                        dataReader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// This streaming mapper and GetAlbumsByQueryAsync must map columns the same way. Every
        /// query passed in must return all eleven named columns, or GetOrdinal throws.
        /// </summary>
        private IEnumerable<Album> GetAlbumsByQuery(string query, List<DatabaseParameter> dbParams)
        {
            // The connection, and the reader inside it, are released when enumeration finishes or
            // when a foreach disposes the enumerator, which runs the finally.
            using (IConnection conn = _rb.GetConnection())
            {
                DbDataReader dataReader = _rb.ExecuteReaderWithParams(query, conn, dbParams);
                if (dataReader != null)
                {
                    try
                    {
                        while (dataReader.Read())
                        {
                            var item = new Album();

                            int albumIdIndex = dataReader.GetOrdinal("Album_ID");
                            int albumNameIndex = dataReader.GetOrdinal("AlbumName");
                            int albumSubtitleIndex = dataReader.GetOrdinal("AlbumSubtitle");
                            int albumArtistIndex = dataReader.GetOrdinal("AlbumArtist");
                            int albumPicturePathIndex = dataReader.GetOrdinal("AlbumPicturePath");
                            int isFavouriteIndex = dataReader.GetOrdinal("isfavourite");
                            int ratingIndex = dataReader.GetOrdinal("Rating");
                            int releaseTypeIndex = dataReader.GetOrdinal("Releasetype");
                            int releaseYearIndex = dataReader.GetOrdinal("ReleaseYear");
                            int addedDateIndex = dataReader.GetOrdinal("AddedDate");

                            item.Id = _rb.GetDbInteger(dataReader, albumIdIndex, 0);
                            // Null names fall back to the placeholder strings, so Title and
                            // AlbumArtist are never null.
                            item.Title = _rb.GetDbString(dataReader, albumNameIndex, "[Untitled Album]");
                            item.Subtitle = _rb.GetDbString(dataReader, albumSubtitleIndex, "");
                            item.AlbumArtist = _rb.GetDbString(dataReader, albumArtistIndex, "[Untitled Artist]");
                            item.AlbumPicturePath = _rb.GetDbString(dataReader, albumPicturePathIndex, "");
                            // Only exactly 1 counts as a favourite; 0, NULL and any other value
                            // read as false.
                            item.IsFavourite = _rb.GetDbInteger(dataReader, isFavouriteIndex, 0) == 1;
                            // A NULL rating becomes 0, the same value UpdateAlbumRating returns
                            // when it stores NULL.
                            item.Rating = dataReader.IsDBNull(ratingIndex) ? (byte)0 : dataReader.GetByte(ratingIndex);
                            // A NULL release type becomes enum value 0. Otherwise the stored byte
                            // goes through ReleaseTypeHelper.GetById before the cast.
                            item.ReleaseType = dataReader.IsDBNull(releaseTypeIndex) ? 0 : (ReleaseType)Models.V4.Types.ReleaseTypeHelper.GetById(dataReader.GetByte(releaseTypeIndex));
                            item.ReleaseYear = _rb.GetDbInteger(dataReader, releaseYearIndex, 0);
                            item.AddedDate = _rb.GetDbDateTime(dataReader, addedDateIndex);
                            // TotalItems is resolved by name inline, so the query must return it
                            // as well.
                            item.TotalItems = _rb.GetDbInteger(dataReader, dataReader.GetOrdinal("TotalItems"), 0);

                            yield return item;
                        }
                    }
                    finally
                    {
                        dataReader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Buffers every mapped row into a list inside the using, so the returned list outlives the
        /// connection. The column handling must match GetAlbumsByQuery line for line.
        /// </summary>
        private async Task<IEnumerable<Album>> GetAlbumsByQueryAsync(string query, List<DatabaseParameter> dbParams)
        {
            using (IConnection conn = _rb.GetConnection())
            {
                DbDataReader dataReader = await _rb.ExecuteReaderAsync(query, conn, dbParams);

                var result = new List<Album>();

                // A null reader yields an empty list, not an exception.
                if (dataReader != null)
                {
                    try
                    {
                        while (await dataReader.ReadAsync())
                        {
                            var item = new Album();

                            int albumIdIndex = dataReader.GetOrdinal("Album_ID");
                            int albumNameIndex = dataReader.GetOrdinal("AlbumName");
                            int albumSubtitleIndex = dataReader.GetOrdinal("AlbumSubtitle");
                            int albumArtistIndex = dataReader.GetOrdinal("AlbumArtist");
                            int albumPicturePathIndex = dataReader.GetOrdinal("AlbumPicturePath");
                            int isFavouriteIndex = dataReader.GetOrdinal("isfavourite");
                            int ratingIndex = dataReader.GetOrdinal("Rating");
                            int releaseTypeIndex = dataReader.GetOrdinal("Releasetype");
                            int releaseYearIndex = dataReader.GetOrdinal("ReleaseYear");
                            int addedDateIndex = dataReader.GetOrdinal("AddedDate");

                            item.Id = _rb.GetDbInteger(dataReader, albumIdIndex, 0);
                            item.Title = _rb.GetDbString(dataReader, albumNameIndex, "[Untitled Album]");
                            item.Subtitle = _rb.GetDbString(dataReader, albumSubtitleIndex, "");
                            item.AlbumArtist = _rb.GetDbString(dataReader, albumArtistIndex, "[Untitled Artist]");
                            item.AlbumPicturePath = _rb.GetDbString(dataReader, albumPicturePathIndex, "");
                            item.IsFavourite = _rb.GetDbInteger(dataReader, isFavouriteIndex, 0) == 1;
                            item.Rating = dataReader.IsDBNull(ratingIndex) ? (byte)0 : dataReader.GetByte(ratingIndex);
                            item.ReleaseType = dataReader.IsDBNull(releaseTypeIndex) ? 0 : (ReleaseType)Models.V4.Types.ReleaseTypeHelper.GetById(dataReader.GetByte(releaseTypeIndex));
                            item.ReleaseYear = _rb.GetDbInteger(dataReader, releaseYearIndex, 0);
                            item.AddedDate = _rb.GetDbDateTime(dataReader, addedDateIndex);
                            item.TotalItems = _rb.GetDbInteger(dataReader, dataReader.GetOrdinal("TotalItems"), 0);

                            result.Add(item);
                        }
                    }
                    finally
                    {
                        await dataReader.CloseAsync();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// ToList runs the iterator to completion before Task.FromResult wraps it, so the reader
        /// and connection are closed by the time the caller sees the task.
        /// </summary>
        public Task<IEnumerable<ReleaseType>> GetReleaseTypes()
        {
            return Task.FromResult<IEnumerable<ReleaseType>>(ReadReleaseTypes().ToList());
        }

        /// <summary>
        /// Same materialise-then-wrap pattern; a null reader gives an empty list.
        /// </summary>
        public Task<IEnumerable<int>> GetReleaseYears()
        {
            return Task.FromResult<IEnumerable<int>>(ReadReleaseYears().ToList());
        }

        /// <summary>
        /// Materialises the distinct added years, in the same unsorted HashSet order.
        /// </summary>
        public Task<IEnumerable<string>> AddedYears()
        {
            return Task.FromResult<IEnumerable<string>>(ReadAddedYears().ToList());
        }

        /// <summary>
        /// Materialises the distinct played years for the current user.
        /// </summary>
        public Task<IEnumerable<string>> PlayedYears()
        {
            return Task.FromResult<IEnumerable<string>>(ReadPlayedYears().ToList());
        }

        /// <summary>
        /// Every genre row is read while the connection is open; the task is already complete when
        /// returned.
        /// </summary>
        public Task<IEnumerable<int>> GetByGenre(int id)
        {
            return Task.FromResult<IEnumerable<int>>(ReadByGenre(id).ToList());
        }

        /// <summary>
        /// Same pattern for the release-year lookup.
        /// </summary>
        public Task<IEnumerable<int>> GetByYear(int year)
        {
            return Task.FromResult<IEnumerable<int>>(ReadByYear(year).ToList());
        }

        public async Task<string> GetAlbumReview(int albumId)
        {
            // Convert.ToString turns a null or DBNull scalar into an empty string, so the caller
            // always gets a non-null review.
            return Convert.ToString(_rb.ExecuteScalarWithParams(AlbumDataAccessSql.GetAlbumReview(), [new DatabaseParameter("@albumid", albumId)])) ?? string.Empty;
        }

        public async Task<IEnumerable<int>> GetBySeries(string series)
        {
            // The series text is bound exactly, with no wildcard.
            return _rb.GetIdListByQuery(AlbumDataAccessSql.GetIdListBySeries(), [new DatabaseParameter("@series", series)]);
        }

        public async Task<IEnumerable<int>> GetByReleaseType(int releaseType)
        {
            // The release type is bound as an int, not through the ReleaseType enum.
            return _rb.GetIdListByQuery(AlbumDataAccessSql.GetIdListByReleaseType(), [new DatabaseParameter("@releasetype", releaseType)]);
        }

        public Task<ICollection<int>> GetAlbumsByAddedYear(int year)
        {
            // Year Y covers Y-01-01 up to, but not including, (Y+1)-01-01.
            var start = new DateTime(year, 1, 1);
            return GetByRange(AlbumDataAccessSql.GetIdListByAddedRange(), start, start.AddYears(1));
        }

        public Task<ICollection<int>> GetAlbumsByAddedYearMonth(int year, int month)
        {
            // AddMonths(1) carries month 12 into January of the next year, so the exclusive end is
            // always the next month's first day.
            var start = new DateTime(year, month, 1);
            return GetByRange(AlbumDataAccessSql.GetIdListByAddedRange(), start, start.AddMonths(1));
        }

        /// <summary>
        /// Albums with a track the current user played in the year, in the order first played.
        /// </summary>
        public Task<ICollection<int>> GetAlbumsByPlayedYear(int year)
        {
            var start = new DateTime(year, 1, 1);
            return GetByRange(AlbumDataAccessSql.GetIdListByPlayedRange(), start, start.AddYears(1));
        }

        public Task<ICollection<int>> GetAlbumsByPlayedYearMonth(int year, int month)
        {
            // Same month window as GetAlbumsByAddedYearMonth, but over the current user's play
            // history.
            var start = new DateTime(year, month, 1);
            return GetByRange(AlbumDataAccessSql.GetIdListByPlayedRange(), start, start.AddMonths(1));
        }

        /// <summary>
        /// From the start (inclusive) to the end (exclusive).
        /// </summary>
        private async Task<ICollection<int>> GetByRange(string query, DateTime start, DateTime end)
        {
            // The user id and both bounds are bound as typed parameters, unlike the Played*Months
            // methods, which write quoted text into the query. The method has no await and returns
            // a completed task.
            return _rb.GetIdListByQuery(query,
            [
                new DatabaseParameter("@userid", _heliumUser.Id),
                new DatabaseParameter("@startdate", start),
                new DatabaseParameter("@enddate", end)
            ]);
        }

        public async Task<ICollection<int>> GetAlbumsByArtistLetter(string letter)
        {
            // Unlike GetIdListByLetter, the "@" and "0-9" tokens are not special-cased here, and
            // no user id is applied.
            return _rb.GetIdListByQuery(AlbumDataAccessSql.GetIdListByArtistLetter(), [new DatabaseParameter("@letter", letter + "%")]);
        }

        /// <summary>
        /// The album title's first letter, the same index GetIdListByLetter serves.
        /// </summary>
        public Task<ICollection<int>> GetAlbumsByTitleLetter(string letter)
        {
            // Delegates directly, so title-letter results match the GetLetters tokens exactly.
            return GetIdListByLetter(letter);
        }

        /// <summary>
        /// Albums with a track of the whole temperature (stored values from t up to t + 1).
        /// </summary>
        public async Task<ICollection<int>> GetAlbumsByTemperature(int temperature)
        {
            // Temperature 3 binds @from 3 and @to 4.
            return _rb.GetIdListByQuery(AlbumDataAccessSql.GetIdListByTemperature(),
                [new DatabaseParameter("@from", temperature), new DatabaseParameter("@to", temperature + 1)]);
        }

        /// <summary>
        /// The album rows themselves are already the light form (no tracks); no ids give no albums.
        /// They are read without a user, so an album the user has no rating row for is still found.
        /// </summary>
        public async Task<IEnumerable<Album>> GetSimpleByIdListAsync(IEnumerable<int> idList)
        {
            var ids = idList.ToList();
            if (ids.Count == 0)
                return new List<Album>();
            // Each id gets its own parameter, named by position, so [12, 40] fills the IN list
            // with "@id0,@id1", bound to 12 and 40.
            var dbParams = ids.Select((id, i) => new DatabaseParameter("@id" + i, id)).ToList();
            // The SQL selects NULL for isfavourite and Rating, so the mapper yields IsFavourite
            // false and Rating 0 for every album returned here.
            return await GetAlbumsByQueryAsync(string.Format(SIMPLE_BY_ID_LIST_SQL, string.Join(",", dbParams.Select(p => p.Key))), dbParams);
        }
    }
}
