/*
 * Reads and writes artist records in a music library database on behalf of the current user:
 * artist lists, alphabetical letter indexes, id lists by letter, genre, country or relation, full
 * details with discography and appearances, and the user's rating, favourite and edited fields.
 * The older members build SQL text from templates, formatting in the user id and filter
 * expressions. The newer members pass named DatabaseParameter values to ArtistDataAccessSql
 * statements. Connections, readers and execution come from IRepositoryBase, and GetArtistsByQuery
 * is the shared mapper that turns any query selecting the artist columns into Artist objects.
 * Several methods choose SQLite or non-SQLite SQL from ConnectionData.DatabaseType. The iterator
 * methods run their query only when the caller enumerates the result.
 */
#nullable disable
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.V4.sql;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.ViewModels;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Helpers;
using MySqlConnector;
using Streamer.Models.Api;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Helium.Api.Dal.Core.V4;

/// <summary>
/// Keeps no state besides the three injected services, so every call opens and disposes its own
/// connection or connections.
/// </summary>
public class ArtistDataAccess : IArtistDataAccess
{
    #region Fields

    /// <summary>
    /// Supplies connections, readers, scalar and non-query execution, column readers and the
    /// DatabaseType that selects SQLite or non-SQLite SQL.
    /// </summary>
    private readonly IRepositoryBase _repositoryBase;
    /// <summary>
    /// Id is formatted or bound into every per-user rating filter, and IsAuthenticated decides
    /// whether GetSimpleByIdList reads ratings at all.
    /// </summary>
    private readonly IHeliumUser _heliumUser;
    /// <summary>
    /// Provides the quoting used before names enter SQL text, and the null-tolerant typed column
    /// reads used in GetDetails and the relation reader.
    /// </summary>
    private readonly IDatabaseHelpers _databaseHelpers;

    #endregion

    #region Constructor

    /// <summary>
    /// Stores the services as given, with no null checks, so a missing service fails only when a
    /// method first uses it.
    /// </summary>
    public ArtistDataAccess(IRepositoryBase repositoryBase, IHeliumUser heliumUser, IDatabaseHelpers databaseHelpers)
    {
        _repositoryBase = repositoryBase;
        _heliumUser = heliumUser;
        _databaseHelpers = databaseHelpers;
    }

    #endregion

    #region Private Constants

    /// <summary>
    /// Holds letter-index and lookup SQL. Each letter query comes in four variants: SQLite uses
    /// substr(x, 1, 1) and the others use Left(x, 1), and the _SO ones group on ArtistSortOrder
    /// rather than the name. GetLetters and GetAlbumArtistLetters choose among them.
    /// </summary>
    internal class SqlConstants
    {
        #region Public Constants

        /// <summary>
        /// The inner join on tblDetail keeps only albums with at least one detail row, and GROUP BY
        /// returns one row per distinct first character, sorted.
        /// </summary>
        public const string SQL_ALBARTISTLETTER_SQLITE_SO = "SELECT substr(tblAlbums.ArtistSortOrder, 1, 1) FROM tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE TotalItems > 0 GROUP BY substr(tblAlbums.ArtistSortOrder, 1, 1) ORDER BY substr(tblAlbums.ArtistSortOrder, 1, 1)";
        public const string SQL_ALBARTISTLETTER_SO = "SELECT Left(tblAlbums.ArtistSortOrder, 1) FROM tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE TotalItems > 0 GROUP BY Left(tblAlbums.ArtistSortOrder, 1) ORDER BY Left(tblAlbums.ArtistSortOrder, 1)";
        public const string SQL_ALBARTISTLETTER_SQLITE = "SELECT substr(tblAlbums.AlbumArtist, 1, 1) FROM tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE TotalItems > 0 GROUP BY substr(tblAlbums.AlbumArtist, 1, 1) ORDER BY substr(tblAlbums.AlbumArtist, 1, 1)";
        public const string SQL_ALBARTISTLETTER = "SELECT Left(tblAlbums.AlbumArtist, 1) FROM tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE TotalItems > 0 GROUP BY Left(tblAlbums.AlbumArtist, 1) ORDER BY Left(tblAlbums.AlbumArtist, 1)";
        /// <summary>
        /// {0} takes a filter expression such as the IN, NOT IN or LIKE fragments built in
        /// GetAlbumArtistsIdListByLetter. DISTINCT applies to the pair of sort order and name, so
        /// one name can appear on several rows.
        /// </summary>
        public const string SQL_ALPHA_LETTER_AA = "SELECT DISTINCT tblAlbums.ArtistSortOrder, tblAlbums.AlbumArtist FROM tblAlbums WHERE (tblAlbums.AlbumArtist IS NOT NULL) AND ({0})  ORDER BY tblAlbums.AlbumArtist;";
        public const string SQL_ALPHA_LETTER_SO_AA = "SELECT DISTINCT tblAlbums.ArtistSortOrder, tblAlbums.AlbumArtist FROM tblAlbums WHERE (tblAlbums.ArtistSortOrder IS NOT NULL) AND ({0})  ORDER BY tblAlbums.ArtistSortOrder;";
        /// <summary>
        /// {0} must already be a quoted string literal. Rows with an empty name are excluded even
        /// when the argument is empty.
        /// </summary>
        public const string SQL_GET_ARTIST_INFO = "SELECT DISTINCT tblArtists.Artist_ID, tblArtists.ArtistName FROM tblArtists WHERE (tblArtists.ArtistName <> '') AND (tblArtists.ArtistName = {0})";
        /// <summary>
        /// {0} is the artist id and {1} the user id. The two columns come back in the order rating,
        /// isfavourite, which is the reverse of SQL_GET_ARTIST_IS_FAVOURITE.
        /// </summary>
        public const string SQL_GET_ARTIST_RATING = "SELECT rating, isfavourite FROM tblArtistRating WHERE artist_id={0} AND user_id={1}";
        public const string SQL_ARTISTLETTER = "SELECT Left(ArtistName, 1) FROM tblArtists WHERE TotalItems > 0 GROUP BY Left(ArtistName, 1) ORDER BY Left(ArtistName, 1) ";
        public const string SQL_ARTISTLETTER_SO = "SELECT Left(tblArtists.ArtistSortOrder, 1) FROM tblArtists WHERE TotalItems > 0 GROUP BY Left(tblArtists.ArtistSortOrder, 1) ORDER BY Left(tblArtists.ArtistSortOrder, 1) ";
        public const string SQL_ARTISTLETTER_SQLITE = "SELECT substr(ArtistName, 1, 1) FROM tblArtists WHERE TotalItems > 0 GROUP BY substr(ArtistName, 1, 1) ORDER BY substr(ArtistName, 1, 1) ";
        public const string SQL_ARTISTLETTER_SQLITE_SO = "SELECT substr(tblArtists.ArtistSortOrder, 1, 1) FROM tblArtists WHERE TotalItems > 0 GROUP BY substr(tblArtists.ArtistSortOrder, 1, 1) ORDER BY substr(tblArtists.ArtistSortOrder, 1, 1) ";
        /// <summary>
        /// {0} is the user id and {1} a complete filter expression. The inner joins drop artists
        /// with no detail link or no rating row for that user. Without DISTINCT, an artist id
        /// repeats once per matching detail row.
        /// </summary>
        public const string SQL_ALPHA_LETTER = "SELECT tblArtists.Artist_ID FROM ((tblArtists LEFT JOIN tblCountries ON tblArtists.Country_ID = tblCountries.Country_ID) INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID  WHERE (tblArtists.TotalItems > 0) AND (tblArtists.ArtistName <> '') AND (tblArtistRating.User_ID = {0}) AND {1} ";
        public const string SQL_ALPHA_LETTER_SO = "SELECT tblArtists.Artist_ID FROM ((tblArtists LEFT JOIN tblCountries ON tblArtists.Country_ID = tblCountries.Country_ID) INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID  WHERE (tblArtists.TotalItems > 0) AND (tblArtists.ArtistSortOrder <> '') AND (tblArtistRating.User_ID = {0}) AND {1} ";
        /// <summary>
        /// The RIGHT JOIN keeps every matching artist row, with CountryName NULL when the artist
        /// has no country.
        /// </summary>
        public const string DB_GET_ARTIST_INFO_BY_ARTIST_ID_EX = "SELECT tblCountries.CountryName, tblArtists.formed, tblArtists.disbanded, tblArtists.formeddate, tblArtists.disbandeddate, tblArtists.biography, tblArtists.ArtistUrl, tblArtists.BornName, tblArtists.IsArtist, tblArtists.ArtistSortorder, tblArtists.TotalItems, tblArtists.ArtistPicturePath FROM tblCountries RIGHT JOIN tblArtists ON tblCountries.Country_ID = tblArtists.Country_ID WHERE (tblArtists.artist_id={0});";
        /// <summary>
        /// Expresses the same outer join as the line above as a LEFT JOIN with the tables swapped,
        /// for SQLite.
        /// </summary>
        public const string DB_GET_ARTIST_INFO_BY_ARTIST_ID_EX_SQLITE = "SELECT tblCountries.CountryName, tblArtists.formed, tblArtists.disbanded, tblArtists.formeddate, tblArtists.disbandeddate, tblArtists.biography, tblArtists.ArtistUrl, tblArtists.BornName, tblArtists.IsArtist, tblArtists.ArtistSortorder, tblArtists.TotalItems, tblArtists.ArtistPicturePath FROM tblArtists LEFT JOIN tblCountries ON tblCountries.Country_ID = tblArtists.Country_ID WHERE (tblArtists.artist_id={0});";
        public const string SQL_GET_ARTIST_IS_FAVOURITE = "SELECT isfavourite, rating FROM tblArtistRating WHERE artist_id={0} AND user_id={1}";
        /// <summary>
        /// {0} is the quoted album artist name and {1} the user id. Albums are matched on the
        /// AlbumArtist text, and the results are ordered by release type and then newest year
        /// first.
        /// </summary>
        public const string SQL_GET_DISCOGRAPHY = "SELECT tblAlbums.Album_ID, tblAlbums.Albumname, tblAlbums.ReleaseYear, tblAlbums.TotalItems, tblAlbumRating.Rating, tblAlbums.Releasetype, tblAlbums.Totallength, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbumRating.isfavourite FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE (AlbumArtist = {0}) AND (tblAlbumRating.User_ID={1}) ORDER BY tblAlbums.Releasetype, tblAlbums.ReleaseYear DESC";
        /// <summary>
        /// Returns albums holding tracks credited to artist id {0} whose album artist is someone
        /// else. DISTINCT collapses several credited tracks on one album into a single row.
        /// </summary>
        public const string SQL_GET_APPERENCES = "SELECT DISTINCT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.ReleaseYear, tblAlbums.TotalItems, tblAlbumRating.rating, tblAlbums.Releasetype, tblAlbums.TotalLength, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbumRating.isfavourite FROM (tblAlbums INNER JOIN (tblDetail INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE tblAlbums.AlbumArtist <> tblArtist_x_Detail.artist AND tblArtist_x_Detail.Artist_ID = {0} AND tblAlbumRating.User_ID={1} ORDER BY ReleaseYear DESC ";

        #endregion
    }

    #endregion

    #region Private Constants

    /// <summary>
    /// Parenthesised, comma-separated character lists. GetByLetter and
    /// GetAlbumArtistsIdListByLetter inline the same literals and turn them into quoted SQL lists.
    /// </summary>
    public static class CommonSqlConstants
    {
        #region Public Constants

        public const string SQL_ONLY_NUMBERS = "(0,1,2,3,4,5,6,7,8,9) ";
        public const string SQL_NON_ALPHA = "(0,1,2,3,4,5,6,7,8,9,a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z)";

        #endregion
    }

    #endregion

    #region Sql Statements

    /// <summary>
    /// {0} is the user id and appears twice: in the rating join condition and in the WHERE. {1} is
    /// either empty or extra predicate text that starts with " AND". Because the user test sits in
    /// the LEFT JOIN's ON clause, artists with no rating row for the user are still returned, with
    /// NULL Rating and isfavourite. The selected column names are those GetArtistsByQuery looks up
    /// by name.
    /// </summary>
    private readonly string BASE_SQL = @"SELECT DISTINCT 
            tblArtists.Artist_ID,      tblArtists.ArtistName,  tblArtists.ArtistSortorder,     tblArtists.Formed,          tblArtists.Disbanded,           tblArtists.FormedDate, 
            tblArtists.DisbandedDate,  tblArtists.ArtistURL,   tblArtists.BornName,            tblArtists.IsArtist,        tblArtists.HasBiography, 
            tblArtists.TotalItems,     tblArtistRating.Rating, tblArtistRating.isfavourite,    tblCountries.CountryName,   tblArtists.ArtistPicturePath FROM 
            tblArtists LEFT JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID AND tblArtistRating.User_ID={0} 
            LEFT JOIN tblCountries ON tblArtists.Country_ID = tblCountries.Country_ID  WHERE 
            tblArtists.ArtistName <> '' AND
            (tblArtistRating.User_ID={0} OR tblArtistRating.User_ID IS NULL) " +
            @" {1} ORDER BY tblArtists.ArtistName ";

    /// <summary>
    /// The column list of BASE_SQL as a separate fragment, without SELECT DISTINCT.
    /// </summary>
    private const string BASE_FIELDS_SQL = @"
            tblArtists.Artist_ID,      tblArtists.ArtistName,  tblArtists.ArtistSortorder,     tblArtists.Formed,          tblArtists.Disbanded,           tblArtists.FormedDate, 
            tblArtists.DisbandedDate,  tblArtists.ArtistURL,   tblArtists.BornName,            tblArtists.IsArtist,        tblArtists.HasBiography, 
            tblArtists.TotalItems,     tblArtistRating.Rating, tblArtistRating.isfavourite,    tblCountries.CountryName,   tblArtists.ArtistPicturePath ";

    /// <summary>
    /// The FROM part of BASE_SQL without the user condition in the rating join. With it, any user
    /// filter has to come from the WHERE, for example BASE_WHERE_SQL.
    /// </summary>
    private const string BASE_FROM_SQL = @"
            tblArtists LEFT JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID 
            LEFT JOIN tblCountries ON tblArtists.Country_ID = tblCountries.Country_ID ";

    /// <summary>
    /// Like BASE_FROM_SQL but with a LEFT JOIN to tblAlbums on the album artist text matching the
    /// artist name, which yields one row per matching album.
    /// </summary>
    private const string ALBUM_ARTIST_FROM_SQL = @"tblArtists
            LEFT JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID 
            LEFT JOIN tblAlbums ON tblAlbums.AlbumArtist = tblArtists.ArtistName 
            LEFT JOIN tblCountries ON tblArtists.Country_ID = tblCountries.Country_ID ";

    /// <summary>
    /// {0} is the user id. This keeps rows for that user, or rows where the left join found no
    /// rating at all.
    /// </summary>
    private const string BASE_WHERE_SQL = @"
            tblArtists.ArtistName <> '' AND
            (tblArtistRating.User_ID={0} OR tblArtistRating.User_ID IS NULL) ";

    /// <summary>
    /// Selects every Artist_ID row of tblArtists_x_album without DISTINCT, so an id is returned
    /// once per row it has there.
    /// </summary>
    private readonly string MULTIPLE_ARTIST_ID_LIST = @"SELECT Artist_ID FROM tblArtists_x_album";

    /// <summary>
    /// The artist rows alone, without a rating, for a request that carries no signed-in user (the
    /// share page); {0} is the list of id parameters.
    /// </summary>
    private const string SIMPLE_BY_ID_LIST_SQL = @"SELECT tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.TotalItems, tblArtists.ArtistPicturePath, tblCountries.CountryName, NULL AS Rating, NULL AS isfavourite FROM tblArtists LEFT JOIN tblCountries ON tblArtists.Country_ID = tblCountries.Country_ID WHERE tblArtists.Artist_ID IN ({0})";

    /// <summary>
    /// {0} is the genre id and {1} the user id. The query starts from tblArtistRating and follows
    /// the chain artist to detail to genre. Without DISTINCT, an artist id is returned once for
    /// each joined row that matches, for example once per track in the genre.
    /// </summary>
    public const string SQL_GET_ARTIST_ID_LIST_BY_GENRE =
        @"SELECT tblArtists.artist_id FROM tblArtistRating LEFT JOIN tblartists ON tblartists.artist_id = tblartistrating.artist_id LEFT JOIN tblartist_x_detail ON tblartist_x_detail.artist_id = tblartists.artist_id LEFT JOIN tbldetail ON tbldetail.detail_id = tblartist_x_detail.detail_id LEFT JOIN tblgenre_x_detail ON tblgenre_x_detail.detail_id = tbldetail.detail_id WHERE tblgenre_x_detail.genre_id = {0} AND (tblartistrating.user_id={1} OR tblArtistRating.User_ID IS NULL)";

    /// <summary>
    /// The inner join to tblAlbums keeps only artists named as the album artist of at least one
    /// album. Grouping on every selected column collapses the one-row-per-album duplicates into one
    /// row per artist. {0} is the user id and {1} extra predicate text.
    /// </summary>
    private readonly string ALBUM_ARTIST_SQL = @"
        SELECT
            
            tblArtists.Artist_ID,      tblArtists.ArtistName,  tblArtists.ArtistSortorder,     tblArtists.Formed,          tblArtists.Disbanded,           tblArtists.FormedDate, 
            tblArtists.DisbandedDate,  tblArtists.ArtistURL,   tblArtists.BornName,            tblArtists.IsArtist,        tblArtists.HasBiography, 
            tblArtists.TotalItems,     tblArtistRating.Rating, tblArtistRating.isfavourite,    tblCountries.CountryName,   tblArtists.ArtistPicturePath 
        FROM tblArtists
            LEFT JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID AND tblArtistRating.User_ID={0} 
            INNER JOIN tblAlbums ON tblAlbums.AlbumArtist = tblArtists.ArtistName 
            LEFT JOIN tblCountries ON tblArtists.Country_ID = tblCountries.Country_ID  
        WHERE
            
            tblArtists.ArtistName <> '' AND
            (tblArtistRating.User_ID={0} OR tblArtistRating.User_ID IS NULL)  {1}
        GROUP BY
            
            tblArtists.Artist_ID,      tblArtists.ArtistName,  tblArtists.ArtistSortorder,     tblArtists.Formed,          tblArtists.Disbanded,           tblArtists.FormedDate, 
            tblArtists.DisbandedDate,  tblArtists.ArtistURL,   tblArtists.BornName,            tblArtists.IsArtist,        tblArtists.HasBiography, 
            tblArtists.TotalItems,     tblArtistRating.Rating, tblArtistRating.isfavourite,    tblCountries.CountryName,   tblArtists.ArtistPicturePath 
        ORDER BY tblArtists.ArtistName ";

    #endregion

    #region Public Methods

    /// <summary>
    /// Return a list of all artist in the database
    /// </summary>
    /// <returns></returns>
    public async Task<IEnumerable<Artist>> GetAll()
    {
        // An empty {1} leaves the WHERE with only the name and user tests. ToList runs the
        // iterator to the end, so the reader and connection are closed before the task completes.
        var sql = string.Format(BASE_SQL, _heliumUser.Id, string.Empty);
        return GetArtistsByQuery(sql).ToList();
    }

    /// <summary>
    /// Return a list of all album artist in the database
    /// </summary>
    /// <returns></returns>
    public IEnumerable<Artist> GetAlbumArtists()
    {
        // Returns the lazy iterator unchanged. The query runs only when the caller enumerates, and
        // runs again on each enumeration.
        var sql = string.Format(ALBUM_ARTIST_SQL, _heliumUser.Id, string.Empty);
        return GetArtistsByQuery(sql);
    }

    /// <summary>
    /// Return a artist by it name
    /// </summary>
    /// <param name="name">Artist Name</param>
    /// <returns></returns>
    public Artist Get(string name)
    {
        // The name goes through QuotedArg before it is placed into the SQL text, and it is matched
        // exactly against ArtistName.
        var sql = string.Format(BASE_SQL, _heliumUser.Id, string.Format(" AND tblArtists.ArtistName = {0}",
                _databaseHelpers.QuotedArg(name)));

        // Yields null when no artist has that name. Stopping after the first row disposes the
        // enumerator, which runs GetArtistsByQuery's finally and the using, closing the reader and
        // connection.
        return GetArtistsByQuery(sql).FirstOrDefault();
    }

    /// <summary>
    /// Return a list of relation types for the supplied artist id.
    /// </summary>
    /// <param name="artistId">Artist Id</param>
    /// <returns></returns>
    public IEnumerable<int> GetRelations(int artistId)
    {
        // artistId is an int, so interpolating it inserts only digits. DISTINCT gives each
        // relation kind at most once.
        var sql = @$"SELECT DISTINCT RelationType
                            FROM tblArtistRelations
                            WHERE Artist_ID = {artistId}";

        // In an iterator this using runs only at the first MoveNext, so calling the method alone
        // opens no connection.
        using (var conn = _repositoryBase.GetConnection())
        {
            // The relation kind column is read with GetByte and widened to int.
            var reader = _repositoryBase.ExecuteReader(sql, conn);
            // A null reader yields an empty sequence instead of throwing.
            if (reader != null)
            {
                try
                {
                    while (reader.Read()) yield return reader.GetByte(0);
                }
                finally
                {
                    // Runs when the loop ends or when the caller disposes the enumerator early, so
                    // a partial enumeration still closes the reader.
                    reader.Close();
                }
            }
        }
    }

    /// <summary>
    /// Returns the ids of artists related to artistId by one relation kind. The enum is written
    /// into the SQL as its integer value, and DISTINCT removes repeated pairs.
    /// </summary>
    public IEnumerable<int> GetByRelation(int artistId, HeliumRelationTypes relationType)
    {
        var sql = @$"SELECT DISTINCT RelatedArtist_ID
                            FROM tblArtistRelations
                            WHERE Artist_ID = {artistId} AND RelationType = {(int)relationType}";

        using (var conn = _repositoryBase.GetConnection())
        {
            var reader = _repositoryBase.ExecuteReader(sql, conn);
            if (reader != null)
            {
                try
                {
                    while (reader.Read()) yield return reader.GetInt32(0);
                }
                finally
                {
                    reader.Close();
                }
            }
        }
    }

    /// <summary>
    /// Add / Update the private rating for a given artist id
    /// </summary>
    /// <param name="rating">Rating</param>
    /// <param name="artistId">Artist Id</param>
    public void SetRating(int rating, int artistId)
    {
        // The statement changes only a rating row that already exists for this artist and user;
        // when there is none, it matches no rows.
        var sql = "UPDATE tblArtistRating "
                  + $"SET rating = {rating} "
                  + $"WHERE Artist_ID = {artistId} AND User_ID = {_heliumUser.Id} ";

        // The scalar result of the UPDATE is discarded.
        _repositoryBase.ExecuteScalar(sql);
    }

    /// <summary>
    /// Return a list of artist id's for the supplied genre id.
    /// </summary>
    /// <param name="genreId">Genre Id</param>
    /// <returns></returns>
    public IEnumerable<int> GetByGenre(int genreId)
    {
        // The genre id fills {0} and the current user's id fills {1}. See
        // SQL_GET_ARTIST_ID_LIST_BY_GENRE for why ids can repeat.
        var sql = string.Format(SQL_GET_ARTIST_ID_LIST_BY_GENRE, genreId, _heliumUser.Id);

        using (var conn = _repositoryBase.GetConnection())
        {
            var reader = _repositoryBase.ExecuteReader(sql, conn);
            if (reader != null)
            {
                try
                {
                    while (reader.Read()) yield return reader.GetInt32(0);
                }
                finally
                {
                    reader.Close();
                }
            }
        }
    }

    /// <summary>
    /// Get all artist id's that have multiple album artists
    /// </summary>
    /// <returns></returns>
    public IEnumerable<int> GetAllMultipleAlbumArtists()
    {
        // Returns the ids straight from MULTIPLE_ARTIST_ID_LIST, one per table row, lazily like
        // the other iterators.
        string sql = MULTIPLE_ARTIST_ID_LIST;

        using (var conn = _repositoryBase.GetConnection())
        {
            var reader = _repositoryBase.ExecuteReader(sql, conn);
            if (reader != null)
            {
                try
                {
                    while (reader.Read()) yield return reader.GetInt32(0);
                }
                finally
                {
                    reader.Close();
                }
            }
        }
    }

    /// <summary>
    /// Get Artist letters
    /// </summary>
    /// <returns></returns>
    public IEnumerable<string> GetLetters()
    {
        // Fixed at 1, so the sort-order queries are the ones taken.
        const int nUseArtistSortOrder = 1;

        // Digits and other non-letters are not listed one by one. Each only sets a flag that adds
        // a single bucket token at the end.
        var numericFound = false;
        var nonAlphaFound = false;

        var lst = new List<string>();

        var sql = string.Empty;

        if (nUseArtistSortOrder != 0)
        {
            // SQLite takes the first character with substr, and the other database types with
            // Left.
            if (_repositoryBase.ConnectionData.DatabaseType == DatabaseTypes.SQLite)
                sql = SqlConstants.SQL_ARTISTLETTER_SQLITE_SO;
            else
                sql = SqlConstants.SQL_ARTISTLETTER_SO;
        }
        else
        {
            if (_repositoryBase.ConnectionData.DatabaseType == DatabaseTypes.SQLite)
                sql = SqlConstants.SQL_ARTISTLETTER_SQLITE;
            else
                sql = SqlConstants.SQL_ARTISTLETTER;
        }

        using (var conn = _repositoryBase.GetConnection())
        {
            // Unlike the iterator methods, this reader is used without a null check.
            using (var reader = _repositoryBase.ExecuteReader(sql, conn))
            {
                while (reader.Read())
                {
                    var letter = string.Empty;
                    // NULL first characters produce an empty letter and are skipped.
                    if (!reader.IsDBNull(0))
                    {
                        // The query already returns one character. Trimming turns a lone space
                        // into an empty string, which is dropped, and ToUpper folds case, so rows
                        // "a" and "A" both become "A".
                        letter = reader.GetString(0).Trim();
                        if (letter != string.Empty)
                        {
                            letter = letter.Substring(0, 1);
                            letter = letter.ToUpper();
                        }
                    }

                    if (letter != string.Empty)
                    {
                        if (letter.IsAlpha())
                        {
                            // The IndexOf check keeps each upper-cased letter once after case
                            // folding. Letters stay in the query's order.
                            if (lst.IndexOf(letter) == -1)
                                lst.Add(letter);
                        }
                        else
                        {
                            // A digit sets numericFound; a character that is neither alpha nor
                            // numeric, such as "(", sets nonAlphaFound.
                            if (!numericFound) numericFound = letter.IsNumeric();
                            if (!letter.IsNumeric())
                                if (nonAlphaFound == false) nonAlphaFound = true;
                        }
                    }
                }
            }
        }

        // The buckets go after the letters, "0-9" first and then "@". These are the exact tokens
        // GetByLetter recognises.
        if (numericFound) lst.Add("0-9");
        if (nonAlphaFound) lst.Add("@");
        return lst;
    }

    /// <summary>
    /// Get Artist Id list by letter
    /// </summary>
    /// <param name="letter"></param>
    /// <returns></returns>
    public IEnumerable<int> GetByLetter(string letter)
    {
        // Always true, so the sort-order column is filtered and the second SQL below replaces the
        // first.
        var useArtistSortOrder = true;
        var letters = string.Empty;
        var sqlFilter = string.Empty;
        var sqlField = "ArtistName";

        if (useArtistSortOrder)
            sqlField = "tblArtists.ArtistSortOrder";

        // "@" selects every row whose first character is outside the digits and a to z. The
        // replacements turn "(0,1,...,z)" into "('0','1',...,'z')" for a NOT IN list.
        if (letter == "@")
        {
            letters = "(0,1,2,3,4,5,6,7,8,9,a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z)".Replace("(",
                "('");
            letters = letters.Replace(",", "','");
            letters = letters.Replace(")", "')");

            if (_repositoryBase.ConnectionData.DatabaseType == DatabaseTypes.SQLite)
                sqlFilter = $" substr({sqlField}, 1, 1) NOT IN {letters} ";
            else
                sqlFilter = $" Left({sqlField}, 1) NOT IN {letters} ";
        }
        else
        if (letter == "0-9")
        {
            // "0-9" builds "('0','1',...,'9') " the same way, for an IN list.
            letters = "(0,1,2,3,4,5,6,7,8,9) ".Replace("(", "('");
            letters = letters.Replace(",", "','");
            letters = letters.Replace(")", "')");

            if (_repositoryBase.ConnectionData.DatabaseType == DatabaseTypes.SQLite)
                sqlFilter = $" substr({sqlField}, 1, 1) IN {letters} ";
            else
                sqlFilter = $" Left({sqlField}, 1) IN {letters} ";
        }
        else
        {
            // Any other token becomes a prefix match. "B" is quoted as the literal for "B%", then
            // passed through FixBracketsForAccess for the current database type.
            letters = _databaseHelpers.QuotedStr(letter + "%");
            letters = letters.FixBracketsForAccess(_repositoryBase.ConnectionData.DatabaseType);

            // Both branches build the same LIKE expression.
            if (useArtistSortOrder)
                sqlFilter = $" {sqlField} LIKE {letters} ";
            else
                sqlFilter = $" {sqlField} LIKE {letters} ";
        }

        // The inner joins require a detail link and a rating row for the current user. Without
        // DISTINCT, an artist id repeats once per detail row.
        var sql =
            $"SELECT tblArtists.Artist_ID FROM ((tblArtists LEFT JOIN tblCountries ON tblArtists.Country_ID = tblCountries.Country_ID) INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID  WHERE (tblArtists.TotalItems > 0) AND (tblArtists.ArtistName <> '') AND (tblArtistRating.User_ID = {_heliumUser.Id}) AND {sqlFilter} ";

        // Identical to the query above except that it tests ArtistSortOrder rather than ArtistName
        // for emptiness.
        if (useArtistSortOrder)
            sql =
                $"SELECT tblArtists.Artist_ID FROM ((tblArtists LEFT JOIN tblCountries ON tblArtists.Country_ID = tblCountries.Country_ID) INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID  WHERE (tblArtists.TotalItems > 0) AND (tblArtists.ArtistSortOrder <> '') AND (tblArtistRating.User_ID = {_heliumUser.Id}) AND {sqlFilter} ";

        // The connection and reader are disposed when enumeration finishes or the enumerator is
        // disposed.
        using (var con = _repositoryBase.GetConnection())
        using (var reader = _repositoryBase.ExecuteReader(sql, con))
        {
            while (reader.Read()) yield return reader.GetInt32(0);
        }
    }

    /// <summary>
    /// Get artist details by artist id
    /// </summary>
    /// <param name="artistId">Artist Id</param>
    /// <returns></returns>
    public Models.Entities.ArtistDetails GetDetails(int artistId)
    {
        // Runs five reads in sequence, each on its own connection: the artist row, the extended
        // fields, the user's rating, the discography by album artist name, and the appearances by
        // artist id.
        var details = new Models.Entities.ArtistDetails();
        details.Id = artistId;

        // First throws when no artist has the id. GetDetailsAsync checks with Any before it calls
        // this method.
        var artist = ReadByIdList(new List<int> { artistId }).First();
        // The name is kept because the discography query matches albums on AlbumArtist text, not
        // on an id.
        details.ArtistName = artist.Name;

        var sql = string.Format(
            "SELECT tblCountries.CountryName, tblArtists.formed, tblArtists.disbanded, tblArtists.formeddate, tblArtists.disbandeddate, tblArtists.biography, tblArtists.ArtistUrl, tblArtists.BornName, tblArtists.IsArtist, tblArtists.ArtistSortorder, tblArtists.TotalItems, tblArtists.ArtistPicturePath FROM tblCountries RIGHT JOIN tblArtists ON tblCountries.Country_ID = tblArtists.Country_ID WHERE (tblArtists.artist_id={0});",
            artistId);

        // For SQLite the same columns are read through a LEFT JOIN with the tables swapped.
        if (_repositoryBase.ConnectionData.DatabaseType == DatabaseTypes.SQLite)
            sql = string.Format(
                "SELECT tblCountries.CountryName, tblArtists.formed, tblArtists.disbanded, tblArtists.formeddate, tblArtists.disbandeddate, tblArtists.biography, tblArtists.ArtistUrl, tblArtists.BornName, tblArtists.IsArtist, tblArtists.ArtistSortorder, tblArtists.TotalItems, tblArtists.ArtistPicturePath FROM tblArtists LEFT JOIN tblCountries ON tblCountries.Country_ID = tblArtists.Country_ID WHERE (tblArtists.artist_id={0});",
                artistId);

        using (var conn = _repositoryBase.GetConnection())
        using (var reader = _repositoryBase.ExecuteReader(sql, conn))
        {
            // Only the first row is mapped; break stops after it.
            while (reader.Read())
            {
                // The column positions follow the SELECT list: 0 country, 1 formed, 2 disbanded, 5
                // biography, 6 web page, 7 born name, 8 is-artist flag, 10 total items, 11 picture
                // path.
                details.Country = _databaseHelpers.GetDbString(reader, 0);
                details.Formed = _databaseHelpers.GetDbNullableInt(reader, 1);
                details.Disbanded = _databaseHelpers.GetDbNullableInt(reader, 2);
                details.Biography = _databaseHelpers.GetDbString(reader, 5);
                details.WebPage = _databaseHelpers.GetDbString(reader, 6);
                details.BornName = _databaseHelpers.GetDbString(reader, 7);
                details.IsArtist = _databaseHelpers.GetDbByte(reader, 8);
                details.TotalItems = _databaseHelpers.GetDbInt(reader, 10);
                details.ArtistPicturePath = _databaseHelpers.GetDbString(reader, 11);
                break;
            }
        }

        sql = string.Format(
            "SELECT isfavourite, rating FROM tblArtistRating WHERE artist_id={0} AND user_id={1}", artistId,
            _heliumUser.Id);

        using (var conn = _repositoryBase.GetConnection())
        using (var reader = _repositoryBase.ExecuteReader(sql, conn))
        {
            while (reader.Read())
            {
                // isfavourite 1 becomes true. AvgRating is set to this user's own rating. If no
                // rating row exists, both keep the values the new ArtistDetails started with.
                details.IsFavourite = _databaseHelpers.GetDbInt(reader, 0) == 1;
                details.Rating = _databaseHelpers.GetDbByte(reader, 1);
                details.AvgRating = details.Rating;
            }
        }

        // The counter numbers albums 0, 1, 2 and so on in the order the query returns them.
        var index = 0;
        sql = string.Format(
            "SELECT tblAlbums.Album_ID, tblAlbums.Albumname, tblAlbums.ReleaseYear, tblAlbums.TotalItems, tblAlbumRating.Rating, tblAlbums.Releasetype, tblAlbums.Totallength, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbumRating.isfavourite FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE (AlbumArtist = {0}) AND (tblAlbumRating.User_ID={1}) ORDER BY tblAlbums.Releasetype, tblAlbums.ReleaseYear DESC",
            _databaseHelpers.QuotedStr(details.ArtistName), _heliumUser.Id);

        using (var conn = _repositoryBase.GetConnection())
        using (var reader = _repositoryBase.ExecuteReader(sql, conn))
        {
            while (reader.Read())
            {
                var album = new Models.Entities.Album
                {
                    Id = _databaseHelpers.GetDbInt(reader, 0),
                    Title = _databaseHelpers.GetDbString(reader, 1),
                    ReleaseYear = _databaseHelpers.GetDbInt(reader, 2),
                    TotalItems = _databaseHelpers.GetDbInt(reader, 3),
                    Rating = _databaseHelpers.GetDbByte(reader, 4),
                    AlbumArtist = _databaseHelpers.GetDbString(reader, 7),
                    AlbumPicturePath = _databaseHelpers.GetDbString(reader, 8),
                    IsFavourite = _databaseHelpers.GetDbInt(reader, 9) == 1
                };

                // Index records the position in release-type-then-newest-year order, for example 0
                // for the first album of the earliest release type.
                album.Index = index++;
                details.Discography.Add(album);
            }
        }

        // Reset so the appearances are numbered from 0 independently of the discography.
        index = 0;

        // artistId and the user id are both ints formatted into the SQL text.
        sql = string.Format(
            "SELECT DISTINCT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.ReleaseYear, tblAlbums.TotalItems, tblAlbumRating.rating, tblAlbums.Releasetype, tblAlbums.TotalLength, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbumRating.isfavourite FROM (tblAlbums INNER JOIN (tblDetail INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) ON tblAlbums.Album_ID = tblDetail.Album_ID) INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE tblAlbums.AlbumArtist <> tblArtist_x_Detail.artist AND tblArtist_x_Detail.Artist_ID = {0} AND tblAlbumRating.User_ID={1} ORDER BY ReleaseYear DESC ",
            artistId, _heliumUser.Id);

        using (var conn = _repositoryBase.GetConnection())
        using (var reader = _repositoryBase.ExecuteReader(sql, conn))
        {
            while (reader.Read())
            {
                var album = new Models.Entities.Album
                {
                    Id = _databaseHelpers.GetDbInt(reader, 0),
                    Title = _databaseHelpers.GetDbString(reader, 1),
                    ReleaseYear = _databaseHelpers.GetDbInt(reader, 2),
                    TotalItems = _databaseHelpers.GetDbInt(reader, 3),
                    Rating = _databaseHelpers.GetDbByte(reader, 4),
                    AlbumArtist = _databaseHelpers.GetDbString(reader, 7),
                    AlbumPicturePath = _databaseHelpers.GetDbString(reader, 8),
                    IsFavourite = _databaseHelpers.GetDbInt(reader, 9) == 1
                };

                album.Index = index++;
                details.Appearences.Add(album);
            }
        }

        return details;
    }

    /// <summary>
    /// Get album artist letters
    /// </summary>
    /// <returns></returns>
    public IEnumerable<string> GetAlbumArtistLetters()
    {
        // Follows the same steps as GetLetters, but over the album artist fields, using the static
        // DatabaseHelpers checks for letters and digits.
        const int useArtistSortOrder = 1;
        var nonAlphaFound = false;
        var numericFound = false;

        var lst = new List<string>();

        var sql = string.Empty;

        if (useArtistSortOrder != 0)
        {
            // The album-artist letter queries keep only albums that have detail rows.
            if (_repositoryBase.ConnectionData.DatabaseType == DatabaseTypes.SQLite)
                sql = SqlConstants.SQL_ALBARTISTLETTER_SQLITE_SO;
            else
                sql = SqlConstants.SQL_ALBARTISTLETTER_SO;
        }
        else
        {
            if (_repositoryBase.ConnectionData.DatabaseType == DatabaseTypes.SQLite)
                sql = SqlConstants.SQL_ALBARTISTLETTER_SQLITE;
            else
                sql = SqlConstants.SQL_ALBARTISTLETTER;
        }

        using (var conn = _repositoryBase.GetConnection())
        using (var reader = _repositoryBase.ExecuteReader(sql, conn))
        {
            while (reader.Read())
            {
                // A NULL or blank first character gives an empty letter, which the check below
                // skips.
                var letter = string.Empty;
                if (!reader.IsDBNull(0))
                {
                    letter = reader.GetString(0).Trim();
                    if (letter != string.Empty)
                    {
                        letter = letter.Substring(0, 1);
                        letter = letter.ToUpper();
                    }
                }

                if (letter != string.Empty)
                {
                    // Alphabetic first characters are upper-cased and added once each, keeping the
                    // query's order.
                    if (DatabaseHelpers.IsAlpha(letter))
                    {
                        if (lst.IndexOf(letter) == -1)
                            lst.Add(letter);
                    }
                    else
                    {
                        // Digits set numericFound, and any other character sets nonAlphaFound,
                        // each collapsing into one bucket.
                        if (numericFound == false) numericFound = DatabaseHelpers.IsNumeric(letter);
                        if (DatabaseHelpers.IsNumeric(letter) == false)
                            if (nonAlphaFound == false)
                                nonAlphaFound = true;
                    }
                }
            }
        }


        // Appended after the letters in the same order as GetLetters, so both indexes end "0-9"
        // and then "@".
        if (numericFound) lst.Add("0-9");
        if (nonAlphaFound) lst.Add("@");

        return lst;
    }
    /// <summary>
    /// Get album artists by letter
    /// </summary>
    /// <param name="letter"></param>
    /// <returns></returns>
    public IEnumerable<int> GetAlbumArtistsIdListByLetter(string letter)
    {
        // Fixed at 0, so filtering runs on tblAlbums.AlbumArtist and the first SQL below is used.
        const int useArtistSortOrder = 0;
        var idArray = new List<int>();

        var letters = string.Empty;
        // Get Filter
        var sqlFilter = string.Empty;
        var sqlField = "tblAlbums.AlbumArtist";

        if (useArtistSortOrder != 0)
            sqlField = "tblAlbums.ArtistSortOrder";

        // Builds the same quoted NOT IN list of digits and a to z as GetByLetter, applied to the
        // album artist's first character.
        if (letter == "@")
        {
            letters = "(0,1,2,3,4,5,6,7,8,9,a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,p,q,r,s,t,u,v,w,x,y,z)".Replace("(",
                "('");
            letters = letters.Replace(",", "','");
            letters = letters.Replace(")", "')");

            if (_repositoryBase.ConnectionData.DatabaseType == DatabaseTypes.SQLite)
                sqlFilter = $" substr({sqlField}, 1, 1) NOT IN {letters} ";
            else
                sqlFilter = $" Left({sqlField}, 1) NOT IN {letters} ";
        }
        else
        if (letter == "0-9")
        {
            // Builds the quoted IN list of digits for the "0-9" bucket.
            letters = "(0,1,2,3,4,5,6,7,8,9) ".Replace("(", "('");
            letters = letters.Replace(",", "','");
            letters = letters.Replace(")", "')");

            if (_repositoryBase.ConnectionData.DatabaseType == DatabaseTypes.SQLite)
                sqlFilter = $" substr({sqlField}, 1, 1) IN {letters} ";
            else
                sqlFilter = $" Left({sqlField}, 1) IN {letters} ";
        }
        else
        {
            // Upper-casing both the column and the pattern makes the prefix match
            // case-insensitive, so "b" matches "Beatles" and "beck".
            letters = DatabaseHelpers.QuotedString(letter + "%",
                true);
            letters = letters.FixBracketsForAccess(_repositoryBase.ConnectionData.DatabaseType);
            sqlFilter = $" UPPER({sqlField}) LIKE UPPER({letters}) ";
        }

        // Runs in two steps: first the distinct album artist names that match the filter, then
        // each name looked up in tblArtists to find its ids.
        var artistList = new List<string>();
        var sql = string.Format(
            "SELECT DISTINCT tblAlbums.ArtistSortOrder, tblAlbums.AlbumArtist FROM tblAlbums WHERE (tblAlbums.AlbumArtist IS NOT NULL) AND ({0})  ORDER BY tblAlbums.AlbumArtist;",
            sqlFilter);

        if (useArtistSortOrder != 0)
            sql = string.Format(
                "SELECT DISTINCT tblAlbums.ArtistSortOrder, tblAlbums.AlbumArtist FROM tblAlbums WHERE (tblAlbums.ArtistSortOrder IS NOT NULL) AND ({0})  ORDER BY tblAlbums.ArtistSortOrder;",
                sqlFilter);

        using (var conn = _repositoryBase.GetConnection())
        using (var reader = _repositoryBase.ExecuteReader(sql, conn))
        {
            while (reader.Read())
            {
                // Column 1 is AlbumArtist. The IndexOf check removes repeats, because DISTINCT
                // applies to the pair of sort order and name, and one name can appear with several
                // sort orders.
                var m = _databaseHelpers.GetDbString(reader, 1);

                var foundPos = artistList.IndexOf(m);
                if (foundPos == -1)
                    artistList.Add(m);
            }
        }


        // Runs one query per collected name, in the album artist order of the first query.
        foreach (var i in artistList)
        {
            // This list is fresh for each name, so it removes duplicate ids only among the rows
            // returned for that one name.
            var id = new List<int>();

            sql = string.Format(
                "SELECT DISTINCT tblArtists.Artist_ID, tblArtists.ArtistName FROM tblArtists WHERE (tblArtists.ArtistName <> '') AND (tblArtists.ArtistName = {0})",
                DatabaseHelpers.QuotedString(i, true));

            // The name is quoted with QuotedString before it is placed into SQL_GET_ARTIST_INFO's
            // exact-name comparison.
            using (var conn = _repositoryBase.GetConnection())
            using (var reader = _repositoryBase.ExecuteReader(sql, conn))
            {
                while (reader.Read())
                {
                    var artistId = _databaseHelpers.GetDbInt(reader, 0);
                    // Check whether this artist id has already been added
                    var foundPos = id.IndexOf(artistId);
                    if (foundPos == -1)
                    {
                        // If not found add it to the result and to the seen id list
                        idArray.Add(artistId);
                        id.Add(artistId);
                    }
                }
            }
        }

        // The ids follow the order of the names, and within each name the order in which the rows
        // came back.
        return idArray;
    }

    /// <summary>
    /// Get favourite artists
    /// </summary>
    /// <returns></returns>
    public IEnumerable<Artist> GetFavouriteArtists()
    {
        // Artists with no rating row for the user have a NULL isfavourite, so the equality test
        // leaves them out.
        var sql = string.Format(BASE_SQL, _heliumUser.Id, " AND tblArtistRating.isfavourite=1");
        return GetArtistsByQuery(sql);
    }

    /// <summary>
    /// Set if artist is favourite
    /// </summary>
    /// <param name="id">Artist Id</param>
    /// <param name="isFavourite">Flag</param>
    public void SetFavourite(int id, bool isFavourite)
    {
        // The flag is written as 1 for true and 0 for false. Like SetRating, this changes only an
        // existing row for this artist and user.
        var sql =
            $"UPDATE tblArtistRating SET isfavourite = {(!isFavourite ? 0 : 1)} WHERE Artist_ID={id} AND User_ID={_heliumUser.Id}";

        _repositoryBase.ExecuteNonQuery(sql);
    }

    /// <summary>
    /// Return a list of artists based on their id's
    /// </summary>
    /// <param name="idList">List of Artist Id</param>
    /// <returns></returns>
    private IEnumerable<Artist> ReadByIdList(IEnumerable<int> idList)
    {
        // The ids are joined with commas; for example, [3, 7] gives the predicate " AND
        // (tblArtists.Artist_id IN (3,7))".
        var idArray = string.Join(",", idList);

        var sql = string.Format(BASE_SQL, _heliumUser.Id, " AND (tblArtists.Artist_id IN (" + idArray + "))");
        // Lazy, like GetArtistsByQuery. The callers below call ToList, First or Any on it.
        return GetArtistsByQuery(sql);
    }

    #endregion

    #region Current interface members

    public async Task<IEnumerable<Artist>> GetByIdList(IEnumerable<int> idList)
    {
        // ToList runs the query to the end, so the reader and connection are released before the
        // task completes.
        return ReadByIdList(idList).ToList();
    }

    /// <summary>
    /// The artist rows are already the light form; no ids give no artists. A signed-in user gets
    /// the rows with that user's rating; a request without one (the share page) the rows alone.
    /// </summary>
    public async Task<IEnumerable<Artist>> GetSimpleByIdList(IEnumerable<int> idList)
    {
        // The ids are copied once, so the sequence is enumerated only a single time.
        var ids = idList.ToList();
        // Returning early avoids building an IN list with no values.
        if (ids.Count == 0)
            return new List<Artist>();
        if (_heliumUser.IsAuthenticated)
            return ReadByIdList(ids).ToList();
        // Each id becomes a named parameter. For [5, 9] this gives @id0 and @id1, which are joined
        // as "@id0,@id1" into the IN list while the values are bound separately.
        var dbParams = ids.Select((id, i) => new DatabaseParameter("@id" + i, id)).ToList();
        // The rows carry NULL Rating and isfavourite, so GetArtistsByQuery reports rating 0 and
        // not favourite.
        return GetArtistsByQuery(string.Format(SIMPLE_BY_ID_LIST_SQL, string.Join(",", dbParams.Select(p => p.Key))), dbParams).ToList();
    }

    /// <summary>
    /// Null when no artist has the id.
    /// </summary>
    public async Task<ArtistDetails> GetDetailsAsync(int id)
    {
        // Any stops after the first row. GetDetails then reads the artist again, and it is reached
        // only when the row exists, so its First succeeds.
        return ReadByIdList(new List<int> { id }).Any() ? GetDetails(id) : null;
    }

    public IEnumerable<int> GetByCountry(string country)
    {
        // The country name is bound as @country instead of being formatted into the text.
        return _repositoryBase.GetIdListByQuery(ArtistDataAccessSql.GetIdListByCountry(), [new DatabaseParameter("@country", country)]);
    }

    public IEnumerable<string> GetAllCountryNames()
    {
        var names = new List<string>();
        using (var conn = _repositoryBase.GetConnection())
        using (var reader = _repositoryBase.ExecuteReader(ArtistDataAccessSql.GetAllCountryNames(), conn))
        {
            // Each name goes through the repository's string reader, one entry per row, in the
            // order the statement returns them.
            while (reader.Read())
                names.Add(_repositoryBase.GetDbString(reader, 0));
        }
        return names;
    }

    public string GetBiography(int id)
    {
        // Convert.ToString gives an empty string for a null or DBNull scalar, so a missing artist
        // or a NULL biography both give "".
        return Convert.ToString(_repositoryBase.ExecuteScalarWithParams(ArtistDataAccessSql.GetBiography(), [new DatabaseParameter("@artistid", id)])) ?? string.Empty;
    }

    public int? GetArtistIdByName(string name)
    {
        // When several artists share the name, the first id returned is used; with none, the
        // result is null.
        var ids = _repositoryBase.GetIdListByQuery(ArtistDataAccessSql.GetArtistIdByName(), [new DatabaseParameter("@name", name)]);
        return ids.Count > 0 ? ids.First() : null;
    }

    /// <summary>
    /// Null when the artist does not exist or its HasBiography flag was never set.
    /// </summary>
    public bool? GetHasBiography(int id)
    {
        var value = _repositoryBase.ExecuteScalarWithParams(ArtistDataAccessSql.GetHasBiography(), [new DatabaseParameter("@artistid", id)]);
        // A null or DBNull scalar gives null. Any other value is converted to int, and only 1
        // counts as true.
        return value == null || value is DBNull ? null : Convert.ToInt32(value) == 1;
    }

    public void SetBiography(int id, string biography)
    {
        // A null biography is stored as an empty string, and the HasBiography flag is 0 exactly
        // when the text is null or empty, so the flag and the text agree.
        _repositoryBase.ExecuteNonQuery(ArtistDataAccessSql.SetBiography(),
        [
            new DatabaseParameter("@biography", biography ?? string.Empty),
            new DatabaseParameter("@hasbiography", string.IsNullOrEmpty(biography) ? 0 : 1),
            new DatabaseParameter("@artistid", id)
        ]);
    }

    /// <summary>
    /// Links the artist to the country of that name, adding the country when it is new; an empty
    /// name clears the artist's country.
    /// </summary>
    public void SetCountry(int id, string country)
    {
        // DBNull.Value makes the parameter write SQL NULL, which clears the link for a null, empty
        // or whitespace name.
        object countryId = DBNull.Value;
        if (!string.IsNullOrWhiteSpace(country))
        {
            // The trimmed name is used for both the lookup and the insert, and the same parameter
            // list is reused for each.
            List<DatabaseParameter> countryParams = [new DatabaseParameter("@country", country.Trim())];
            var ids = _repositoryBase.GetIdListByQuery(ArtistDataAccessSql.GetCountryId(), countryParams);
            if (ids.Count == 0)
            {
                // After inserting the new country, the id is read back with the same lookup,
                // because the insert returns no id.
                _repositoryBase.ExecuteNonQuery(ArtistDataAccessSql.InsertCountry(), countryParams);
                ids = _repositoryBase.GetIdListByQuery(ArtistDataAccessSql.GetCountryId(), countryParams);
            }
            // When several countries share the name, the first id is used.
            countryId = ids.First();
        }
        _repositoryBase.ExecuteNonQuery(ArtistDataAccessSql.SetCountry(),
            [new DatabaseParameter("@countryid", countryId), new DatabaseParameter("@artistid", id)]);
    }

    /// <summary>
    /// The boolean is stored as 1 or 0.
    /// </summary>
    public void SetIsArtist(int id, bool isArtist)
    {
        _repositoryBase.ExecuteNonQuery(ArtistDataAccessSql.SetIsArtist(),
            [new DatabaseParameter("@isartist", isArtist ? 1 : 0), new DatabaseParameter("@artistid", id)]);
    }

    /// <summary>
    /// IsArtist is always written; the other fields only when the request sets them.
    /// </summary>
    public void UpdateArtistDetails(int id, ArtistUpdateRequest request)
    {
        // The fields are written one by one, not in a transaction, so a failure part way leaves
        // the earlier writes in place. An empty Country clears the country, and an empty Biography
        // clears the text and sets HasBiography to 0.
        SetIsArtist(id, request.IsArtist);
        if (request.Country != null)
            SetCountry(id, request.Country);
        // Formed and Disbanded are written only when they have a value; null leaves the stored
        // value as it is.
        if (request.Formed.HasValue)
            _repositoryBase.ExecuteNonQuery(ArtistDataAccessSql.SetFormed(),
                [new DatabaseParameter("@formed", request.Formed.Value), new DatabaseParameter("@artistid", id)]);
        if (request.Disbanded.HasValue)
            _repositoryBase.ExecuteNonQuery(ArtistDataAccessSql.SetDisbanded(),
                [new DatabaseParameter("@disbanded", request.Disbanded.Value), new DatabaseParameter("@artistid", id)]);
        if (request.Biography != null)
            SetBiography(id, request.Biography);
        if (request.BornName != null)
            _repositoryBase.ExecuteNonQuery(ArtistDataAccessSql.SetBornName(),
                [new DatabaseParameter("@bornname", request.BornName), new DatabaseParameter("@artistid", id)]);
    }

    /// <summary>
    /// Each relation field the request sets replaces the artist's relations of that kind with the
    /// names it lists, one per line.
    /// </summary>
    public void UpdateArtistRelations(int id, ArtistRelationsUpdateRequest request)
    {
        // Pairs each of the eight request fields with its relation kind, so a single loop handles
        // them all.
        var fields = new (string Names, HeliumRelationTypes Type)[]
        {
            (request.Aka, HeliumRelationTypes.Aka), (request.Similar, HeliumRelationTypes.Similar),
            (request.InfluencedBy, HeliumRelationTypes.InfluencedBy), (request.Followers, HeliumRelationTypes.Followers),
            (request.SeeAlso, HeliumRelationTypes.SeeAlso), (request.PerformedSongsBy, HeliumRelationTypes.PerformedSongsBy),
            (request.GroupMembers, HeliumRelationTypes.GroupMembers), (request.MemberOf, HeliumRelationTypes.MemberOf)
        };
        foreach (var (names, type) in fields)
        {
            // A null field leaves that kind untouched. An empty string deletes every relation of
            // that kind, and AddRelations then adds none.
            if (names == null)
                continue;
            // The existing relations of this kind are deleted first, so the names given replace
            // them rather than being added to them.
            _repositoryBase.ExecuteNonQuery(ArtistDataAccessSql.DeleteRelations(),
                [new DatabaseParameter("@artistid", id), new DatabaseParameter("@relationtype", (int)type)]);
            AddRelations(id, names, type);
        }
    }

    /// <summary>
    /// Adds the relations found on Discogs (names one per line, null for none) to those the
    /// artist has.
    /// </summary>
    public void AddDiscogsRelations(int artistId, string groupMembers, string memberOf, string aka, string similar)
    {
        // Nothing is deleted here, and AddRelations skips pairs that already exist, so calling
        // this again adds only new names.
        AddRelations(artistId, groupMembers, HeliumRelationTypes.GroupMembers);
        AddRelations(artistId, memberOf, HeliumRelationTypes.MemberOf);
        AddRelations(artistId, aka, HeliumRelationTypes.Aka);
        AddRelations(artistId, similar, HeliumRelationTypes.Similar);
    }

    /// <summary>
    /// Relates the artist to each named artist (added to tblArtists when unknown), once per kind.
    /// </summary>
    private void AddRelations(int artistId, string names, HeliumRelationTypes type)
    {
        // Null or empty text adds nothing.
        if (string.IsNullOrEmpty(names))
            return;
        // Splits on '\n' and trims each part, which also removes a trailing '\r', then drops blank
        // parts and exact duplicates. For example, "Bob\r\nAnn\n\nBob" gives "Bob" and "Ann".
        foreach (var name in names.Split('\n').Select(n => n.Trim()).Where(n => n.Length > 0).Distinct())
        {
            var relatedId = GetArtistIdByName(name);
            // An unknown name is added to tblArtists and then looked up again, because the insert
            // returns no id.
            if (relatedId == null)
            {
                _repositoryBase.ExecuteNonQuery(ArtistDataAccessSql.InsertArtist(), [new DatabaseParameter("@name", name)]);
                relatedId = GetArtistIdByName(name);
            }
            // A name that still resolves to no id, or that resolves to the artist itself, is
            // skipped, so no artist is related to itself.
            if (relatedId == null || relatedId == artistId)
                continue;
            List<DatabaseParameter> dbParams =
            [
                new DatabaseParameter("@artistid", artistId),
                new DatabaseParameter("@relatedid", relatedId.Value),
                new DatabaseParameter("@relationtype", (int)type)
            ];
            // The existence check means each combination of artist, related artist and kind is
            // inserted only once.
            if (_repositoryBase.GetIdListByQuery(ArtistDataAccessSql.GetRelation(), dbParams).Count == 0)
                _repositoryBase.ExecuteNonQuery(ArtistDataAccessSql.InsertRelation(), dbParams);
        }
    }

    /// <summary>
    /// The related artists, each with the kind of relation, ordered by kind and name.
    /// </summary>
    public async Task<IEnumerable<ArtistViewModel>> GetArtistRelations(int artistId)
    {
        // Reads the columns by position: 0 id, 1 name, 2 country, 3 is-artist flag, 4 picture
        // path, 5 formed, 6 disbanded, 7 total items, 8 relation kind. The order of the list is
        // the order of the statement.
        var artists = new List<ArtistViewModel>();
        using (var conn = _repositoryBase.GetConnection())
        using (var reader = _repositoryBase.ExecuteReaderWithParams(ArtistDataAccessSql.GetArtistRelations(), conn,
                   [new DatabaseParameter("@artistid", artistId)]))
        {
            while (reader.Read())
            {
                artists.Add(new ArtistViewModel
                {
                    Id = _repositoryBase.GetDbInteger(reader, 0),
                    Name = _repositoryBase.GetDbString(reader, 1),
                    Country = _repositoryBase.GetDbString(reader, 2),
                    IsArtist = _repositoryBase.GetDbInteger(reader, 3) == 1,
                    ArtistPicturePath = _repositoryBase.GetDbString(reader, 4),
                    Formed = _databaseHelpers.GetDbNullableInt(reader, 5),
                    Disbanded = _databaseHelpers.GetDbNullableInt(reader, 6),
                    TotalItems = _repositoryBase.GetDbInteger(reader, 7),
                    RelationType = _repositoryBase.GetDbInteger(reader, 8)
                });
            }
        }
        return artists;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// The shared mapper for the BASE_SQL, ALBUM_ARTIST_SQL and SIMPLE_BY_ID_LIST_SQL queries. Any
    /// query passed here must select Artist_ID, ArtistName, ArtistPicturePath, Rating, isfavourite,
    /// CountryName and TotalItems, because GetOrdinal throws when a column name is missing.
    /// </summary>
    private IEnumerable<Artist> GetArtistsByQuery(string query, List<DatabaseParameter> dbParams = null)
    {
        using (var conn = _repositoryBase.GetConnection())
        {
            // When no parameters are given, the SQL text runs as it is; otherwise the parameters
            // are bound through ExecuteReaderWithParams.
            var reader = dbParams == null ? _repositoryBase.ExecuteReader(query, conn) : _repositoryBase.ExecuteReaderWithParams(query, conn, dbParams);
            // A null reader yields no artists.
            if (reader != null)
            {
                try
                {
                    while (reader.Read())
                    {
                        var artist = new Artist();
                        // The column positions are looked up by name for every row, so a query may
                        // order its columns freely.
                        var idPos = reader.GetOrdinal("Artist_ID");
                        var namePos = reader.GetOrdinal("ArtistName");
                        var pathPos = reader.GetOrdinal("ArtistPicturePath");
                        var ratingPos = reader.GetOrdinal("Rating");
                        var favouritePos = reader.GetOrdinal("isfavourite");

                        artist.Id = _repositoryBase.GetDbInteger(reader, idPos);
                        // A NULL name becomes "[Undefined Artist]", and a NULL path or country
                        // becomes an empty string.
                        artist.Name = _repositoryBase.GetDbString(reader, namePos, "[Undefined Artist]");
                        artist.ArtistPicturePath = _repositoryBase.GetDbString(reader, pathPos, "");
                        // Only an isfavourite value of 1 marks the artist as a favourite.
                        artist.IsFavourite = _repositoryBase.GetDbInteger(reader, favouritePos) == 1;
                        artist.Country = _repositoryBase.GetDbString(reader, reader.GetOrdinal("CountryName"), "");
                        artist.TotalItems = _repositoryBase.GetDbInteger(reader, reader.GetOrdinal("TotalItems"));

                        // A NULL rating, which includes every artist without a rating row for the
                        // user, becomes 0.
                        if (reader.IsDBNull(ratingPos))
                            artist.Rating = 0;
                        else
                            try
                            {
                                // The rating is read as a byte first. If the provider returns
                                // another type, GetInt16 is tried next, and if that also throws,
                                // Rating keeps the value it had before.
                                artist.Rating = reader.GetByte(ratingPos);
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    artist.Rating = reader.GetInt16(ratingPos);
                                }
                                catch (Exception)
                                {
                                }
                            }

                        // Each artist is yielded as its row is read. The finally block closes the
                        // reader whether enumeration ends normally or is abandoned.
                        yield return artist;
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
        }
    }

    #endregion
}
