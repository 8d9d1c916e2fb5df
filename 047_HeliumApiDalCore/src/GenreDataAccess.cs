/*
 * Reads genres from the database through IDataAccessBase. GetAll maps each row to a Genre,
 * GetLetters reduces that list to distinct upper-case initials, and GetGenreBreakdownByAlbumIds
 * counts tracks per genre for a set of album ids. Every read opens its own connection and reader
 * and disposes both before returning. No state is shared between calls except the injected helper.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Dal.Core.V4.sql;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces.Data;

namespace Helium.Api.Dal.Core
{
    /// <summary>
    /// Genres that have tracks, their first letters, and how the tracks of a set of albums spread
    /// over genres.
    /// </summary>
    public class GenreDataAccess : IGenreDataAccess
    {
        /// <summary>
        /// The {0} slot receives only generated parameter names, never album ids, so only the
        /// number of placeholders changes from call to call. Genres with an empty name are dropped,
        /// and the genre with the most tracks comes first.
        /// </summary>
        private const string GENRE_BREAKDOWN_BY_ALBUM_IDS =
            "SELECT tblGenres.GenreName, COUNT(tblGenre_x_Detail.Detail_ID) FROM tblGenres " +
            "INNER JOIN tblGenre_x_Detail ON tblGenre_x_Detail.Genre_ID = tblGenres.Genre_ID " +
            "INNER JOIN tblDetail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID " +
            "WHERE tblGenres.GenreName <> '' AND tblDetail.Album_ID IN ({0}) " +
            "GROUP BY tblGenres.GenreName ORDER BY COUNT(tblGenre_x_Detail.Detail_ID) DESC";

        private readonly IDataAccessBase _dataAccessBase;

        public GenreDataAccess(IDataAccessBase dataAccessBase)
        {
            _dataAccessBase = dataAccessBase;
        }

        public IEnumerable<Genre> GetAll()
        {
            var genres = new List<Genre>();
            using (var connection = _dataAccessBase.GetConnection())
            using (DbDataReader reader = _dataAccessBase.ExecuteReader(GenreDataAccessSql.GetAll(), connection))
            {
                while (reader.Read())
                {
                    genres.Add(new Genre
                    {
                        Id = _dataAccessBase.GetDbInteger(reader, 0),
                        Name = _dataAccessBase.GetDbString(reader, 1),
                        NumberOfTracks = _dataAccessBase.GetDbInteger(reader, 2)
                    });
                }
            }

            return genres;
        }

        /// <summary>
        /// The upper-cased first letters of the genre names, in name order.
        /// </summary>
        public IEnumerable<string> GetLetters()
        {
            // Distinct keeps the first occurrence of each letter, so the letters follow the row
            // order that GetAll returns.
            return GetAll().Select(g => g.Name.Substring(0, 1).ToUpperInvariant()).Distinct().ToList();
        }

        public IEnumerable<GenreCount> GetGenreBreakdownByAlbumIds(IEnumerable<int> albumIds)
        {
            // The input is materialised once, so it is counted and then enumerated again without
            // running the caller's sequence twice.
            var ids = albumIds.ToList();
            var counts = new List<GenreCount>();
            // An empty list returns at once, because an empty IN () list is not valid SQL.
            if (ids.Count == 0)
                return counts;

            // For ids [12, 40] this builds @album0 = 12 and @album1 = 40, and the query gets IN
            // (@album0, @album1).
            var dbParameters = ids.Select((id, i) => new DatabaseParameter("@album" + i, id)).ToList();
            string query = string.Format(GENRE_BREAKDOWN_BY_ALBUM_IDS, string.Join(", ", dbParameters.Select(p => p.Key)));
            using (var connection = _dataAccessBase.GetConnection())
            using (DbDataReader reader = _dataAccessBase.ExecuteReader(query, dbParameters, connection))
            {
                while (reader.Read())
                {
                    // Column 0 is the genre name and column 1 its track count, matching the SELECT
                    // order of the constant above.
                    counts.Add(new GenreCount
                    {
                        GenreName = _dataAccessBase.GetDbString(reader, 0),
                        Count = _dataAccessBase.GetDbInteger(reader, 1)
                    });
                }
            }

            return counts;
        }
    }
}
