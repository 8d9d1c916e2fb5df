/*
 * Reads and maintains general library data through one injected data-access object: it checks the
 * stored schema version, lists server databases, counts and sums library rows, lists files and
 * root paths, clears the library tables and reads metadata value lists. Every query goes through
 * the IDataAccessBase given to the constructor, and its ConnectionData.DatabaseType picks the SQL
 * dialect where the engines differ. Database errors are turned into HeliumDbException by one
 * mapper that matches the engine-specific exception type and its error number. The release type,
 * series, key and temperature lists are cached in instance fields that are filled together on the
 * first request.
 */
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.V4.Base;
using Helium.Api.Models.Exceptions;
using Helium.Api.Models.Dto;
using Helium.Api.Models.Entities;
using Helium.Api.Models.ViewModels;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Constants;
using Helium.Dal.Core.Helpers;
using ZalreLia.Abstractions.Models;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using MySqlConnector;
using Npgsql;
using System.Data.Common;

namespace Helium.Api.Dal.Core.V4
{
    public class GeneralDataAccess : Models.Interfaces.Data.IGeneralDataAccess
    {
        #region queries constants

        /// <summary>
        /// Read by TestConnection; the single value it returns is compared against the version the
        /// code expects.
        /// </summary>
        private readonly string SQL_GET_VERSION = "SELECT version FROM tblVersion";
        public const string SQL_GET_USERS = "SELECT User_ID, VisualName, UserName, UserPassword, DefaultUser FROM tblUser";
        public const string SQL_GET_ALL_FILES_CE = "select tblDetail.Path + '\\' + tblDetail.Filename FROM tblDetail";
        public const string SQL_GET_ALL_FILES_SQLITE = "select tblDetail.Path || '\\' || tblDetail.Filename FROM tblDetail";
        public const string SQL_GET_ALL_FILES_SQLITE_PARTS = "SELECT tblDetail.Path, tblDetail.Filename FROM tblDetail";
        /// <summary>
        /// SQL Server's CONCAT joins path and file name with one backslash, so "C:\Music" and
        /// "a.mp3" yield "C:\Music\a.mp3".
        /// </summary>
        public const string SQL_GET_ALL_FILES_SQLSERVER = "select CONCAT(tblDetail.Path, '\\', tblDetail.Filename) FROM tblDetail";
        /// <summary>
        /// The C# literal '\\\\' puts two backslashes into the SQL, and MySQL reads that string
        /// escape as one backslash, giving the same result as the SQL Server query.
        /// </summary>
        public const string SQL_GET_ALL_FILES_MYSQL = "select CONCAT(tblDetail.Path, '\\\\', tblDetail.Filename) FROM tblDetail";

        /// <summary>
        /// Years of 0 or less are left out, and each remaining year appears once in ascending
        /// order.
        /// </summary>
        private const string YEARS_SQL = @"SELECT DISTINCT ReleaseYear
                                         FROM tblAlbums 
                                         WHERE ReleaseYear > 0 
                                         ORDER BY ReleaseYear";

        #endregion

        #region private constants

        /// <summary>
        /// These numbers are matched against SqlException.Number and MySqlException.Number in
        /// GetHeliumDbException; any number not listed here falls to that method's default branch.
        /// </summary>
        private const int SQL_SERVER_ERROR_CODE_ACCESS_DENIED = 4060;
        private const int SQL_SERVER_ERROR_CODE_TABLE_NOT_FOUND = 208;
        private const int SQL_SERVER_ERROR_CODE_INVALID_LOGIN = 18456;
        private const int SQL_SERVER_ERROR_CODE_INSTANCE_NOT_FOUND = -1;
        private const int SQL_SERVER_ERROR_CODE_SERVER_NOT_FOUND = 53;
        private const int MY_SQL_ERROR_CODE_UNKNOWN_HOST = 1042;
        private const int MY_SQL_ERROR_CODE_ACCESS_DENIED = 1045;
        private const int MY_SQL_ERROR_CODE_TABLE_NOT_FOUND = 1146;

        #endregion

        public GeneralDataAccess(IDataAccessBase dataAccessBase)
        {
            _dataAccessBase = dataAccessBase;
        }

        /// <summary>
        /// Every query in this class, and the engine type that chooses its dialect, comes from this
        /// object.
        /// </summary>
        private readonly IDataAccessBase _dataAccessBase;

        #region General info methods

        /// <summary>
        /// Returns true only when the version row matches; every failure reaches the caller as an
        /// exception instead of a false result.
        /// </summary>
        public bool TestConnection()
        {
            try
            {
                var dbVersion = _dataAccessBase.GetSimpleString(SQL_GET_VERSION);

                if (dbVersion != HeliumDbConstants.CurrentDatabaseVersion())
                {
                    throw new Models.Exceptions.HeliumDbInvalidVersionException(HeliumDbConstants.CurrentDatabaseVersion(), dbVersion);
                }
                return true;

            }
            catch (DbException e)
            {
                // Replaces the provider exception with the mapped HeliumDbException, so callers
                // can tell a denied login from a missing table through its DbErrorType.
                throw GetHeliumDbException(e);
            }
        }

        /// <summary>
        /// Only SqlException is mapped here; any other exception thrown by the connection or reader
        /// propagates unchanged.
        /// </summary>
        public IEnumerable<string> GetSqlServerDatabases()
        {
            var results = new List<string>();

            try
            {
                using (var conn = _dataAccessBase.GetConnection())
                {
                    // Column 0 of sys.databases is the database name, which the loop reads; the
                    // four built-in SQL Server databases are filtered out.
                    var sqlQuery = "SELECT * FROM sys.databases WHERE name NOT IN ('master', 'model', 'tempdb', 'msdb')";

                    using var dataReader = _dataAccessBase.ExecuteReader(sqlQuery, conn);
                    while (dataReader.Read())
                    {
                        results.Add(_dataAccessBase.GetDbString(dataReader, 0));
                    }
                    dataReader.Close();
                }
            }
            catch (SqlException e)
            {
                throw GetHeliumDbException(e);
            }

            return results;
        }

        public IEnumerable<string> GetMySqlDatabases()
        {
            var results = new List<string>();

            try
            {
                using (var conn = _dataAccessBase.GetConnection())
                {
                    // SHOW DATABASES lists every schema the login can see, with no filter, so
                    // MySQL's own system schemas are included as well.
                    using var dataReader = _dataAccessBase.ExecuteReader("SHOW DATABASES", conn);
                    while (dataReader.Read())
                    {
                        results.Add(_dataAccessBase.GetDbString(dataReader, 0));
                    }
                    dataReader.Close();
                }
            }
            catch (MySqlException e)
            {
                throw GetHeliumDbException(e);
            }

            return results;
        }

        public IEnumerable<string> GetPostgreDatabases()
        {
            var results = new List<string>();

            try
            {
                using var conn = _dataAccessBase.GetConnection();

                // No filter is applied, so the postgres and template databases come back along
                // with the user databases.
                var sqlQuery = @"SELECT datname FROM pg_database;";

                using var dataReader = _dataAccessBase.ExecuteReader(sqlQuery, conn);
                while (dataReader.Read())
                {
                    results.Add(_dataAccessBase.GetDbString(dataReader, 0));
                }
                dataReader.Close();
            }
            catch (NpgsqlException e)
            {
                throw GetHeliumDbException(e);
            }

            return results;
        }


        /// <summary>
        /// Checks SQL Server first, then MySQL, then SQLite, and wraps the original exception in
        /// the result so its details are kept. Both the access-denied and invalid-login numbers map
        /// to DbErrorType.AccessDenied. For example, a SqlException with Number 18456 gives
        /// "Invalid login." with AccessDenied and error code 18456.
        /// </summary>
        public HeliumDbException GetHeliumDbException(DbException exception)
        {
            if (exception is SqlException sqlException)
            {
                switch (sqlException.Number)
                {
                    case SQL_SERVER_ERROR_CODE_ACCESS_DENIED:
                        return new HeliumDbException("Access to the database was denied.", DbErrorType.AccessDenied, sqlException.Number, sqlException);
                    case SQL_SERVER_ERROR_CODE_TABLE_NOT_FOUND:
                        return new HeliumDbException("Could not find one of the needed database tables.", DbErrorType.NoHeliumDatabase, sqlException.Number, sqlException);
                    case SQL_SERVER_ERROR_CODE_INSTANCE_NOT_FOUND:
                        return new HeliumDbException("Instance not found.", DbErrorType.InstanceNotFound, sqlException.Number, sqlException);
                    case SQL_SERVER_ERROR_CODE_SERVER_NOT_FOUND:
                        return new HeliumDbException("Server not found.", DbErrorType.ServerNotFound, sqlException.Number, sqlException);
                    case SQL_SERVER_ERROR_CODE_INVALID_LOGIN:
                        return new HeliumDbException("Invalid login.", DbErrorType.AccessDenied, sqlException.Number, sqlException);
                    default:
                        return new HeliumDbException("An unknown SQL Server exception occurred.", DbErrorType.UnknownWithErrorCode, sqlException.Number, sqlException);
                }
            }

            if (exception is MySqlException mySqlException)
            {
                switch (mySqlException.Number)
                {
                    case MY_SQL_ERROR_CODE_UNKNOWN_HOST:
                        return new HeliumDbException("Unknown host was provided.", DbErrorType.InstanceNotFound, mySqlException.Number, mySqlException);
                    case MY_SQL_ERROR_CODE_ACCESS_DENIED:
                        return new HeliumDbException("Access was denied.", DbErrorType.AccessDenied, mySqlException.Number, mySqlException);
                    case MY_SQL_ERROR_CODE_TABLE_NOT_FOUND:
                        return new HeliumDbException("Could not find one of the needed database tables.", DbErrorType.NoHeliumDatabase, mySqlException.Number, mySqlException);
                    default:
                        // A MySqlException with an unlisted number can wrap another MySqlException
                        // that does carry access-denied or table-not-found. The inner number picks
                        // the error type, but the outer exception's number is the one reported.
                        if (mySqlException.InnerException is MySqlException innerMySqlException)
                        {
                            switch (innerMySqlException.Number)
                            {
                                case MY_SQL_ERROR_CODE_ACCESS_DENIED:
                                    return new HeliumDbException("Access was denied.", DbErrorType.AccessDenied, mySqlException.Number, mySqlException);
                                case MY_SQL_ERROR_CODE_TABLE_NOT_FOUND:
                                    return new HeliumDbException("Could not find one of the needed database tables.", DbErrorType.NoHeliumDatabase, mySqlException.Number, mySqlException);
                            }
                        }
                        return new HeliumDbException("An unknown MySql exception occurred.", DbErrorType.UnknownWithErrorCode, mySqlException.Number, exception);
                }
            }

            if (exception is SqliteException sqliteException)
            {
                // SQLite is not matched by error number; a missing database file shows up as an
                // inner FileNotFoundException, and HResult is used as the error code.
                if (exception.InnerException is FileNotFoundException)
                {
                    return new HeliumDbException("Database file not found.", DbErrorType.DatabaseNotFound, sqliteException.HResult, sqliteException);
                }

                return new HeliumDbException("Unknown SQLite exception.", DbErrorType.UnknownWithErrorCode, sqliteException.HResult, sqliteException);
            }

            // Any other DbException, such as one from Npgsql, gets DbErrorType.Unknown and no
            // error code.
            return new HeliumDbException("An unknown database exception occurred.", DbErrorType.Unknown, exception);
        }

        public string? LastErrorMessage { get; set; }

        /// <summary>
        /// Runs lazily as an iterator: the connection opens when enumeration starts and is disposed
        /// when enumeration ends or the enumerator is disposed early. A user counts as default only
        /// when column 4 holds exactly 1.
        /// </summary>
        public IEnumerable<TagUser> GetUsers()
        {
            using var conn = _dataAccessBase.GetConnection();
            using var dataReader = _dataAccessBase.ExecuteReader(SQL_GET_USERS, conn);
            while (dataReader.Read())
            {
                yield return new TagUser
                {
                    UserId = _dataAccessBase.GetDbInteger(dataReader, 0, 0, -1),
                    VisualName = _dataAccessBase.GetDbString(dataReader, 1),
                    UserName = _dataAccessBase.GetDbString(dataReader, 2),
                    Password = _dataAccessBase.GetDbString(dataReader, 3),
                    IsDefault = _dataAccessBase.GetDbInteger(dataReader, 4, 0, -1) == 1
                };
            }
            dataReader.Close();
        }

        //get default user id
        public int GetDefaultUserId()
        {
            // FirstOrDefault stops at the first default user and disposes the iterator, which
            // closes the reader and connection without reading the remaining rows. If several
            // users are marked default, the first row returned wins.
            TagUser? user = GetUsers().FirstOrDefault(u => u.IsDefault);
            if (user == null)
                return -1;
            return user.UserId;
        }

        /// <summary>
        /// Each count is a separate query, so the three numbers are not taken from one snapshot.
        /// </summary>
        public DbInfoViewModel GetDbInfo()
        {
            return new DbInfoViewModel()
            {
                AlbumsCount = GetReleasesCount(),
                ArtistsCount = GetArtistsCount(),
                TracksCount = GetTrackCount(),
            };
        }

        /// <summary>
        /// Runs six separate scalar queries in sequence; rows changed between them can make the
        /// figures disagree slightly with each other.
        /// </summary>
        public GeneralStatisticsDto GetGeneralStatistics()
        {
            return new GeneralStatisticsDto()
            {
                NumberOfReleases = GetReleasesCount(),
                NumberOfArtists = GetArtistsCount(),
                NumberOfGenres = GetGenreCount(),
                NumberOfLabels = GetLabelsCount(),
                NumberOfTracks = GetTrackCount(),
                TotalPlaytimeSeconds = GetTotalPlaytimeSeconds()
            };
        }

        #endregion

        #region get counts

        public int GetReleasesCount()
        {
            // Albums with an empty name are not counted.
            var sqlQuery = "SELECT COUNT(Album_ID) FROM tblAlbums WHERE AlbumName <> ''";

            return _dataAccessBase.GetSimpleInteger(sqlQuery);
        }

        public int GetArtistsCount()
        {
            // Only artists with a non-empty name and at least one item in TotalItems are counted.
            var sqlQuery = "SELECT COUNT(Artist_ID) FROM tblArtists WHERE tblArtists.ArtistName <> '' AND tblArtists.TotalItems > 0";

            return _dataAccessBase.GetSimpleInteger(sqlQuery);
        }

        public int GetTrackCount()
        {
            var sqlQuery = "SELECT COUNT(Detail_ID) FROM tblDetail";

            return _dataAccessBase.GetSimpleInteger(sqlQuery);
        }

        public int GetGenreCount()
        {
            var sqlQuery = "SELECT COUNT(*) FROM tblgenres WHERE GenreName <> ''";

            return _dataAccessBase.GetSimpleInteger(sqlQuery);
        }

        public int GetLabelsCount()
        {
            var sqlQuery = "SELECT COUNT(*) FROM tblLabels where labelname<>''";

            return _dataAccessBase.GetSimpleInteger(sqlQuery);
        }

        #endregion

        public int GetTotalPlaytimeSeconds()
        {
            // Adds up songlength over every tblDetail row, with no filter.
            var sqlQuery = "select sum(songlength) from tbldetail";

            return _dataAccessBase.GetSimpleInteger(sqlQuery);
        }

        /// <summary>
        /// Builds a set of full file paths that ignores case, so two rows whose paths differ only
        /// in letter case count as one entry. Any DatabaseType other than the three listed throws
        /// before a connection is opened.
        /// </summary>
        public HashSet<string> GetAllFiles()
        {
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            string sqlQuery;
            switch (_dataAccessBase.ConnectionData.DatabaseType)
            {
                case DatabaseTypes.SQLServer:
                    sqlQuery = SQL_GET_ALL_FILES_SQLSERVER;
                    break;
                case DatabaseTypes.MySQL:
                    sqlQuery = SQL_GET_ALL_FILES_MYSQL;
                    break;
                case DatabaseTypes.SQLite:
                    // Path and file name are read apart and joined with the platform's separator.
                    sqlQuery = SQL_GET_ALL_FILES_SQLITE_PARTS;
                    break;
                default:
                    throw new Exception("Unknown database.");
            };

            using var conn = _dataAccessBase.GetConnection();
            using var dataReader = _dataAccessBase.ExecuteReader(sqlQuery, conn);
            
            while (dataReader.Read())
            {
                // Two columns come back only from the SQLite parts query, and Path.Combine joins
                // them with the running platform's separator. For example, "Music" and "a.mp3"
                // give "Music\a.mp3" on Windows and "Music/a.mp3" elsewhere. If the file name is
                // itself rooted, Path.Combine returns it alone. The other engines return one
                // pre-joined column.
                result.Add(dataReader.FieldCount > 1
                    ? System.IO.Path.Combine(_dataAccessBase.GetDbString(dataReader, 0), _dataAccessBase.GetDbString(dataReader, 1))
                    : _dataAccessBase.GetDbString(dataReader, 0));
            }

            dataReader.Close();

            return result;
        }

        #region RootPaths

        /// <summary>
        /// Lazy iterator like GetUsers; AutoSync is true only when the stored value is 1.
        /// </summary>
        public IEnumerable<RootPath> GetRootPaths()
        {
            var sqlQuery = "SELECT AddPath_ID, Path, AutoSync FROM tblAddPaths";
            using var conn = _dataAccessBase.GetConnection();
            using var dataReader = _dataAccessBase.ExecuteReader(sqlQuery, conn);
            
            while (dataReader.Read())
            {
                yield return new RootPath()
                {
                    Id = _dataAccessBase.GetDbInteger(dataReader, 0, 0, -1),
                    Path = _dataAccessBase.GetDbString(dataReader, 1),
                    AutoSync = _dataAccessBase.GetDbInteger(dataReader, 2, 0, -1) == 1
                };
            }
            dataReader.Close();
        }

        public int AddRootPath(RootPath rootPath)
        {
            // AutoSync is stored as an integer: 1 for true, 0 for false.
            var autosync = rootPath.AutoSync ? 1 : 0;

            var parameters = new List<DatabaseParameter>
            {
                new("@path", rootPath.Path),
                new("@autosync", autosync)
            };
            // The new row's Id is not in the INSERT; the helper returns the row id the database
            // assigns, and that value is what the method returns.
            var newAutoPlaylistId = _dataAccessBase.ExecuteQueryWithRowIdResult(
                "INSERT INTO tblAddPaths (Path, AutoSync) VALUES (@path, @autosync);",
                parameters);

            return newAutoPlaylistId;
        }

        public void UpdateRootPath(RootPath rootPath)
        {
            var autosync = rootPath.AutoSync ? 1 : 0;

            var parameters = new List<DatabaseParameter>
            {
                new("@path", rootPath.Path),
                new("@autosync", autosync),
                new("@rootpathid", rootPath.Id)
            };
            // Matches by Id only; if no row has that AddPath_ID, the UPDATE changes nothing and no
            // error is raised here.
            _dataAccessBase.ExecuteNonQuery("UPDATE tblAddPaths SET Path = @path, AutoSync = @autosync WHERE AddPath_ID = @rootpathid", parameters);
        }

        public void DeleteRootPath(int folderId)
        {
            var sqlQuery = "DELETE FROM tblAddPaths WHERE AddPath_ID = @folderId";

            var parameters = new List<DatabaseParameter>
            {
                new("@folderId", folderId)
            };
            _dataAccessBase.ExecuteNonQuery(sqlQuery, parameters);
        }

        #endregion

        /// <summary>
        /// Empties the library tables, starting with the _x_Detail link tables and then tblDetail,
        /// before the genre, label, album, artist and rating tables those rows point to. Each
        /// DELETE is its own call. tblPlaylists keeps its rows whose System column is nonzero;
        /// every other listed table is emptied completely.
        /// </summary>
        public void CleanDatabase()
        {
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblGenre_x_Detail");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblArtist_x_Detail");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblLabels_x_Detail");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblCategory_x_Detail");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblDetail");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblGenres");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblAddPaths");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblLabels");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblAlbumRating");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblAlbums");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblArtistRating");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblArtistRelations");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblArtists");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblID");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblRating");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblEntries");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblPlaylistFolders");
            _dataAccessBase.ExecuteNonQuery("DELETE FROM tblPlaylists WHERE System = 0");
        }

        public IDictionary<string, string> GetTexts()
        {
            var sqlQuery = "SELECT TextKey, value FROM tblTexts";
            var results = new Dictionary<string, string>();

            using var conn = _dataAccessBase.GetConnection();
            using var dataReader = _dataAccessBase.ExecuteReader(sqlQuery, conn);
            while (dataReader.Read())
            {
                // Each key gets a leading underscore, so the TextKey "Title" becomes "_Title".
                // Dictionary.Add throws ArgumentException if two rows share a TextKey.
                results.Add("_" + _dataAccessBase.GetDbString(dataReader, 0), _dataAccessBase.GetDbString(dataReader, 1));
            }
            dataReader.Close();
            
            return results;
        }

        /// <summary>
        /// Reads release years from tblAlbums; GetYearsForTemperature reads relyear from tblDetail
        /// instead.
        /// </summary>
        public IEnumerable<int> GetYears()
        {
            var sqlQuery = YEARS_SQL;
            var results = new List<int>();

            using var conn = _dataAccessBase.GetConnection();
            using var dataReader = _dataAccessBase.ExecuteReader(sqlQuery, conn);
            while (dataReader.Read())
            {
                results.Add(_dataAccessBase.GetDbInteger(dataReader, 0));
            }
            dataReader.Close();
            
            return results;
        }

        #region Metadata lists

        private const string RELEASE_TYPES_SQL = "SELECT DISTINCT Releasetype FROM tblAlbums WHERE Releasetype IS NOT NULL ORDER BY Releasetype";
        private const string SERIES_SQL = "SELECT DISTINCT PartOfSeries FROM tblAlbums WHERE PartOfSeries IS NOT NULL AND PartOfSeries <> '' ORDER BY PartOfSeries";
        private const string INITIAL_KEYS_SQL = "SELECT DISTINCT tkey FROM tblDetail WHERE tkey IS NOT NULL AND tkey <> '' ORDER BY tkey";
        private const string TEMPERATURES_SQL = "SELECT DISTINCT temperature FROM tblDetail WHERE temperature IS NOT NULL";
        private const string YEARS_FOR_TEMPERATURE_SQL = "SELECT DISTINCT relyear FROM tblDetail WHERE temperature >= @from AND temperature < @to AND relyear > 0 ORDER BY relyear";

        /// <summary>
        /// These four caches stay null until PopulateMetaDataConstraints runs, and they are
        /// refreshed only when it is called again.
        /// </summary>
        private List<int> _releaseTypes;
        private List<string> _series;
        private List<string> _initialKeys;
        private List<int> _temperatures;

        public IEnumerable<int> GetReleaseTypes()
        {
            // A null cache triggers a reload of all four lists, so the first getter called pays
            // for every metadata query.
            if (_releaseTypes == null)
                PopulateMetaDataConstraints();
            return _releaseTypes;
        }

        public IEnumerable<string> GetSeries()
        {
            if (_series == null)
                PopulateMetaDataConstraints();
            return _series;
        }

        public IEnumerable<string> GetInitialKeys()
        {
            if (_initialKeys == null)
                PopulateMetaDataConstraints();
            return _initialKeys;
        }

        /// <summary>
        /// The whole temperatures the tracks have: a stored 6.5 counts as 6.
        /// </summary>
        public IEnumerable<int> GetTemperatures()
        {
            if (_temperatures == null)
                PopulateMetaDataConstraints();
            return _temperatures;
        }

        /// <summary>
        /// The release years of the tracks with the whole temperature (stored values from t up to
        /// t + 1), ascending.
        /// </summary>
        public IEnumerable<int> GetYearsForTemperature(int temperature)
        {
            // This query is not cached, unlike the lists above; it runs on every call.
            var results = new List<int>();
            using var conn = _dataAccessBase.GetConnection();
            using var dataReader = _dataAccessBase.ExecuteReader(YEARS_FOR_TEMPERATURE_SQL,
                [new DatabaseParameter("@from", temperature), new DatabaseParameter("@to", temperature + 1)], conn);
            while (dataReader.Read())
            {
                results.Add(_dataAccessBase.GetDbInteger(dataReader, 0));
            }
            return results;
        }

        /// <summary>
        /// Reads the release types, series, initial keys and temperatures the getters above return.
        /// </summary>
        public void PopulateMetaDataConstraints()
        {
            // Each list is read through its own connection; an exception partway leaves the lists
            // assigned before it filled and the later ones as they were.
            _releaseTypes = ReadColumn(RELEASE_TYPES_SQL, (reader) => _dataAccessBase.GetDbInteger(reader, 0));
            _series = ReadColumn(SERIES_SQL, (reader) => _dataAccessBase.GetDbString(reader, 0));
            _initialKeys = ReadColumn(INITIAL_KEYS_SQL, (reader) => _dataAccessBase.GetDbString(reader, 0));
            // The database returns distinct raw values, so flooring can create duplicates. Stored
            // 6.2 and 6.7 both become 6, which is why Distinct and the ascending sort run after
            // the conversion. Math.Floor rounds toward negative infinity, so -0.5 becomes -1.
            _temperatures = ReadColumn(TEMPERATURES_SQL, (reader) => (int)Math.Floor(Convert.ToDouble(reader.GetValue(0))))
                .Distinct().OrderBy(t => t).ToList();
        }

        /// <summary>
        /// Calls the read delegate once per row, in the order the query returns, and disposes the
        /// reader and connection before returning. An empty result gives an empty list, not null.
        /// </summary>
        private List<T> ReadColumn<T>(string sqlQuery, Func<DbDataReader, T> read)
        {
            var results = new List<T>();
            using var conn = _dataAccessBase.GetConnection();
            using var dataReader = _dataAccessBase.ExecuteReader(sqlQuery, conn);
            while (dataReader.Read())
            {
                results.Add(read(dataReader));
            }
            return results;
        }

        /// <summary>
        /// Creates tblSyncJournal (and its index) when the library database has none, with the data
        /// layer's DDL for the engine.
        /// </summary>
        public void EnsureSyncJournalTable()
        {
            // The helper gets the engine type, a DDL helper built from the same connection data,
            // and two callbacks: one runs a scalar query as an int and one runs a statement. It
            // uses these to check for the table and create it.
            SyncJournalHelper.EnsureSyncJournalTable(_dataAccessBase.ConnectionData.DatabaseType,
                new CreateDatabaseHelper(new DatabaseHelpers(_dataAccessBase.ConnectionData)),
                sql => _dataAccessBase.ExecuteScalarAsInt(sql), sql => _dataAccessBase.ExecuteNonQuery(sql));
        }


        #endregion
    }
}
