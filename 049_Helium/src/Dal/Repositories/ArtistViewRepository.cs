/*
 * Reads and writes artist data in a relational database: the artist list joined with per-user
 * ratings, relation links between artists, countries, biographies, play statistics and per-artist
 * background picture settings. Most statements are built as SQL text with string.Format and run
 * through the base class helpers ExecuteReader, ExecuteNonQuery and ExecuteScalar; some run on a
 * fresh connection from GetConnection inside a using block. Rows become HeliumArtist objects
 * through GetArtistFromReader, which resolves country names from the _countries cache that
 * getCountries refills. Many queries filter by HeliumGlobal.Instance.ActiveUserId, so their
 * results belong to the active user only. Merge, housekeeping and relation edits issue several
 * separate statements one after another.
 */
using Helium.App.Models;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using FromGenerator;
using Helium.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.App.Models.Types;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Types;
using Helium.Dal.Core;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Interfaces;
using Helium.Models;
using Helium.App.Models.Helpers;
using ZalreLia.Abstractions.Models;
using MySqlConnector;
using Newtonsoft.Json;

namespace Helium.Dal.Repositories
{
    /// <summary>
    /// Artist repository over the shared connection and helpers of RepositoryBase; it serves the
    /// IArtistViewDal contract and hands summary refreshes to the injected artist updater.
    /// </summary>
    public class ArtistViewRepository : RepositoryBase, IArtistViewDal
    {
        /// <summary>
        /// Maps Country_id to CountryName for GetArtistFromReader. It is empty until getCountries
        /// first runs, and until then every mapped artist gets an empty Country.
        /// </summary>
        private readonly Dictionary<int, string> _countries = new Dictionary<int, string>();
        /// <summary>
        /// Used only by MergeArtistWithArtist to refresh the artist summary for the surviving name.
        /// </summary>
        private readonly IArtistUpdaterRepository _artistGenreUpdater;
        /// <summary>
        /// Holds the same logger passed to the base constructor, after its class name is set in the
        /// constructor.
        /// </summary>
        private ILog _log;

        public ArtistViewRepository(IConnection connection, ILog log, IExtendedLogging extendedLogging, IArtistUpdaterRepository artistGenreUpdater)
            : base(connection, log, extendedLogging)
        {
            _artistGenreUpdater = artistGenreUpdater;
            // SetClassName is called on the passed instance itself, so the base class, which
            // received the same object, logs under this name as well.
            log.SetClassName("ArtistViewRepository");
            _log = log;
        }

        /// <summary>
        /// Runs a new query on every get and returns a new list; it neither reads nor fills the
        /// _countries cache.
        /// </summary>
        public List<HeliumCountry> Countries
        {
            get
            {
                List<HeliumCountry> result = new List<HeliumCountry>();
                string sql = "SELECT DISTINCT Country_id, CountryName FROM tblCountries";
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        HeliumCountry item = new HeliumCountry();
                        // Column indexes follow the SELECT order: 0 is Country_id and 1 is
                        // CountryName.
                        item.DisplayName = DbHelpers.GetDbString(reader, 1);
                        item.Id = DbHelpers.GetDbInt(reader, 0);
                        result.Add(item);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Looks up an artist by exact name and returns the Artist_ID of the first row read, or -1
        /// when no row matches. CreateArtist relies on this to find the id of a row it has just
        /// inserted.
        /// </summary>
        public int GetArtistId(string artist)
        {
            // The name goes through DbHelpers.QuotedArg before being placed in the SQL text;
            // string.Intern returns a string with the same characters, so the query text is
            // unchanged.
            string sql = string.Format("SELECT tblArtists.Artist_ID FROM tblArtists WHERE tblArtists.ArtistName={0}", DbHelpers.QuotedArg(string.Intern(artist)));
            int result = -1;
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    result = DbHelpers.GetDbInt(reader, 0);
                    // Only the first row is used, so if several artists share the name the result
                    // is whichever one the database returns first.
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the country cache used by GetArtistFromReader; GetArtists calls it before
        /// mapping any row.
        /// </summary>
        private void getCountries()
        {
            // Cleared first, so if the query below fails the cache stays empty or partly filled
            // and later artists get empty country names.
            _countries.Clear();
            try
            {
                string sql = "SELECT DISTINCT Country_id, CountryName FROM tblCountries";
                using (Connection localConnection = GetConnection)
                {
                    using (DbDataReader reader = ExecuteReader(sql, localConnection))
                    {
                        while (reader.Read())
                        {
                            int countryId = DbHelpers.GetDbInt(reader, 0);
                            // DISTINCT works on the pair of columns, so one id with two different
                            // names could still come back twice; ContainsKey keeps the first name
                            // and prevents the ArgumentException that Dictionary.Add would throw
                            // on a duplicate key.
                            if (!_countries.ContainsKey(countryId)) _countries.Add(countryId, DbHelpers.GetDbString(reader, 1));
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns artists joined with their rating rows. The arg is raw SQL placed in the WHERE
        /// clause inside parentheses; a null or empty arg switches to every artist that has a
        /// rating row for the active user.
        /// </summary>
        public List<HeliumArtist> GetArtists(string arg)
        {
            Log.Info("GetArtists");
            getCountries();

            // Because this is an inner join with no user filter of its own, an arg that does not
            // restrict user_id returns one row per rating row. An artist rated by two users with
            // different ratings then appears twice, since DISTINCT removes only identical rows.
            string sql = string.Format("SELECT DISTINCT tblArtists.Artist_ID, tblArtists.Country_id, tblArtists.ArtistName, "+
                                   "tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.Formed, "+
                                   "tblArtists.Disbanded, tblArtists.ArtistURL, tblArtists.BornName, tblArtists.IsArtist, "+
                                   "tblArtists.TotalItems, tblArtistRating.Rating, tblArtistRating.isfavourite "+
                                   "FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID WHERE ({0})", arg);

            // cek dulu untuk semua artis.
            if (string.IsNullOrEmpty(arg))
                sql = string.Format("SELECT DISTINCT tblArtists.Artist_ID, tblArtists.Country_id, tblArtists.ArtistName, " +
                    "tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.Formed, " +
                    "tblArtists.Disbanded, tblArtists.ArtistURL, tblArtists.BornName, tblArtists.IsArtist, " +
                    "tblArtists.TotalItems, tblArtistRating.Rating, tblArtistRating.isfavourite " +
                    "FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID " +
                    "WHERE tblArtistRating.user_id={0}", HeliumGlobal.Instance.ActiveUserId); 

            // Logs the complete SQL text, including whatever condition the caller passed in.
            Log.Info("Sql: " + sql);

            List<HeliumArtist> result = new List<HeliumArtist>();
            int i = 0;
            // A dedicated connection is opened for this read and disposed together with the reader
            // when the block ends.
            using (Connection connection = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, connection))
                {
                    while (reader.Read())
                    {
                        // Each row is mapped by GetArtistFromReader, so the column order of both
                        // SELECT statements above must match the index order that method expects.
                        result.Add(GetArtistFromReader(reader));
                        i++;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Maps one row to a HeliumArtist. The reader must have exactly this column order:
        /// Artist_ID, Country_id, ArtistName, ArtistSortorder, ArtistPicturePath, Formed,
        /// Disbanded, ArtistURL, BornName, IsArtist, TotalItems, Rating, isfavourite, as selected
        /// by GetArtists and GetSpecificArtistNoDetail.
        /// </summary>
        public HeliumArtist GetArtistFromReader(DbDataReader reader)
        {
            HeliumArtist item = new HeliumArtist();
            item.ArtistId = DbHelpers.GetDbInt(reader, 0);
            int countryId = DbHelpers.GetDbInt(reader, 1);
            string realName = string.Empty;
            // A country id that is missing from the cache, for example because the cache was never
            // filled, leaves Country as an empty string.
            if (_countries.ContainsKey(countryId)) realName = _countries[countryId];
            item.Country = realName;
            item.ArtistName = DbHelpers.GetDbString(reader, 2);
            item.ArtistSortOrder = DbHelpers.GetDbString(reader, 3);
            item.ArtistPicturePath = DbHelpers.GetDbString(reader, 4);
            item.Formed = DbHelpers.GetDbInt(reader, 5);
            item.Disbanded = DbHelpers.GetDbInt(reader, 6);
            item.ArtistUrl = DbHelpers.GetDbString(reader, 7);
            item.BornName = DbHelpers.GetDbString(reader, 8);
            // IsArtist and IsFavourite are true only when the stored value is exactly 1, so 0 and
            // the NULL written by SetArtistFavourite both read as false.
            item.IsArtist = DbHelpers.GetDbInt(reader, 9) == 1;
            item.TotalItems = DbHelpers.GetDbInt(reader, 10);
            // The cast to byte keeps only the low 8 bits in the default unchecked context, so a
            // stored 300 would become 44; ratings are expected to fit in 0 to 255.
            item.Rating = (byte)DbHelpers.GetDbInt(reader, 11);
            item.IsFavourite = DbHelpers.GetDbInt(reader, 12) == 1;

            // An artist without a stored picture gets the bundled placeholder image under the
            // application base directory, for example BaseDirectory\Images\no-artist.jpg.
            if (string.IsNullOrEmpty(item.ArtistPicturePath))
            {
                string imagesF = "Images";
                // The light theme selects the ImagesDark folder, and any other theme selects
                // Images.
                if (HeliumGlobal.Instance.UseLightTheme)
                    imagesF = "ImagesDark";

                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, imagesF);
                path = Path.Combine(path, "no-artist.jpg");
                item.ArtistPicturePath = string.Intern(path);
            }

            // An empty sort order falls back to the artist name, so sorting never meets an empty
            // key.
            if (string.IsNullOrEmpty(item.ArtistSortOrder)) item.ArtistSortOrder = item.ArtistName;

            return item;
        }

        /// <summary>
        /// Returns distinct artist ids that match sqlArg, a raw SQL condition placed after WHERE.
        /// The inner joins keep only artists that have a rating row and at least one linked detail
        /// row, so sqlArg may refer to columns of tblDetail.
        /// </summary>
        public List<int> GetArtistIds(string sqlArg, bool isOptimized = false)
        {
            string sql = string.Format("SELECT DISTINCT tblArtists.Artist_ID " +
                                       "FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID " +
                                       "INNER JOIN tblArtist_x_detail ON tblArtists.artist_id = tblArtist_x_detail.artist_id " +
                                       "INNER JOIN tblDetail ON tblArtist_x_detail.detail_id = tblDetail.detail_id " +
                                       "WHERE {0}", sqlArg);

            // The optimized form replaces the whole query: it ignores sqlArg, skips all joins and
            // returns every artist id, including artists without tracks or ratings.
            if (isOptimized) sql = "SELECT DISTINCT tblArtists.Artist_ID FROM tblArtists";
            Log.Info("ArtSql: " + sql);

            List<int> returnValue = new List<int>();
            using (Connection localConnection = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, localConnection))
                {
                    while (reader.Read())
                    {
                        returnValue.Add(DbHelpers.GetDbInt(reader, 0));
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Returns the related artist ids stored for this artist and relation type, in database
        /// order. There is no DISTINCT, so repeated relation rows come back repeated.
        /// </summary>
        public List<int> GetSimilarArtistIds(int artistId, HeliumRelationTypes relationTypes, HashSet<int> filteredArtists)
        {
            // The relation type enum goes into the SQL as its integer value.
            string sql = string.Format("SELECT relatedartist_id FROM tblartistrelations WHERE artist_id = {0} AND relationtype = {1}", artistId, (int)relationTypes);

            List<int> returnValue = new List<int>();
            using (Connection localConnection = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, localConnection))
                {
                    while (reader.Read())
                    {
                        int v = DbHelpers.GetDbInt(reader, 0);
                        returnValue.Add(v);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Reports which kinds of relation an artist has as a source (artist_id), not as a target.
        /// Each relation type value that is found sets its flag; values that are not listed leave
        /// every flag false.
        /// </summary>
        public HeliumArtistRelations GetArtistRelations(int artistId)
        {
            // DISTINCT means each relation type appears once, however many related artists share
            // it.
            string sql = string.Format("SELECT DISTINCT relationtype FROM tblArtistRelations where artist_id={0}", artistId);
            List<int> items = new List<int>();
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    items.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }

            HeliumArtistRelations returnValue = new HeliumArtistRelations();

            if (items.IndexOf(99) != -1) returnValue.HasAkas = true;
            if (items.IndexOf(3) != -1) returnValue.HasFollowers = true;
            if (items.IndexOf(6) != -1) returnValue.HasGroupMembers = true;
            if (items.IndexOf(2) != -1) returnValue.HasInfluences = true;
            if (items.IndexOf(7) != -1) returnValue.HasMemberOf = true;
            if (items.IndexOf(5) != -1) returnValue.HasPerformedSongs = true;
            if (items.IndexOf(4) != -1) returnValue.HasSeeAlso = true;
            if (items.IndexOf(1) != -1) returnValue.HasSimilar = true;
            return returnValue;
        }

        /// <summary>
        /// Sets the picture path of the artist row whose Artist_ID equals the given id; the path is
        /// quoted by DbHelpers.QuotedArg before it is placed in the SQL text.
        /// </summary>
        public void UpdateArtistPicturePath(int albumId, string newPath)
        {
            string sql = string.Format("UPDATE tblArtists SET tblArtists.ArtistPicturePath={0} WHERE tblArtists.Artist_ID={1}",
                                        DbHelpers.QuotedArg(newPath), albumId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Marks or clears the favourite flag on the active user's rating row for the artist whose
        /// id is passed. If that user has no rating row, the update changes nothing.
        /// </summary>
        public void SetArtistFavourite(int albumId, bool isFavourite)
        {
            string fav = "1";
            // Clearing writes NULL rather than 0; readers compare against 1, so both values mean
            // not favourite.
            if (!isFavourite) fav = "NULL";

            string sql = string.Format("UPDATE tblArtistRating SET isfavourite={0} WHERE artist_id={1} AND user_id={2}", fav, albumId, HeliumGlobal.Instance.ActiveUserId);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Returns the stored biography text, with a database NULL turned into an empty string.
        /// </summary>
        public string GetBiography(int artistId)
        {
            string sql = string.Format("SELECT biography FROM tblArtists WHERE artist_id={0}", artistId);
            object retVal = ExecuteScalar(sql);
            if (retVal is DBNull) return string.Empty;

            return (string)retVal;
        }

        /// <summary>
        /// With relation2 set, both directions of a link are removed: outgoing rows of type
        /// relation1 from the artist, and incoming rows of type relation2 that point at it. For
        /// artist 10 this deletes (10, any, relation1) and (any, 10, relation2). With relation2
        /// equal to None, only the outgoing rows are removed.
        /// </summary>
        public void DeleteRelations(int artistId, HeliumRelationTypes relation1, HeliumRelationTypes relation2)
        {
            string sql = string.Empty;
            if (relation2 != HeliumRelationTypes.None)
                sql = string.Format("DELETE FROM tblArtistRelations " +
                                    "WHERE ((artist_id = {0}) AND (RelationType = {1})) " +
                                    "OR ((RelatedArtist_ID = {2}) AND (RelationType = {3}))", artistId, (int)relation1, artistId, (int)relation2);
            else
            {
                sql = string.Format("DELETE FROM " +
                                    " tblArtistRelations " +
                                    "WHERE (artist_id = {0}) AND (RelationType = {1})", artistId, (int)relation1);
            }

            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Writes a link from artistId to memberId with relation1 and, when relation2 is not None,
        /// the reverse link from memberId to artistId with relation2, matching the pair that
        /// DeleteRelations removes.
        /// </summary>
        public void AddRelations(int artistId, int memberId, HeliumRelationTypes relation1, HeliumRelationTypes relation2)
        {
            try
            {
                string sql = string.Format("INSERT INTO tblArtistRelations (Artist_ID, RelatedArtist_ID, RelationType) " +
                                "VALUES ({0}, {1}, {2}) ", artistId, memberId, (int)relation1);
                // If this first insert throws, the outer catch ends the method quietly and the
                // reverse insert is never tried.
                ExecuteNonQuery(sql);

                if (relation2 != HeliumRelationTypes.None)
                {
                    sql = string.Format("INSERT INTO tblArtistRelations (Artist_ID, RelatedArtist_ID, RelationType) " +
                                "VALUES ({0}, {1}, {2}) ", memberId, artistId, (int)relation2);
                    // The reverse insert has its own catch, so its failure leaves the forward row
                    // in place and raises nothing to the caller.
                    try
                    {
                        ExecuteNonQuery(sql);
                    }
                    catch { }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Saves the editable artist fields with a parameterized command. Unlike the other methods
        /// it builds a provider-specific command on the shared Connection.DatabaseConnection rather
        /// than going through the base helpers.
        /// </summary>
        public void UpdateArtistInformation(HeliumArtist artist)
        {
            string sql = "UPDATE tblArtists SET Country_id = @countryId, Biography = @biography, Formed = @formed, Disbanded = @disbanded, " +
                         "ArtistUrl = @artistUrl, BornName = @bornName, IsArtist = @isArtist, HasBiography = @hasBiography, ArtistSortOrder = @artistSortOrder " +
                         "WHERE artist_id=@artistId";
            DbCommand comm = null;
            // Only SQL Server Compact, SQL Server and MySQL assign a command here; comm is used
            // right after this switch.
            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    comm = new SqlCeCommand(sql, (SqlCeConnection)Connection.DatabaseConnection);
                    break;
                case DatabaseTypes.SQLServer:
                    comm = new Microsoft.Data.SqlClient.SqlCommand(sql, (Microsoft.Data.SqlClient.SqlConnection)Connection.DatabaseConnection);
                    // The long timeout applies only to SQL Server commands; the other providers
                    // keep their default.
                    comm.CommandTimeout = 9999;
                    break;
                case DatabaseTypes.MySQL:
                    comm = new MySqlCommand(sql, (MySqlConnection)Connection.DatabaseConnection);
                    break;
            }

            comm.Parameters.Clear();

            // The three branches below bind the same nine parameters and differ only in the
            // command type they cast to, so any change to the SQL or to a parameter has to be
            // repeated in all three.
            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    ((SqlCeCommand)comm).Parameters.AddWithValue("@artistId", artist.ArtistId);
                    // CountryId -1, the value GetCountryId returns when a country is not found, is
                    // stored as NULL rather than as -1.
                    if (artist.CountryId == -1) ((SqlCeCommand)comm).Parameters.AddWithValue("@countryId", DBNull.Value);
                    else
                        ((SqlCeCommand)comm).Parameters.AddWithValue("@countryId", artist.CountryId);

                    ((SqlCeCommand)comm).Parameters.AddWithValue("@biography", DbHelpers.EmptyStr(artist.Biography));
                    ((SqlCeCommand)comm).Parameters.AddWithValue("@formed", artist.Formed);
                    ((SqlCeCommand)comm).Parameters.AddWithValue("@disbanded", artist.Disbanded);
                    ((SqlCeCommand)comm).Parameters.AddWithValue("@artistUrl", DbHelpers.EmptyStr(artist.ArtistUrl));
                    ((SqlCeCommand)comm).Parameters.AddWithValue("@bornName", DbHelpers.EmptyStr(artist.BornName));

                    if (artist.IsArtist) ((SqlCeCommand)comm).Parameters.AddWithValue("@isArtist", 1);
                    else
                        ((SqlCeCommand)comm).Parameters.AddWithValue("@isArtist", 0);

                    // HasBiography is derived from the biography text: 1 when it is non-empty,
                    // otherwise 0, so the flag and the text cannot disagree after a save.
                    if (!string.IsNullOrEmpty(artist.Biography)) ((SqlCeCommand)comm).Parameters.AddWithValue("@hasBiography", 1);
                    else
                        ((SqlCeCommand)comm).Parameters.AddWithValue("@hasBiography", 0);

                    ((SqlCeCommand)comm).Parameters.AddWithValue("@artistSortOrder", DbHelpers.EmptyStr(artist.ArtistSortOrder));
                    break;
                case DatabaseTypes.SQLServer:
                    ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@artistId", artist.ArtistId);
                    if (artist.CountryId == -1) ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@countryId", DBNull.Value);
                    else
                        ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@countryId", artist.CountryId);

                    ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@biography", DbHelpers.EmptyStr(artist.Biography));
                    ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@formed", artist.Formed);
                    ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@disbanded", artist.Disbanded);
                    ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@artistUrl", DbHelpers.EmptyStr(artist.ArtistUrl));
                    ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@bornName", DbHelpers.EmptyStr(artist.BornName));

                    if (artist.IsArtist) ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@isArtist", 1);
                    else
                        ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@isArtist", 0);

                    if (!string.IsNullOrEmpty(artist.Biography))
                        ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@hasBiography", 1);
                    else
                        ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@hasBiography", 0);

                    ((Microsoft.Data.SqlClient.SqlCommand)comm).Parameters.AddWithValue("@artistSortOrder", DbHelpers.EmptyStr(artist.ArtistSortOrder));
                    break;
                case DatabaseTypes.MySQL:
                    ((MySqlCommand)comm).Parameters.AddWithValue("@artistId", artist.ArtistId);
                    if (artist.CountryId == -1) ((MySqlCommand)comm).Parameters.AddWithValue("@countryId", DBNull.Value);
                    else
                        ((MySqlCommand)comm).Parameters.AddWithValue("@countryId", artist.CountryId);

                    ((MySqlCommand)comm).Parameters.AddWithValue("@biography", DbHelpers.EmptyStr(artist.Biography));
                    ((MySqlCommand)comm).Parameters.AddWithValue("@formed", artist.Formed);
                    ((MySqlCommand)comm).Parameters.AddWithValue("@disbanded", artist.Disbanded);
                    ((MySqlCommand)comm).Parameters.AddWithValue("@artistUrl", DbHelpers.EmptyStr(artist.ArtistUrl));
                    ((MySqlCommand)comm).Parameters.AddWithValue("@bornName", DbHelpers.EmptyStr(artist.BornName));

                    if (artist.IsArtist) ((MySqlCommand)comm).Parameters.AddWithValue("@isArtist", 1);
                    else
                        ((MySqlCommand)comm).Parameters.AddWithValue("@isArtist", 0);

                    if (!string.IsNullOrEmpty(artist.Biography))
                        ((MySqlCommand)comm).Parameters.AddWithValue("@hasBiography", 1);
                    else
                        ((MySqlCommand)comm).Parameters.AddWithValue("@hasBiography", 0);

                    ((MySqlCommand)comm).Parameters.AddWithValue("@artistSortOrder", DbHelpers.EmptyStr(artist.ArtistSortOrder));
                    break;
            }
            // Runs the update on the shared connection; the command object is not kept after this
            // call.
            comm.ExecuteNonQuery();

        }

        /// <summary>
        /// Inserts the country, then reads its id back by name. If the name already existed, the
        /// lookup may return the id of an older row.
        /// </summary>
        public int CreateCountry(string country)
        {
            string sql = string.Format("INSERT INTO tblCountries (CountryName) VALUES ({0})", DbHelpers.QuotedArg(country));
            ExecuteNonQuery(sql);
            sql = string.Format("SELECT Country_id FROM tblCountries WHERE CountryName={0}", DbHelpers.QuotedArg(country));
            return (int)ExecuteScalar(sql);
        }

        /// <summary>
        /// Returns the id for an exact country name, or -1 when none exists or the query throws;
        /// UpdateArtistInformation writes -1 as a NULL country.
        /// </summary>
        public int GetCountryId(string country)
        {
            try
            {
                string sql = string.Format("SELECT Country_id FROM tblCountries WHERE CountryName={0}", DbHelpers.QuotedArg(country));
                return ExecuteScalarAsInt(sql, -1);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Creates an artist with its name as the initial sort order, then adds a rating row for
        /// every known user. GetArtists uses an inner join on tblArtistRating, so without those
        /// rows the artist would not be listed.
        /// </summary>
        public int CreateArtist(string name)
        {
            // Names of 256 characters or more are cut to their first 254 characters; a name of
            // exactly 255 characters is kept as is.
            if (name.Length > 255) name = name.Substring(0, 254);
            string sql = string.Format("INSERT INTO tblArtists (ArtistName, ArtistSortOrder) VALUES ({0}, {1});", DbHelpers.QuotedArg(name), DbHelpers.QuotedArg(name));
            ExecuteNonQuery(sql);
            // The new id is found by exact name, so if another artist already has this name
            // GetArtistId may return that artist's id instead.
            int artistId = GetArtistId(name);
            foreach (TagUser user in HeliumGlobal.Instance.UserManager.Users)
            {
                // Every user starts with rating 0 and no favourite flag for the new artist.
                sql = string.Format("INSERT INTO tblArtistRating (Artist_Id, User_Id, Rating) VALUES ({0}, {1}, {2});", artistId,
                    user.UserId, 0);
                ExecuteNonQuery(sql);
            }
            return artistId;
        }

        /// <summary>
        /// Lists the artist's albums that the active user has played, most played first. Albums are
        /// matched by the AlbumArtist text equal to the artist's name, not by id, and inner joins
        /// on history drop albums that were never played.
        /// </summary>
        public List<ArtistAlbumStatisticItem> AlbumStatisticItems(HeliumArtist artist)
        {
            string sql = string.Format("select tblAlbums.album_id, tblAlbums.AlbumName, tblAlbumRating.IsFavourite, count(tblHistory.detail_id) as cnt " +
                                        "FROM tblAlbumRating INNER JOIN tblAlbums ON tblAlbums.Album_id = tblAlbumRating.Album_id " +
                                        "INNER JOIN tblDetail ON tblDetail.album_id = tblAlbums.album_id " +
                                        "INNER JOIN tblHistory ON tblHistory.detail_id = tblDetail.detail_id " +
                                        "WHERE tblAlbums.AlbumArtist = {0} AND tblHistory.user_id={1} AND tblAlbumRating.user_id={1} " +
                                        "GROUP BY tblAlbums.album_id, tblAlbums.AlbumName, tblAlbumRating.IsFavourite ORDER BY cnt DESC ", DbHelpers.QuotedArg(artist.ArtistName), HeliumGlobal.Instance.ActiveUserId);


            List<ArtistAlbumStatisticItem> retVal = new List<ArtistAlbumStatisticItem>();
            using (DbDataReader reader = ExecuteReader(sql))
            {
                // Order is a 1-based rank by read position: the most played album gets 1, the next
                // gets 2, and ties are ranked in whatever order the database returns them.
                int i = 1;
                while (reader.Read())
                {
                    // The favourite flag also picks which of the two image paths is shown for the
                    // row.
                    bool isF = DbHelpers.GetDbInt(reader, 2) == 1;
                    retVal.Add(new ArtistAlbumStatisticItem()
                    {
                        AlbumId = DbHelpers.GetDbInt(reader, 0),
                        AlbumName = DbHelpers.GetDbString(reader, 1),
                        Count = DbHelpers.GetDbInt(reader, 3),
                        Order = i,
                        FavouriteFilename = isF ? "/Images/isfavr.png" : "/Images/isnfav.png",
                        IsFavourite = isF
                    });
                    i++;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Lists the artist's tracks that the active user has played with their play counts, most
        /// played first; only tracks with both a rating row and history rows for that user appear.
        /// </summary>
        public List<ArtistPlaysStatisticsItem> ArtistPlaysStatisticsItems(HeliumArtist artist)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            string sql = string.Format("select tblDetail.detail_id, tblDetail.album_id, tblDetail.title, tblDetail.subtitle, tblDetail.remix, tblRating.isfavourite, count(tblHistory.detail_id) as cnt " +
                                        "FROM tblRating INNER JOIN tblDetail ON tblDetail.detail_id = tblRating.detail_id " +
                                        "INNER JOIN tblArtist_x_detail ON tblDetail.detail_id = tblArtist_x_Detail.detail_id " +
                                        "INNER JOIN tblHistory ON tblHistory.detail_id = tblDetail.detail_id " +
                                        "where tblArtist_x_Detail.artist_id = {0} AND tblHistory.user_id={1} AND tblrating.user_id={1} " +
                                        "GROUP BY tblDetail.detail_id, tblDetail.album_id, tblDetail.title, tblDetail.subtitle, tblDetail.remix, tblrating.isfavourite ORDER BY cnt DESC "
                                        , artist.ArtistId, HeliumGlobal.Instance.ActiveUserId);

            List<ArtistPlaysStatisticsItem> retVal = new List<ArtistPlaysStatisticsItem>();
            using (DbDataReader reader = ExecuteReader(sql))
            {
                int i = 1;
                while (reader.Read())
                {
                    bool isF = DbHelpers.GetDbInt(reader, 5) == 1;

                    // Columns 2, 3 and 4 are the title, subtitle and remix; they are passed to
                    // TalrofenHelpers.TitleString in the order title, remix, subtitle, and its
                    // result becomes the item's Title.
                    string albumName = DbHelpers.GetDbString(reader, 2);
                    string subtitle = DbHelpers.GetDbString(reader, 3);
                    string remix = DbHelpers.GetDbString(reader, 4);

                    string title = TalrofenHelpers.TitleString(albumName, remix, subtitle, false);


                    // The count is the number of history rows in the group, and Order is a 1-based
                    // rank as in AlbumStatisticItems.
                    retVal.Add(new ArtistPlaysStatisticsItem()
                    {
                        DetailId = DbHelpers.GetDbInt(reader, 0),
                        AlbumId = DbHelpers.GetDbInt(reader, 1),
                        Title = title,
                        Count = DbHelpers.GetDbInt(reader, 6),
                        Order = i,
                        FavouriteFilename = isF ? "/Images/isfavr.png" : "/Images/isnfav.png",
                        IsFavourite = isF
                    });
                    i++;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns play counts per year for the artist and active user, newest year first.
        /// </summary>
        public List<TextItem> GetArtistOverallStatistics(HeliumArtist artist)
        {
            List<TextItem> returnValue = new List<TextItem>();
            // DatePart is used for SQL Server and SQL Server Compact; MySQL gets its own query
            // with Year() and grouping by the alias instead.
            string sql = string.Format("select DatePart(year, tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) " +
                                        "FROM tblArtists INNER JOIN tblArtist_x_detail ON tblArtist_x_detail.artist_id = tblArtists.artist_id " +
                                        "INNER JOIN tblDetail ON tblDetail.detail_id = tblArtist_x_detail.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id " +
                                        "WHERE tblartists.artist_id={0} and tblhistory.user_id={1} GROUP BY DatePart(year, tblhistory.PlayedDate) ORDER BY dp DESC "
                                        , artist.ArtistId, HeliumGlobal.Instance.ActiveUserId);

            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                sql = string.Format("select Year(tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) " +
                                        "FROM tblArtists INNER JOIN tblArtist_x_detail ON tblArtist_x_detail.artist_id = tblArtists.artist_id " +
                                        "INNER JOIN tblDetail ON tblDetail.detail_id = tblArtist_x_detail.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id " +
                                        "WHERE tblartists.artist_id={0} and tblhistory.user_id={1} GROUP BY dp ORDER BY dp DESC "
                                        , artist.ArtistId, HeliumGlobal.Instance.ActiveUserId);

            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    // The year fills both Tag, as a number, and Name, as text, and the count fills
                    // Value; a row (year, 42) gives Tag = year, Name = the year as text, Value =
                    // 42.
                    returnValue.Add(new TextItem() { Tag = DbHelpers.GetDbInt(reader, 0), Value = DbHelpers.GetDbInt(reader, 1), Name = DbHelpers.GetDbInt(reader, 0).ToString() });
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns artist ids with at least one track in the genre and a rating row for the active
        /// user. There is no DISTINCT, so an artist with five such tracks appears five times.
        /// </summary>
        public List<int> GetArtistsForGenre(int genreId)
        {
            List<int> retVal = new List<int>();

            string sql = string.Format("select tblArtists.artist_id FROM tblArtistRating " +
                                        "INNER JOIN tblartists ON tblartists.artist_id = tblartistrating.artist_id " +
                                        "INNER JOIN tblartist_x_detail on tblartist_x_detail.artist_id = tblartists.artist_id " +
                                        "INNER JOIN tbldetail on tbldetail.detail_id = tblartist_x_detail.detail_id " +
                                        "INNER JOIN tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id " +
                                        "WHERE tblgenre_x_detail.genre_id = {0} and tblartistrating.user_id={1}", genreId, HeliumGlobal.Instance.ActiveUserId);

            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                    retVal.Add(DbHelpers.GetDbInt(reader, 0));
            }
            return retVal;
        }

        /// <summary>
        /// Same as GetArtistsForGenre but matches the genre's style instead of the genre, with the
        /// same repeated ids.
        /// </summary>
        public List<int> GetArtistsForGenreStyle(int styleId)
        {
            List<int> retVal = new List<int>();

            // Style id 0 selects genres without a style through IS NULL; any other value becomes
            // an equality test, so 7 gives " = 7".
            string forId = styleId == 0 ? " IS NULL" : " = " + styleId.ToString();

            string sql = string.Format("select tblArtists.artist_id FROM tblArtistRating " +
                                        "INNER JOIN tblartists ON tblartists.artist_id = tblartistrating.artist_id " +
                                        "INNER JOIN tblartist_x_detail on tblartist_x_detail.artist_id = tblartists.artist_id " +
                                        "INNER JOIN tbldetail on tbldetail.detail_id = tblartist_x_detail.detail_id " +
                                        "INNER JOIN tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id " +
                                        "inner join tblGenres on tblgenres.genre_id = tblGenre_x_Detail.genre_id " +
                                        "WHERE tblgenres.genre_style_id {0} and tblartistrating.user_id={1}", forId, HeliumGlobal.Instance.ActiveUserId);

            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                    retVal.Add(DbHelpers.GetDbInt(reader, 0));
            }
            return retVal;
        }

        /// <summary>
        /// Returns the distinct artist ids matching a raw SQL filter. The FROM clause comes from
        /// FromGenerator.GenerateFrom, which is given the template with the filter appended; the
        /// filter itself goes through DbHelpers.FixBackslashForMySql before it is placed after
        /// WHERE.
        /// </summary>
        public HashSet<int> GetFilteredArtistIds(string filter)
        {
            FromGenerator.FromGenerator fromGen = new FromGenerator.FromGenerator(Log, false);
            string from = fromGen.GenerateFrom(@"SELECT DISTINCT tblArtists.Artist_ID FROM {0} WHERE {1} " + filter, "");
            string sql = string.Format(@"SELECT DISTINCT tblArtists.Artist_ID FROM {0} WHERE {1}", from, DbHelpers.FixBackslashForMySql(filter, false));

            // A HashSet removes the repeats that joined tables can produce.
            HashSet<int> retVal = new HashSet<int>();
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    retVal.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reads the artist's stored picture settings as JSON. Null or empty data falls back to the
        /// global artist defaults for blur, opacity and picture mode.
        /// </summary>
        public BackgroundPictureOptions GetBackgroundPictureOptions(int id)
        {
            string sql = string.Format("select picturesettings FROM tblartists where artist_id={0}", id);
            string data = ExecuteScalarAsString(sql);
            if (string.IsNullOrEmpty(data))
                return new BackgroundPictureOptions() { Blur = HeliumGlobal.Instance.BackgroundBlurArtists, Opacity = HeliumGlobal.Instance.BackgroundOpacityArtists.Value, PictureOptions = HeliumGlobal.Instance.BackgroundPictureModeArtists }; ;

            // Stored data is deserialized as written by SaveBackgroundPictureOptions.
            return JsonConvert.DeserializeObject<BackgroundPictureOptions>(data);
        }

        /// <summary>
        /// Stores the options as JSON in the artist row, in the form GetBackgroundPictureOptions
        /// reads back.
        /// </summary>
        public void SaveBackgroundPictureOptions(BackgroundPictureOptions options, int id)
        {
            string json = JsonConvert.SerializeObject(options);
            string sql = string.Format("UPDATE tblartists SET picturesettings={0} WHERE artist_id={1};", DbHelpers.QuotedArg(json), id);
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Maps track detail ids to the set of artist ids linked to them; ids {3, 8} become the
        /// clause IN (3,8).
        /// </summary>
        public HashSet<int> GetArtistIdsFromDetailIds(HashSet<int> ids)
        {
            HashSet<int> retVal = new HashSet<int>();
            // Returns early on an empty set because an empty IN () list would be invalid SQL.
            if (ids.Count == 0) return retVal;
            string s = string.Join(",", ids);
            string sql = string.Format("SELECT artist_id FROM tblartist_x_detail WHERE detail_id IN ({0})", s);
            using (Connection con = GetConnection)
            {
                using (DbDataReader reader = ExecuteReader(sql, con))
                {
                    while (reader.Read())
                    {
                        retVal.Add(DbHelpers.GetDbInt(reader, 0));
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Deletes artists that have no items, no linked tracks and no relations left, and returns
        /// the ids it deleted, or an empty list when none qualify. Candidates start as every artist
        /// with totalitems at or below zero and are narrowed by three lookups before any delete
        /// runs.
        /// </summary>
        public List<int> HousekeepArtists()
        {
            List<int> retVal = new List<int>();

            string sql = "select artist_id from tblartists  where totalitems <= 0;";
            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    retVal.Add(DbHelpers.GetDbInt(reader, 0));
                }
            }

            // ok .. we have artist ids that contain nothing. Get the ones that are linked to tracks. These will show anyway.
            if (retVal.Count == 0) return new List<int>();

            string ids = string.Join(",", retVal);
            List<int> inUse = new List<int>();
            if (!string.IsNullOrEmpty(ids))
            {
                sql = string.Format("select distinct artist_id from tblartist_x_detail where artist_id in ({0})", ids);
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        inUse.Add(DbHelpers.GetDbInt(reader, 0));
                    }
                }
            }

            // Candidates still linked to any track row are kept. For example, starting from {4, 9,
            // 12}, if 9 has track links the list becomes {4, 12}.
            foreach (int n in inUse) retVal.Remove(n);

            // ok now we have empty arists that isnt used by songs / albums

            inUse.Clear();
            ids = string.Join(",", retVal);
            // Candidates that are the source of any relation are kept; continuing the example, if
            // 4 has relation rows the list becomes {12}.
            sql = string.Format("select distinct artist_id from tblartistrelations where artist_id in ({0})", ids);
            if (!string.IsNullOrEmpty(ids))
            {
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        inUse.Add(DbHelpers.GetDbInt(reader, 0));
                    }
                }
            }
            foreach (int n in inUse) retVal.Remove(n);


            // ok .. we still have artists that are empty .. now check the relations.
            inUse.Clear();
            ids = string.Join(",", retVal);

            // if this is false .. then we should not run this code .. because it will return empty list.
            // This usually never happens .. but if someone scanned for empty directories .. it will.
            if (retVal.Count == 0) return new List<int>();
            if (!string.IsNullOrEmpty(ids))
            {
                // This query returns the source artist_id of relations whose target is a remaining
                // candidate, and each returned id is removed from the list.
                sql = string.Format("select distinct artist_id from tblartistrelations where relatedartist_id in ({0})", ids);
                using (DbDataReader reader = ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        inUse.Add(DbHelpers.GetDbInt(reader, 0));
                    }
                }
            }
            foreach (int n in inUse) retVal.Remove(n);

            // Only ids left after all three checks are deleted; in the example only 12 is removed
            // and [12] is returned.
            if (retVal.Count == 0) return new List<int>();

            // remove them all using their id
            foreach (int id in retVal)
            {
                // Each artist is deleted with its own statement, one after another.
                sql = string.Format("DELETE FROM tblArtists WHERE artist_id={0}", id);
                ExecuteNonQuery(sql);
            }

            return retVal;

        }

        /// <summary>
        /// Returns one artist together with the active user's rating, or null when that user has no
        /// rating row for it.
        /// </summary>
        public HeliumArtist GetSpecificArtistNoDetail(int artistId)
        {
            HeliumArtist returnValue = null;

            string sql = string.Format("SELECT DISTINCT tblArtists.Artist_ID, tblArtists.Country_id, tblArtists.ArtistName, " +
                   "tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.Formed, " +
                   "tblArtists.Disbanded, tblArtists.ArtistURL, tblArtists.BornName, tblArtists.IsArtist, " +
                   "tblArtists.TotalItems, tblArtistRating.Rating, tblArtistRating.isfavourite " +
                   "FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID WHERE ({0})", 
                   String.Format("tblArtistRating.User_id = {0} AND tblArtists.Artist_id={1}", HeliumGlobal.Instance.ActiveUserId, artistId));

            using (DbDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    // The country name comes from _countries as it stands now; this method does
                    // not refill the cache, so it is empty unless GetArtists ran earlier.
                    returnValue = GetArtistFromReader(reader);
                    break;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Renames the artist row and the name copied into its track links, where both artist and
        /// artistsortorder are set to the new name. ArtistSortOrder in tblArtists is left
        /// unchanged.
        /// </summary>
        public void RenameArtist(int artistId, string newName)
        {
            string sql = string.Format("UPDATE tblArtists SET artistname={0} WHERE artist_id={1}", DbHelpers.QuotedArg(newName), artistId);
            ExecuteNonQuery(sql);
            sql = string.Format("UPDATE tblArtist_x_detail SET artist={0}, artistsortorder={0} WHERE artist_id={1}", DbHelpers.QuotedArg(newName), artistId);
            ExecuteNonQuery(sql);
        }

        // prefers to use new name.
        public async Task MergeArtistWithArtist(int oldId, int newId, string newName)
        {
            // Moves everything that references oldId to newId, then deletes the old artist. The
            // order matters: track links, ratings and relations in both directions are moved
            // first, self-links created by the move are removed, the summary for newName is
            // refreshed, and only then is the old row deleted, so nothing still refers to it.
            try
            {
                // Track links take both the new id and the new name, so their copied artist text
                // matches the surviving artist.
                string sql = string.Format("UPDATE tblArtist_x_detail SET artist={0}, artistsortorder={0}, artist_id={1} WHERE artist_id={2}",
                DbHelpers.QuotedArg(newName), newId, oldId);
                ExecuteNonQuery(sql);

                // ok. Now the ratings .. if we have them...
                sql = string.Format("UPDATE tblArtistRating SET artist_id={0} WHERE artist_id={1}", newId, oldId);
                ExecuteNonQuery(sql);

                // and relations.
                sql = string.Format("UPDATE tblArtistRelations SET artist_id={0} WHERE artist_id={1}", newId, oldId);
                ExecuteNonQuery(sql);
                sql = string.Format("UPDATE tblArtistRelations SET RelatedArtist_ID={0} WHERE RelatedArtist_ID={1}", newId, oldId);
                ExecuteNonQuery(sql);

                // After the move, a relation between the two merged artists points from newId to
                // newId. This statement removes every row whose two ids are equal, across the
                // whole table.
                sql = string.Format("DELETE FROM tblArtistRelations WHERE artist_id=RelatedArtist_ID");
                ExecuteNonQuery(sql);

                // The summary update runs on the thread pool and is awaited, so the old row is
                // deleted only after it has finished.
                await Task.Run(() =>
                {
                    // now update the 'artists' table we have, since we have a new one that we are going to throw away.

                    _artistGenreUpdater.UpdateArtistSummaryByArtistNameFromAdd(ArtistSummaryUpdateModes.Single, new List<string> { newName }, false);
                });
                // finally.
                sql = string.Format("DELETE FROM tblArtists WHERE artist_id={0}", oldId);
                ExecuteNonQuery(sql);

            }
            catch (Exception)
            {
                // Any exception from these steps reaches the caller unchanged; steps already
                // executed stay applied.
                throw;
            }
        }
    }
}
