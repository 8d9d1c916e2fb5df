/*
 * Reads and writes the music library database through the inherited RepositoryBase helpers. It
 * covers play history, replay gain, users, templates, custom texts, rating repair, schema
 * upgrades, validation, backup and restore. Many methods build SQL text and run it on the
 * repository's own connection, branching on Connection.DatabaseType where engines differ in syntax
 * or command classes. Methods that take a ConnectionData open a separate RepositoryBase or a raw
 * provider connection for that target, so they can probe or change a database other than the one
 * in use. Many statements read HeliumGlobal.Instance for the active user, and the custom text
 * methods use tblTexts keys that the upgrade steps seed.
 */
using Helium.App.Models;
using Helium.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using Helium.App.Dal.Helpers;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.Dal.Core;
using Helium.Dal.Core.Repositories.Base;
using Helium.Models;
using Helium.App.Models.Helpers;
using MySqlConnector;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using NeonScripting.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sql;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Npgsql;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using IMT = ZalreLia.Abstractions.Models;
using ConnectionData = Helium.App.Models.Types.ConnectionData;
using UserPermissions = Helium.Abstractions.Models.UserPermissions;

namespace Helium.Dal.Repositories
{
    public partial class GeneralRepository : RepositoryBase
    {
        #region SQL and property definitions

        /// <summary>
        /// Placeholders run server, user, password, port, database; the string ends with a
        /// semicolon so callers can append further options, such as the charset settings, directly.
        /// </summary>
        const string CON_STR_MYSQL = "server={0};user={1};pwd={2};port={3};database={4};";
        /// <summary>
        /// Updates every row of tblVersion, since there is no WHERE clause; each upgrade step
        /// stamps its target version through it, and UpgradeDatabase re-reads that value to decide
        /// the next step.
        /// </summary>
        const string SQL_UPDATE_VERSION = "UPDATE tblVersion SET version='{0}'";
        /// <summary>
        /// Windows integrated authentication with a 10-second connect timeout; {0} is the server
        /// and {1} the catalog. TestSqlServerConnection uses it when the username is empty.
        /// </summary>
        private const string CONNECTION_STRING_SQLSERVER = "Data Source={0};Initial Catalog={1};Integrated Security=True;Connection Timeout=10";
        /// <summary>
        /// SQL authentication variant; the user and password placeholders sit inside double quotes
        /// within the connection string.
        /// </summary>
        private const string CONNECTION_STRING_SQLSERVER_SQL_AUTH = "Data Source={0};Initial Catalog={1};User ID=\"{2}\";Password=\"{3}\";Connection Timeout=10";
        /// <summary>
        /// {0} is not wrapped in quotes here, so the caller must pass an already quoted key, as
        /// GetTblText does with DbHelpers.QuotedArg.
        /// </summary>
        const string SQL_GET_FROM_TBLTEXT = "SELECT Value FROM tblTexts WHERE TextKey={0}";
        /// <summary>
        /// The two placeholders differ: {0} is inserted bare and must arrive quoted, while {1}
        /// already sits inside single quotes and takes the raw key. UpdateTblText follows that
        /// split.
        /// </summary>
        const string SQL_UPDATE_TBLTEXT = "UPDATE tblTexts SET value={0} WHERE TextKey='{1}'";

        #endregion


        #region Constructor

        /// <summary>
        /// Passes the connection and logger to RepositoryBase, whose ExecuteReader, ExecuteScalar
        /// and ExecuteNonQuery helpers the instance methods here use for their statements.
        /// </summary>
        public GeneralRepository(IConnection connection, IExtendedLogging extendedLogging) : base(connection, extendedLogging)
        {
            
        }

        #endregion

        #region Methods

        /// <summary>
        /// Snaps stored ratings onto the rating scale: any value that RatingHelper.IsExactRating
        /// rejects is rewritten to RatingHelper.GetClosestRating of that value.
        /// </summary>
        public void HouseKeepRatings()
        {
            // First find all distinct ratings...
            var ratingsSet = new HashSet<int>();
            string sql = "SELECT DISTINCT rating FROM tblRating";
            // The reader is fully drained and disposed before any UPDATE runs, so the updates
            // never share the connection with an open reader.
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                    ratingsSet.Add(DbHelpers.GetDbInt(dr, 0));
            }

            // Then check each rating whether it is a valid point in rating scale...
            foreach (var rating in ratingsSet)
            {
                // Each rating is cast to byte for the helper calls, so both the check and the
                // replacement work on the byte value.
                if (!RatingHelper.IsExactRating((byte)rating))
                {
                    // One UPDATE per distinct bad value rewrites every row holding that value at
                    // once, rather than row by row.
                    sql = string.Format($"UPDATE tblRating SET rating={RatingHelper.GetClosestRating((byte)rating)} WHERE rating={rating}");
                    ExecuteNonQuery(sql);
                }
            }
        }

        /// <summary>
        /// Records one play of a track for the active user and returns the track's new play
        /// counter. It returns 0 if the track id is not in tblDetail or if an IOException is
        /// thrown; other exceptions propagate to the caller.
        /// </summary>
        public int PostToHistory(int detailId, DateTime dateTime)
        {
            try
            {
                // First check that the detailId can be found in the tables...
                string sql = string.Format($"SELECT Detail_id FROM tblDetail WHERE detail_id={detailId}");
                // A null or DBNull scalar means no tblDetail row has this id; returning 0 here
                // writes nothing to either table.
                var val = ExecuteScalar(sql);
                if (val == null || val is System.DBNull)
                    return 0;

                // The same timestamp feeds the history insert and the LastPlayed update below, so
                // both tables agree on the play time.
                var lt = dateTime;
                // This insert is parameterized, so the date is passed as a typed value rather than
                // formatted into the text; the same @ names are used for every engine.
                sql = "INSERT INTO tblHistory (Detail_ID, PlayedDate, User_ID) VALUES (@detailId, @playedDate, @userId)";

                DbCommand cmd = null;

                // Each engine needs its own command class, bound to the shared DatabaseConnection
                // cast to the matching connection type; if DatabaseType does not match the real
                // connection, the cast throws.
                switch (Connection.DatabaseType)
                {
                    case DatabaseTypes.SQLServerCompact:
                        cmd = new SqlCeCommand(sql, (SqlCeConnection)Connection.DatabaseConnection);
                        break;
                    case DatabaseTypes.SQLServer:
                        // CommandTimeout is in seconds for SqlCommand; only the SQL Server branch
                        // sets it.
                        cmd = new SqlCommand(sql, (SqlConnection)Connection.DatabaseConnection) { CommandTimeout = 9999};
                        break;
                    case DatabaseTypes.MySQL:
                        cmd = new MySqlCommand(sql, (MySqlConnection)Connection.DatabaseConnection);
                        break;
                    case DatabaseTypes.SQLite:
                        cmd = new SqliteCommand(sql, (SqliteConnection)Connection.DatabaseConnection);
                        break;
                    case DatabaseTypes.PostgreSQL:
                        cmd = new NpgsqlCommand(sql, (NpgsqlConnection)Connection.DatabaseConnection);
                        break;
                }

                cmd.Parameters.Clear();

                // Parameters are added through the concrete command type because AddWithValue is
                // defined on each provider's parameter collection, not on the
                // DbParameterCollection base.
                switch (Connection.DatabaseType)
                {
                    case DatabaseTypes.SQLServerCompact:
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@playedDate", lt);
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@userId", HeliumGlobal.Instance.ActiveUserId);
                        break;
                    case DatabaseTypes.SQLServer:
                        ((SqlCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                        ((SqlCommand)cmd).Parameters.AddWithValue("@playedDate", lt);
                        ((SqlCommand)cmd).Parameters.AddWithValue("@userId", HeliumGlobal.Instance.ActiveUserId);
                        break;
                    case DatabaseTypes.MySQL:
                        ((MySqlCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                        ((MySqlCommand)cmd).Parameters.AddWithValue("@playedDate", lt);
                        ((MySqlCommand)cmd).Parameters.AddWithValue("@userId", HeliumGlobal.Instance.ActiveUserId);
                        break;
                    case DatabaseTypes.SQLite:
                        ((SqliteCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                        ((SqliteCommand)cmd).Parameters.AddWithValue("@playedDate", lt);
                        ((SqliteCommand)cmd).Parameters.AddWithValue("@userId", HeliumGlobal.Instance.ActiveUserId);
                        break;
                    case DatabaseTypes.PostgreSQL:
                        ((NpgsqlCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                        ((NpgsqlCommand)cmd).Parameters.AddWithValue("@playedDate", lt);
                        ((NpgsqlCommand)cmd).Parameters.AddWithValue("@userId", HeliumGlobal.Instance.ActiveUserId);
                        break;
                }

                // The raw command does not go through the base helpers, so the connection is
                // opened here if it is still closed.
                if (cmd.Connection.State == ConnectionState.Closed)
                    cmd.Connection.Open();
                cmd.ExecuteNonQuery();

                // Now post to tblDetail also
                sql = string.Format($"SELECT playcounter FROM tblDetail WHERE detail_Id={detailId}");
                // If the reader returns no row, the counter stays 0 and is written as 1 after the
                // increment.
                int playCounter = 0;

                using (var dr = ExecuteReader(sql))
                {
                    while (dr.Read())
                    {
                        // This counter is the single value stored on the track for all users;
                        // GetPlayCounter instead counts history rows per user.
                        playCounter = DbHelpers.GetDbInt(dr, 0);
                    }
                }

                // Example: a stored counter of 4 becomes 5, which is written back and returned.
                playCounter++;

                // Writes LastPlayed and PlayCounter in one statement, matching on Detail_ID with
                // the same parameter style as the history insert.
                sql = "UPDATE tblDetail SET LastPlayed=@playedDate, PlayCounter=@playCounter WHERE Detail_ID=@detailId";

                cmd = null;

                // Same per-engine command construction as for the insert, bound to the same
                // DatabaseConnection.
                switch (Connection.DatabaseType)
                {
                    case DatabaseTypes.SQLServerCompact:
                        cmd = new SqlCeCommand(sql, (SqlCeConnection)Connection.DatabaseConnection);
                        break;
                    case DatabaseTypes.SQLServer:
                        cmd = new SqlCommand(sql, (SqlConnection)Connection.DatabaseConnection) { CommandTimeout = 9999};
                        break;
                    case DatabaseTypes.MySQL:
                        cmd = new MySqlCommand(sql, (MySqlConnection)Connection.DatabaseConnection);
                        break;
                    case DatabaseTypes.SQLite:
                        cmd = new SqliteCommand(sql, (SqliteConnection)Connection.DatabaseConnection);
                        break;
                    case DatabaseTypes.PostgreSQL:
                        cmd = new NpgsqlCommand(sql, (NpgsqlConnection)Connection.DatabaseConnection);
                        break;
                }

                cmd.Parameters.Clear();

                switch (Connection.DatabaseType)
                {
                    case DatabaseTypes.SQLServerCompact:
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@playedDate", lt);
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@playCounter", playCounter);
                        break;
                    case DatabaseTypes.SQLServer:
                        ((SqlCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                        ((SqlCommand)cmd).Parameters.AddWithValue("@playedDate", lt);
                        ((SqlCommand)cmd).Parameters.AddWithValue("@playCounter", playCounter);
                        break;
                    case DatabaseTypes.MySQL:
                        ((MySqlCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                        ((MySqlCommand)cmd).Parameters.AddWithValue("@playedDate", lt);
                        ((MySqlCommand)cmd).Parameters.AddWithValue("@playCounter", playCounter);
                        break;
                    case DatabaseTypes.SQLite:
                        ((SqliteCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                        ((SqliteCommand)cmd).Parameters.AddWithValue("@playedDate", lt);
                        ((SqliteCommand)cmd).Parameters.AddWithValue("@playCounter", playCounter);
                        break;
                    case DatabaseTypes.PostgreSQL:
                        ((NpgsqlCommand)cmd).Parameters.AddWithValue("@detailId", detailId);
                        ((NpgsqlCommand)cmd).Parameters.AddWithValue("@playedDate", lt);
                        ((NpgsqlCommand)cmd).Parameters.AddWithValue("@playCounter", playCounter);
                        break;
                }

                cmd.ExecuteNonQuery();

                // The return is the incremented value, so callers see a counter that includes this
                // play.
                return playCounter;
            }
            catch (IOException)
            {
                // Only IOException is turned into 0; a database exception is not caught by this
                // handler.
                return 0;
            }
        }

        /// <summary>
        /// Reads a track's lyrics text on a thread-pool task and awaits it. It returns an empty
        /// string when there is no row or when any exception is thrown.
        /// </summary>
        public async Task<string> LyricsForTrack(int detailId)
        {
            try
            {
                // The lambda assigns this captured local, and the method reads it only after
                // awaiting the task, so the write is complete before the return.
                string res = string.Empty;

                Task t = Task.Factory.StartNew(() =>
                    {
                        string sql = string.Format($"SELECT lyrics FROM tblLyrics WHERE detail_id={detailId}");
                        using (var dr = ExecuteReader(sql))
                        {
                            while (dr.Read())
                            {
                                res = DbHelpers.GetDbString(dr, 0);
                                // The break stops after the first row, so extra tblLyrics rows for
                                // the same track are ignored.
                                break;
                            }
                        }
                    });

                // Awaiting rethrows any exception from the task body, which the catch below turns
                // into an empty string.
                await t;

                return res;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Picks the gain to apply: the track gain if it is usable, otherwise the album gain,
        /// otherwise 1.0. A value is usable when it is non-zero and below 100.
        /// </summary>
        public double GetReplayGain(int detailId)
        {
            double track_gain = 0.0;
            double album_gain = 0.0;


            string sql = string.Format($"SELECT track_gain, album_gain FROM tblDetail WHERE detail_id={detailId}");


            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    // Both gains come from the same first row; later rows for the id are not read.
                    track_gain = DbHelpers.GetDbFloat(dr, 0);
                    album_gain = DbHelpers.GetDbFloat(dr, 1);
                    break;
                }
            }


            // Example: track 0.0 and album -3.2 returns -3.2; track 120 and album 0 returns 1.0;
            // track -1.5 returns -1.5, since negative values pass both tests.
            if ((track_gain != 0.0) && (track_gain < 100))
                return track_gain;
            else if ((album_gain != 0.0) && (album_gain < 100))
                return album_gain;
            else
                return 1.0;
        }

        /// <summary>
        /// Same rule as GetReplayGain applied to the track gain alone: it returns 1.0 when that
        /// gain is 0, or 100 and above.
        /// </summary>
        public double GetTrackReplayGain(int detailId)
        {
            double track_gain = 0.0;

            string sql = string.Format($"SELECT track_gain, album_gain FROM tblDetail WHERE detail_id={detailId}");

            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    track_gain = DbHelpers.GetDbFloat(dr, 0);
                    break;
                }
            }

            if ((track_gain != 0.0) && (track_gain < 100))
                return track_gain;
            else
                return 1.0;
        }

        /// <summary>
        /// Album-gain counterpart: takes column 1 of the first row and returns it when it is
        /// non-zero and below 100, otherwise 1.0.
        /// </summary>
        public double GetAlbumReplayGain(int detailId)
        {
            double album_gain = 0.0;

            string sql = string.Format($"SELECT track_gain, album_gain FROM tblDetail WHERE detail_id={detailId}");

            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    album_gain = DbHelpers.GetDbFloat(dr, 1);
                    break;
                }
            }

            if ((album_gain != 0.0) && (album_gain < 100))
                return album_gain;
            else
                return 1.0;
        }


        /// <summary>
        /// Returns the latest play time of a track for a given user, or null when that user has no
        /// history rows for it.
        /// </summary>
        public DateTime? GetLastPlayedTime(int detailId, int userId)
        {
            string sql = string.Format($"select max(PlayedDate) from tblHistory where detail_id={detailId} and user_id={userId}");

            DateTime? value = null;
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    // MAX over no rows still yields one row holding NULL, so this check is what
                    // keeps the result null for unplayed tracks.
                    if (!dr.IsDBNull(0))
                        value = dr.GetDateTime(0);
                }
            }
            return value;
        }

        /// <summary>
        /// Counts this user's history rows for the track. COUNT without GROUP BY always returns a
        /// row, so an unplayed track yields 0 rather than the -1 handed to ExecuteScalarAsInt.
        /// </summary>
        public int GetPlayCounter(int detailId, int userId)
        {
            string sql = string.Format($"select count(PlayedDate) from tblHistory where detail_id={detailId} and user_id={userId}");

            return ExecuteScalarAsInt(sql, -1);
        }

        /// <summary>
        /// Collects every track's full path (path, backslash, filename) into a set that ignores
        /// case, so two rows that differ only in letter case count as one file.
        /// </summary>
        public HashSet<string> GetAllFiles()
        {
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            string sql = String.Empty;
            // Each engine needs its own concatenation: + for SQL Server Compact, CONCAT for SQL
            // Server and MySQL, and || for SQLite.
            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    sql = "select tblDetail.Path + '\\' + tblDetail.Filename FROM tblDetail";
                    break;
                case DatabaseTypes.SQLServer:
                    sql = "select CONCAT(tblDetail.Path, '\\', tblDetail.Filename) FROM tblDetail";
                    break;
                case DatabaseTypes.MySQL:
                    // MySQL treats backslash as an escape inside string literals, so this C# text
                    // sends two backslashes to produce one; the other branches send a single
                    // backslash.
                    sql = "select CONCAT(tblDetail.Path, '\\\\', tblDetail.Filename) FROM tblDetail";
                    break;
                case DatabaseTypes.SQLite:
                    sql = "select tblDetail.Path || '\\' || tblDetail.Filename FROM tblDetail";
                    break;
            }

            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    result.Add(DbHelpers.GetDbString(dr, 0));
                }
            }

            return result;
        }

        /// <summary>
        /// Loads all tblUser rows into HeliumUser objects and hands the whole list to the user
        /// manager in one Populate call.
        /// </summary>
        public void PopulateUserManager(ZalreLia.Abstractions.Interfaces.IUserManager userManager)
        {
            var users = new List<HeliumUser>();

            string sql = "SELECT User_ID, VisualName, UserName, UserPassword, DefaultUser FROM tblUser";
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    // DefaultUser is read as an int, and only the value 1 marks the default user;
                    // 0 or any other number gives false.
                    var user =
                        new HeliumUser
                        {
                            UserId = DbHelpers.GetDbInt(dr, 0),
                            VisualName = DbHelpers.GetDbString(dr, 1),
                            UserName = DbHelpers.GetDbString(dr, 2),
                            Password = DbHelpers.GetDbString(dr, 3),
                            IsDefault = DbHelpers.GetDbInt(dr, 4) == 1
                        };
                    users.Add(user);
                }
            }

            userManager.Populate(users);
        }

        #region HouseKeeping

        /// <summary>
        /// Builds the status bar counts of tracks, named albums and artists. On any exception it
        /// returns the helper with only the counts that were assigned before the failure.
        /// </summary>
        public StatusBarHelper StatusbarData
        {
            get
            {
                var sbh = new StatusBarHelper();
                try
                {
                    string sql = "SELECT Count(Detail_id) FROM tblDetail";
                    var tracks = ExecuteScalar(sql);

                    // Albums with an empty AlbumName are left out of the count.
                    sql = "SELECT Count(Album_id) FROM tblAlbums WHERE AlbumName <> ''";
                    var albums = ExecuteScalar(sql);

                    sql = "SELECT Count(Artist_id) FROM tblArtists";
                    var artists = ExecuteScalar(sql);

                    // MySQL and SQLite return COUNT as a long, while the other engines return an
                    // int. The object has to be unboxed to its exact type before narrowing, or the
                    // cast throws.
                    if (Connection.DatabaseType == DatabaseTypes.MySQL || Connection.DatabaseType == DatabaseTypes.SQLite)
                    {
                        sbh.Tracks = (int)((long)tracks);
                        sbh.Albums = (int)((long)albums);
                        sbh.Artists = (int)((long)artists);
                    }
                    else
                    {
                        sbh.Tracks = (int)tracks;
                        sbh.Albums = (int)albums;
                        sbh.Artists = (int)artists;
                    }
                    
                }
                catch
                {
                }
                return sbh;
            }
        }

        /// <summary>
        /// Opens a separate repository on the given connection data and reports that an upgrade is
        /// needed whenever the stored version string is anything other than exactly "12.00".
        /// Exceptions from connecting or querying propagate.
        /// </summary>
        public bool NeedsUpgrade(ConnectionData cd)
        {
            IConnection conn = new Connection(cd);
            var rp = new RepositoryBase(conn, HeliumGlobal.Instance);

            var vr = rp.ExecuteScalarAsString("SELECT version FROM tblVersion");
            if (vr != "12.00")
                return true;
            return false;
        }

        /// <summary>
        /// The exact complement of NeedsUpgrade: true only for the version string "12.00". A
        /// failing connection or query throws rather than returning false.
        /// </summary>
        public bool IsValidDatabase(ConnectionData cd)
        {
            IConnection conn = new Connection(cd);
            var rp = new RepositoryBase(conn, HeliumGlobal.Instance);

            var vr = rp.ExecuteScalarAsString("SELECT version FROM tblVersion");
            if (vr == "12.00")
                return true;
            return false;
        }

        /// <summary>
        /// Accepts only databases stamped exactly "11.08". Any exception is caught, its message is
        /// returned through message, and the result is false.
        /// </summary>
        public bool IsValidImportDatabase(ConnectionData cd, out string message)
        {
            message = string.Empty;

            try
            {
                IConnection conn = new Connection(cd);
                var rp = new RepositoryBase(conn, HeliumGlobal.Instance);

                var vr = rp.ExecuteScalarAsString("SELECT version FROM tblVersion");
                if (vr == "11.08")
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Compares the version numerically instead of as text and accepts 11.09 and later.
        /// Example: "11.10" parses to 11.1, which is at least 11.09, so the result is true; "11.08"
        /// gives false.
        /// </summary>
        public bool IsValidNeonDatabase(ConnectionData cd, out string message)
        {
            message = string.Empty;

            try
            {
                IConnection conn = new Connection(cd);
                var rp = new RepositoryBase(conn, HeliumGlobal.Instance);

                var vr = rp.ExecuteScalarAsString("SELECT version FROM tblVersion");
                double dbVer = 0;
                try
                {
                    // InvariantCulture makes the dot the decimal separator whatever the machine
                    // locale; an unparseable value leaves dbVer at 0, which fails the test.
                    dbVer = double.Parse(vr, CultureInfo.InvariantCulture);
                }
                catch
                {
                }
                return dbVer >= 11.09;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Treats a database as old when its version is 11.08 or below. Any failure to read or
        /// parse the version leaves 0, so an unreadable version also counts as old.
        /// </summary>
        public bool IsOldDatabase(ConnectionData cd)
        {
            IConnection conn = new Connection(cd);
            var rp = new RepositoryBase(conn, HeliumGlobal.Instance);

            double version = 0;
            try
            {
                // The scalar is cast directly to string, so a non-string value throws and falls
                // into the catch, giving 0.
                var vr = (string)rp.ExecuteScalar("SELECT version FROM tblVersion");
                version = double.Parse(vr, CultureInfo.InvariantCulture);
            }
            catch
            {
            }

            return version <= 11.08;
        }

        public void GetMySqlInstances()
        {
            var instances = SqlDataSourceEnumerator.Instance.GetDataSources();

            foreach (DataRow row in instances.Rows)
            {
                foreach (DataColumn col in instances.Columns)
                {
                }
            }
        }

        public bool ConnectTest(ConnectionData cd)
        {
            IConnection conn = new Connection(cd);
            var rp = new RepositoryBase(conn, HeliumGlobal.Instance);

            bool connected = false;

            if (cd.DatabaseType == DatabaseTypes.SQLServer)
            {
                try
                {
                    var dbVersion = (string)rp.ExecuteScalar("SELECT @@version");
                    connected = true;
                }
                catch (Exception)
                {
                    connected = false;
                }
            }
            else if (cd.DatabaseType == DatabaseTypes.MySQL)
            {
                try
                {
                    var dbVersion = (string)rp.ExecuteScalar("show databases");
                    connected = true;
                }
                catch (Exception)
                {
                    connected = false;
                }
            }

            return connected;
        }

        /// <summary>
        /// Lists the server's databases and checks for databaseName, ignoring case. Only SQL Server
        /// and MySQL are handled; any other type, or any exception, gives false.
        /// </summary>
        public bool CheckIfDatabaseExists(ConnectionData cd, string databaseName)
        {
            IConnection conn = new Connection(cd);
            RepositoryBase rp = new RepositoryBase(conn, HeliumGlobal.Instance);

            bool connected = false;

            if (cd.DatabaseType == DatabaseTypes.SQLServer)
            {
                try
                {
                    List<string> databases = new List<string>();

                    string sql = "SELECT name FROM sys.databases";
                    using (var dr = rp.ExecuteReader(sql))
                    {
                        while (dr.Read())
                        {
                            databases.Add(DbHelpers.GetDbString(dr, 0).ToUpper());
                        }
                    }

                    var s = databases.FirstOrDefault(x => x.Equals(databaseName, StringComparison.InvariantCultureIgnoreCase));
                    connected = s != null;
                }
                catch (Exception)
                {
                    connected = false;
                }
            }

            if (cd.DatabaseType == DatabaseTypes.MySQL)
            {
                try
                {
                    List<string> databases = new List<string>();

                    string sql = "show databases";
                    using (var dr = rp.ExecuteReader(sql))
                    {
                        while (dr.Read())
                        {
                            databases.Add(DbHelpers.GetDbString(dr, 0).ToUpper());
                        }
                    }

                    var s = databases.FirstOrDefault(x => x.Equals(databaseName, StringComparison.InvariantCultureIgnoreCase));
                    connected = s != null;
                }
                catch (Exception)
                {
                    connected = false;
                }
            }

            return connected;
        }

        /// <summary>
        /// Reports true when the SQL Server major version is below 12, and also when the version
        /// cannot be read or parsed.
        /// </summary>
        public bool IsOldSqlServerEngine(ConnectionData cd)
        {
            // Connects to Master rather than the target catalog, so the check works even when the
            // target database does not exist yet.
            cd.Database = "Master";
            IConnection conn = new Connection(cd);
            RepositoryBase rp = new RepositoryBase(conn, HeliumGlobal.Instance);

            string sql = "SELECT SERVERPROPERTY('productversion')";

            try
            {
                var s = rp.ExecuteScalarAsString(sql);
                if (string.IsNullOrEmpty(s))
                    return true;

                // Takes the digits before the first dot. Example: "15.0.2000.5" gives 15, so the
                // result is false; "11.0.7001.0" gives 11, so true. A string without a dot makes
                // Substring throw, which the catch maps to true.
                int mainVersion = int.Parse(s.Substring(0, s.IndexOf(".")));

                if (mainVersion < 12)
                    return true;

                return false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Drops the database named in cd. The name is read before cd.Database is switched to
        /// Master, because SQL Server cannot drop a database while it is the current one.
        /// </summary>
        public bool DeleteSqlServerDatabase(ConnectionData cd)
        {
            string dbName = cd.Database;
            cd.Database = "Master";
            IConnection conn = new Connection(cd);
            RepositoryBase rp = new RepositoryBase(conn, HeliumGlobal.Instance);

            // Brackets delimit the name and each ] inside it is doubled, so "My]Db" becomes
            // [My]]Db]; a null name becomes an empty one.
            string sql = $"DROP DATABASE [{(dbName ?? string.Empty).Replace("]", "]]")}]";

            try
            {
                rp.ExecuteNonQuery(sql);
                return true;
            }
            catch
            {
                // Any failure, including a database that does not exist, is reported as false with
                // no message.
                return false;
            }
        }

        /// <summary>
        /// MySQL counterpart: reads the name, connects to the mysql system database and drops the
        /// target. Backticks delimit the name, and each backtick inside it is doubled.
        /// </summary>
        public bool DeleteMySqlDatabase(ConnectionData cd)
        {
            string dbName = cd.Database;
            cd.Database = "mysql";
            IConnection conn = new Connection(cd);
            RepositoryBase rp = new RepositoryBase(conn, HeliumGlobal.Instance);

            string sql = $"DROP DATABASE `{(dbName ?? string.Empty).Replace("`", "``")}`";

            try
            {
                rp.ExecuteNonQuery(sql);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Succeeds when tblVersion can be read on the given connection, for SQL Server Compact,
        /// SQL Server and MySQL; any other type returns false. The version value itself is not
        /// checked.
        /// </summary>
        public bool ConnectTestToDatabase(ConnectionData cd)
        {
            IConnection conn = new Connection(cd);
            var rp = new RepositoryBase(conn, HeliumGlobal.Instance);

            bool connected = false;

            if (cd.DatabaseType == DatabaseTypes.SQLServerCompact)
            {
                try
                {
                    var sql = "SELECT version FROM tblVersion";
                    var dbVersion = (string)rp.ExecuteScalar(sql);
                    connected = true;
                }
                catch (Exception)
                {
                    connected = false;
                }
            }

            else if (cd.DatabaseType == DatabaseTypes.SQLServer)
            {
                try
                {
                    var sql = "SELECT version FROM tblVersion";
                    var dbVersion = (string)rp.ExecuteScalar(sql);
                    connected = true;
                }
                catch (Exception)
                {
                    connected = false;
                }
            }

            else if (cd.DatabaseType == DatabaseTypes.MySQL)
            {
                try
                {
                    var sql = "SELECT version FROM tblVersion";
                    var dbVersion = (string)rp.ExecuteScalar(sql);
                    connected = true;
                }
                catch (Exception)
                {
                    connected = false;
                }
            }

            return connected;
        }

        #endregion

        #region Templates

        /// <summary>
        /// Returns the active user's templates of one type, ordered by description; the enum's name
        /// is matched against the stored TemplateType text.
        /// </summary>
        public List<HeliumTemplate> GetTemplates(TemplateType templateType)
        {
            var res = new List<HeliumTemplate>();

            string sql = string.Format($"SELECT Template_Id, TemplateType, Description, TemplateData FROM tblTemplates WHERE user_id={HeliumGlobal.Instance.ActiveUserId} AND TemplateType={DbHelpers.QuotedArg(templateType.ToString())} ORDER BY Description");

            // Smart playlists live in tblSmps, so this query replaces the template query and
            // selects the literal 'SmartPlaylists' as column 1, keeping the four-column layout the
            // reader loop expects.
            if (templateType == TemplateType.SmartPlaylists)
                sql = string.Format($"SELECT Smp_Id, 'SmartPlaylists', Name, Definition FROM tblSmps WHERE user_id={HeliumGlobal.Instance.ActiveUserId} ORDER BY Name");

            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    res.Add(new HeliumTemplate()
                    {
                        TemplateId = DbHelpers.GetDbInt(dr, 0),
                        TemplateType = DbHelpers.GetDbString(dr, 1),
                        Description = DbHelpers.GetDbString(dr, 2),
                        TemplateData = DbHelpers.GetDbString(dr, 3)
                    });
                }
            }

            return res;
        }


        /// <summary>
        /// Loads one template by id. With no match it returns an empty HeliumTemplate, not null; if
        /// several rows match, the last one in Description order fills the object.
        /// </summary>
        public HeliumTemplate GetTemplateById(int id)
        {
            var res = new HeliumTemplate();

            string sql = string.Format($"SELECT Template_Id, TemplateType, Description, TemplateData FROM tblTemplates WHERE Template_id = {id} ORDER BY Description");

            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    res.TemplateId = DbHelpers.GetDbInt(dr, 0);
                    res.TemplateType = DbHelpers.GetDbString(dr, 1);
                    res.Description = DbHelpers.GetDbString(dr, 2);
                    res.TemplateData = DbHelpers.GetDbString(dr, 3);
                }
            }

            return res;
        }


        /// <summary>
        /// Inserts a template for the active user; the three strings go through DbHelpers.QuotedArg
        /// before being placed into the statement text.
        /// </summary>
        public void SaveTemplate(string desc, string templateType, string data)
        {
            string sql = $"INSERT INTO tblTemplates (TemplateType, Description, TemplateData, User_id) VALUES ({DbHelpers.QuotedArg(templateType)}, {DbHelpers.QuotedArg(desc)}, {DbHelpers.QuotedArg(data)}, {HeliumGlobal.Instance.ActiveUserId})";

            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Replaces only the TemplateData of the matching id; type, description and owner stay as
        /// they are.
        /// </summary>
        public void UpdateTemplate(int id, string data)
        {
            string sql = $"UPDATE tblTemplates SET TemplateData={DbHelpers.QuotedArg(data)} WHERE Template_id={id}";

            ExecuteNonQuery(sql);
        }

        public void DeleteTemplate(int id)
        {
            string sql = string.Format($"DELETE FROM tblTemplates WHERE Template_id={id}");

            ExecuteNonQuery(sql);
        }

        #endregion

        #region User

        /// <summary>
        /// Inserts the user, reads back the new User_ID, then seeds NULL rating rows for this user
        /// on every track, album and artist. Returns the new id.
        /// </summary>
        public int CreateUser(HeliumUser user)
        {
            string sql;

            string pw = user.Password;
            // An empty or null password is stored as SQL NULL rather than as an empty quoted
            // string.
            if (string.IsNullOrEmpty(pw))
                pw = "NULL";
            else
                pw = DbHelpers.QuotedArg(pw);

            sql = $"INSERT INTO tblUser (VisualName, UserName, UserPassword) VALUES ({DbHelpers.QuotedArg(user.VisualName)}, {DbHelpers.QuotedArg(user.UserName)}, {pw})";
            ExecuteNonQuery(sql);

            // The id is found by matching both VisualName and UserName, so an existing user with
            // the same pair of names would also match this query.
            sql = $"SELECT User_ID FROM tblUser WHERE VisualName = {DbHelpers.QuotedArg(user.VisualName)} AND UserName = {DbHelpers.QuotedArg(user.UserName)}";
            int newUserId = ExecuteScalarInt(sql);

            // INSERT ... SELECT adds one row per existing tblDetail track in a single statement,
            // each with a NULL rating for the new user.
            sql = string.Format($"INSERT INTO tblRating (User_ID, Detail_ID, Rating) SELECT {newUserId}, tblDetail.Detail_ID, NULL FROM tblDetail");
            ExecuteNonQuery(sql);

            sql = string.Format($"INSERT INTO tblAlbumRating (User_ID, Album_ID, Rating) SELECT {newUserId}, tblAlbums.Album_ID, NULL FROM tblAlbums");
            ExecuteNonQuery(sql);

            sql = string.Format($"INSERT INTO tblArtistRating (User_ID, Artist_ID, Rating) SELECT {newUserId}, tblArtists.Artist_ID, NULL FROM tblArtists ");
            ExecuteNonQuery(sql);

            return newUserId;
        }

        /// <summary>
        /// Updates the names for the given User_ID; the password column is written only when
        /// updatePassword is true.
        /// </summary>
        public void UpdateUser(HeliumUser user, bool updatePassword)
        {
            string sql;


            sql = $"UPDATE tblUser SET VisualName={DbHelpers.QuotedArg(user.VisualName)}, UserName={DbHelpers.QuotedArg(user.UserName)}, UserPassword={DbHelpers.QuotedArg(user.Password)} WHERE User_ID={user.UserId}";
            if (!updatePassword)
                sql = $"UPDATE tblUser SET VisualName={DbHelpers.QuotedArg(user.VisualName)}, UserName={DbHelpers.QuotedArg(user.UserName)} WHERE User_ID={user.UserId}";

            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Removes the user's artist, album and track ratings and playlists before deleting the
        /// tblUser row itself.
        /// </summary>
        public void DeleteUser(HeliumUser user)
        {
            string sql;

            sql = string.Format($"DELETE FROM tblArtistRating WHERE User_id={user.UserId}");
            ExecuteNonQuery(sql);

            sql = string.Format($"DELETE FROM tblAlbumRating WHERE User_id={user.UserId}");
            ExecuteNonQuery(sql);

            sql = string.Format($"DELETE FROM tblRating WHERE User_id={user.UserId}");
            ExecuteNonQuery(sql);

            sql = string.Format($"DELETE FROM tblPlaylists WHERE User_id={user.UserId}");
            ExecuteNonQuery(sql);

            sql = string.Format($"DELETE FROM tblUser WHERE user_id={user.UserId}");
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Deletes one tblAddPaths row by its id; DeleteSyncPathByPath removes rows by path text
        /// instead.
        /// </summary>
        public void DeleteSyncPath(int id)
        {
            string sql = string.Format($"DELETE FROM tblAddPaths WHERE AddPath_id={id}");
            ExecuteNonQuery(sql);
        }

        #endregion

        #region Backup and Restore

        /// <summary>
        /// Exports the MySQL database named in ConnectionDataManager.Instance.ConnectionData to a
        /// .sql file under rootPath and returns the full file path. It opens its own connection
        /// rather than using this repository's.
        /// </summary>
        public string BackupMySqlDatabase(string rootPath)
        { 
            var cd = ConnectionDataManager.Instance.ConnectionData;

            var conStr = string.Format(CON_STR_MYSQL, cd.Server, cd.Username, cd.Password, cd.Port, cd.Database);
            // The base template already ends with a semicolon, so these options append cleanly.
            conStr += "charset=utf8;convertzerodatetime=true;";

            // The file is named after the database; for example, a database called music is
            // written to rootPath combined with music.sql.
            string fileName = cd.Database + ".sql";
            string fullName = Path.Combine(rootPath, fileName);

            using (var conn = new MySqlConnection(conStr))
            {
                using (var cmd = new MySqlCommand())
                {
                    using (var mb = new MySqlBackup(cmd))
                    {
                        cmd.Connection = conn;
                        conn.Open();
                        // Any previous log file at TalrofenHelpers.MySqlBackupLog is removed
                        // first, so the log holds only this run.
                        if (File.Exists(TalrofenHelpers.MySqlBackupLog))
                            File.Delete(TalrofenHelpers.MySqlBackupLog);
                        mb.ImportInfo.ErrorLogFile = TalrofenHelpers.MySqlBackupLog;
                        mb.ImportInfo.DatabaseDefaultCharSet = "utf8";
                        mb.ExportToFile(fullName);
                        conn.Close();
                    }
                }
            }

            return fullName;
        }

        #endregion

        #region Upgrade

        /// <summary>
        /// The upgrade steps share one pattern: with a null cd they run on this repository,
        /// otherwise on a new RepositoryBase for that connection. Each writes its version last, so
        /// if an earlier statement throws, the stored version still names the previous level.
        /// </summary>
        void UpgradeTo11_10(ConnectionData cd)
        {
            RepositoryBase repo = this;
            if (cd != null)
            {
                IConnection conn = new Connection(cd);
                repo = new RepositoryBase(conn, HeliumGlobal.Instance);
            }

            string sql = String.Empty;

            // Add a picturesettings column to tblAlbums and tblArtists
            if (repo.Connection.DatabaseType == DatabaseTypes.SQLServerCompact)
                sql = "ALTER TABLE tblAlbums ADD COLUMN picturesettings NTEXT NULL";
            else if (repo.Connection.DatabaseType == DatabaseTypes.SQLServer)
                sql = "ALTER TABLE tblAlbums ADD picturesettings NTEXT NULL";
            else if (repo.Connection.DatabaseType == DatabaseTypes.MySQL)
                sql = "ALTER TABLE tblAlbums ADD picturesettings TEXT NULL";
            // SQL Server Compact needs ADD COLUMN while SQL Server and MySQL use ADD; NTEXT is
            // used on the two Microsoft engines and TEXT on MySQL.
            repo.ExecuteNonQuery(sql);

            if (repo.Connection.DatabaseType == DatabaseTypes.SQLServerCompact)
                sql = "ALTER TABLE tblArtists ADD COLUMN picturesettings NTEXT NULL";
            else if (repo.Connection.DatabaseType == DatabaseTypes.SQLServer)
                sql = "ALTER TABLE tblArtists ADD picturesettings NTEXT NULL";
            else if (repo.Connection.DatabaseType == DatabaseTypes.MySQL)
                sql = "ALTER TABLE tblArtists ADD picturesettings TEXT NULL";
            repo.ExecuteNonQuery(sql);

            // Update rating with zero to null...
            sql = "UPDATE tblRating SET rating=NULL WHERE rating=0";
            repo.ExecuteNonQuery(sql);

            // Change database version
            sql = string.Format(SQL_UPDATE_VERSION, "11.10");
            repo.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Creates tblTexts from the helper's DDL and seeds the five RELTYPE keys that
        /// LoadCustomReleaseTypes and SaveCustomReleaseTypes read and update.
        /// </summary>
        void UpgradeTo11_11(ConnectionData cd, ICreateDatabaseHelper createDatabaseHelper)
        {
            RepositoryBase repo = this;
            if (cd != null)
            {
                IConnection conn = new Connection(cd);
                repo = new RepositoryBase(conn, HeliumGlobal.Instance);
            }

            string sql = createDatabaseHelper.GetCreateTblTexts();
            repo.ExecuteNonQuery(sql);

            // Both key and value go through QuotedArg before being placed in the {0} and {1}
            // slots.
            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("RELTYPE_1"), DbHelpers.QuotedArg("Demo"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("RELTYPE_2"), DbHelpers.QuotedArg("Podcast"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("RELTYPE_3"), DbHelpers.QuotedArg("Projects"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("RELTYPE_4"), DbHelpers.QuotedArg("Mashup"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("RELTYPE_5"), DbHelpers.QuotedArg("Custom 5"));
            repo.ExecuteNonQuery(sql);

            // Change database version
            sql = string.Format(SQL_UPDATE_VERSION, "11.11");
            repo.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Seeds CUSTOM_1 to CUSTOM_10 with default labels. LoadCustomFieldNames reads them, and
        /// SaveCustomFieldNames can only update rows that exist, so these inserts must be in place
        /// first.
        /// </summary>
        void UpgradeTo11_12(ConnectionData cd, ICreateDatabaseHelper createDatabaseHelper)
        {
            RepositoryBase repo = this;
            if (cd != null)
            {
                IConnection conn = new Connection(cd);
                repo = new RepositoryBase(conn, HeliumGlobal.Instance);
            }

            string sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_1"), DbHelpers.QuotedArg("Custom 1"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_2"), DbHelpers.QuotedArg("Custom 2"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_3"), DbHelpers.QuotedArg("Custom 3"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_4"), DbHelpers.QuotedArg("Custom 4"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_5"), DbHelpers.QuotedArg("Custom 5"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_6"), DbHelpers.QuotedArg("Custom 6"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_7"), DbHelpers.QuotedArg("Custom 7"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_8"), DbHelpers.QuotedArg("Custom 8"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_9"), DbHelpers.QuotedArg("Custom 9"));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_10"), DbHelpers.QuotedArg("Custom 10"));
            repo.ExecuteNonQuery(sql);

            // Change database version
            sql = string.Format(SQL_UPDATE_VERSION, "11.12");
            repo.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Sets ItemType from the file extension with LIKE suffix patterns such as '%.flac'; m4a,
        /// m4b and m4p all map to M4A, and wav and wave to WAVE.
        /// </summary>
        void UpgradeTo11_13(ConnectionData cd, ICreateDatabaseHelper createDatabaseHelper)
        {
            RepositoryBase repo = this;
            if (cd != null)
            {
                IConnection conn = new Connection(cd);
                repo = new RepositoryBase(conn, HeliumGlobal.Instance);
            }

            // The enum is cast to int, so the stored ItemType is the enum's numeric value.
            string sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.flac'", (int)AudioFileTypes.FLAC);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.ogg'", (int)AudioFileTypes.OGG);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.wma'", (int)AudioFileTypes.WMA);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.m4a'", (int)AudioFileTypes.M4A);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.m4b'", (int)AudioFileTypes.M4A);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.m4p'", (int)AudioFileTypes.M4A);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.wav'", (int)AudioFileTypes.WAVE);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.wave'", (int)AudioFileTypes.WAVE);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.wv'", (int)AudioFileTypes.WavePack);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.aac'", (int)AudioFileTypes.AAC);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.mp+'", (int)AudioFileTypes.MPEGPlus);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.ape'", (int)AudioFileTypes.Monkey);
            repo.ExecuteNonQuery(sql);

            sql = string.Format("UPDATE tblDetail SET ItemType={0} WHERE filename LIKE '%.mp3'", (int)AudioFileTypes.MPEG);
            repo.ExecuteNonQuery(sql);
            
            // Change database version
            sql = string.Format(SQL_UPDATE_VERSION, "11.13");
            repo.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Seeds CUSTOM_MAP_1 to CUSTOM_MAP_10 with empty values; they pair with the CUSTOM_ names
        /// that LoadCustomFieldNames loads alongside them.
        /// </summary>
        void UpgradeTo11_14(ConnectionData cd, ICreateDatabaseHelper createDatabaseHelper)
        {
            RepositoryBase repo = this;
            if (cd != null)
            {
                IConnection conn = new Connection(cd);
                repo = new RepositoryBase(conn, HeliumGlobal.Instance);
            }

            string sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_MAP_1"), DbHelpers.QuotedArg(string.Empty));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_MAP_2"), DbHelpers.QuotedArg(string.Empty));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_MAP_3"), DbHelpers.QuotedArg(string.Empty));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_MAP_4"), DbHelpers.QuotedArg(string.Empty));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_MAP_5"), DbHelpers.QuotedArg(string.Empty));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_MAP_6"), DbHelpers.QuotedArg(string.Empty));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_MAP_7"), DbHelpers.QuotedArg(string.Empty));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_MAP_8"), DbHelpers.QuotedArg(string.Empty));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_MAP_9"), DbHelpers.QuotedArg(string.Empty));
            repo.ExecuteNonQuery(sql);

            sql = string.Format("INSERT INTO tblTexts (TextKey, value) VALUES ({0}, {1})", DbHelpers.QuotedArg("CUSTOM_MAP_10"), DbHelpers.QuotedArg(string.Empty));
            repo.ExecuteNonQuery(sql);

            // Change database version
            sql = string.Format(SQL_UPDATE_VERSION, "11.14");
            repo.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Creates the album collection table and its link table to albums, using DDL from the
        /// helper.
        /// </summary>
        void UpgradeTo11_15(ConnectionData cd, ICreateDatabaseHelper createDatabaseHelper)
        {
            RepositoryBase repo = this;
            // The engine type follows the repository actually used: this connection's type by
            // default, or the type in cd when a separate connection is made.
            DatabaseTypes dbType = Connection.DatabaseType;
            if (cd != null)
            {
                IConnection conn = new Connection(cd);
                repo = new RepositoryBase(conn, HeliumGlobal.Instance);
                dbType = cd.DatabaseType;
            }

            // Setting DatabaseType before requesting DDL makes the helper produce statements for
            // the target engine.
            createDatabaseHelper.DatabaseType = dbType;
            string sql = createDatabaseHelper.GetCreateTblAlbumCollections();
            repo.ExecuteNonQuery(sql);

            sql = createDatabaseHelper.GetCreateTblAlbumCollections_x_Albums();
            repo.ExecuteNonQuery(sql);
            
            // Change database version
            sql = string.Format(SQL_UPDATE_VERSION, "11.15");
            repo.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Adds an album artist index when the helper has a statement for this engine; an empty
        /// string skips it, and the version is stamped 12.00 either way.
        /// </summary>
        void UpgradeTo12_00(ConnectionData cd, ICreateDatabaseHelper createDatabaseHelper)
        {
            RepositoryBase repo = this;
            DatabaseTypes dbType = Connection.DatabaseType;
            if (cd != null)
            {
                IConnection conn = new Connection(cd);
                repo = new RepositoryBase(conn, HeliumGlobal.Instance);
                dbType = cd.DatabaseType;
            }

            createDatabaseHelper.DatabaseType = dbType;
            string sql = createDatabaseHelper.GetAddTblAlbums_AlbumArtistIndex();

            if (!string.IsNullOrEmpty(sql))
            {
                repo.ExecuteNonQuery(sql);
            }

            // Change database version
            sql = string.Format(SQL_UPDATE_VERSION, "12.00");
            repo.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Walks a database forward one version at a time, from 11.09 to 12.00. Each step stamps
        /// the new version, which is re-read so the next if can match. Example: a database at
        /// "11.12" runs the 11.13, 11.14, 11.15 and 12.00 steps in order.
        /// </summary>
        public void UpgradeDatabase(ICreateDatabaseHelper createDatabaseHelper, ConnectionData cd)
        {
            RepositoryBase repo = this;
            if (cd != null)
            {
                IConnection conn = new Connection(cd);
                repo = new RepositoryBase(conn, HeliumGlobal.Instance);
            }

            // Versions below 11.09, or any string not in the chain, match no step, and the method
            // returns without changing anything.
            string s = repo.ExecuteScalarAsString("SELECT version FROM tblVersion");

            if (!s.Equals("12.00", StringComparison.InvariantCultureIgnoreCase))
            {
                if (s.Equals("11.09", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The step receives cd rather than repo, so it opens its own connection from
                    // cd, or uses this repository when cd is null.
                    UpgradeTo11_10(cd);
                    s = repo.ExecuteScalarAsString("SELECT version FROM tblVersion");
                }
                if (s.Equals("11.10", StringComparison.InvariantCultureIgnoreCase))
                {
                    UpgradeTo11_11(cd, createDatabaseHelper);
                    s = repo.ExecuteScalarAsString("SELECT version FROM tblVersion");
                }
                if (s.Equals("11.11", StringComparison.InvariantCultureIgnoreCase))
                {
                    UpgradeTo11_12(cd, createDatabaseHelper);
                    s = repo.ExecuteScalarAsString("SELECT version FROM tblVersion");
                }
                if (s.Equals("11.12", StringComparison.InvariantCultureIgnoreCase))
                {
                    UpgradeTo11_13(cd, createDatabaseHelper);
                    s = repo.ExecuteScalarAsString("SELECT version FROM tblVersion");
                }
                if (s.Equals("11.13", StringComparison.InvariantCultureIgnoreCase))
                {
                    UpgradeTo11_14(cd, createDatabaseHelper);
                    s = repo.ExecuteScalarAsString("SELECT version FROM tblVersion");
                }
                if (s.Equals("11.14", StringComparison.InvariantCultureIgnoreCase))
                {
                    UpgradeTo11_15(cd, createDatabaseHelper);
                    s = repo.ExecuteScalarAsString("SELECT version FROM tblVersion");
                }
                if (s.Equals("11.15", StringComparison.InvariantCultureIgnoreCase))
                {
                    UpgradeTo12_00(cd, createDatabaseHelper);
                    s = repo.ExecuteScalarAsString("SELECT version FROM tblVersion");
                }
            }
        }


        #endregion

        #region Validating Databases

        /// <summary>
        /// Checks one table by name, with a different query per engine, and sets errorMessage when
        /// the table is missing. For any other database type it returns false and leaves
        /// errorMessage empty.
        /// </summary>
        bool TableExists(string tableName, out string errorMessage)
        {
            errorMessage = string.Empty;
            bool exists = false;

            string sql = string.Empty;
            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    // Any returned row means the table exists; a null scalar means no match, which
                    // gives the fixed "does not exist" message.
                    sql = string.Format($"SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = '{tableName}'");
                    try
                    {
                        var v = ExecuteScalar(sql);
                        if (v != null)
                            return true;
                        errorMessage = $"Table {tableName} does not exist";
                        return false;
                    }
                    catch (Exception)
                    {
                        errorMessage = $"Table {tableName} does not exist";
                        return false;
                    }
                case DatabaseTypes.SQLServer:
                    // SQL Server also filters on TABLE_CATALOG, restricting the match to the
                    // connection's current database name.
                    sql = $"SELECT * FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = '{tableName}' AND TABLE_CATALOG = '{Connection.DatabaseConnection.Database}'";
                    try
                    {
                        var v = ExecuteScalar(sql);
                        if (v != null)
                            return true;
                        errorMessage = $"Table {tableName} does not exist";
                        return false;
                    }
                    catch (Exception)
                    {
                        errorMessage = $"Table {tableName} does not exist";
                        return false;
                    }
                case DatabaseTypes.MySQL:
                    try
                    {
                        // MySQL is checked by listing the tables and comparing names, ignoring
                        // case; if the query fails, the exception's own message is reported
                        // instead of the fixed text.
                        sql = "show tables";
                        using (var dr = ExecuteReader(sql))
                        {
                            while (dr.Read())
                            {
                                var s = DbHelpers.GetDbString(dr, 0);
                                if (s.Equals(tableName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    exists = true;
                                    break;
                                }
                            }
                        }
                        if (!exists)
                            errorMessage = $"Table {tableName} does not exist";
                    }
                    catch (Exception ex)
                    {
                        errorMessage = ex.Message;
                        exists = false;
                    }
                    return exists;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Checks that each listed table exists and stops at the first missing one, returning false
        /// with that table's message.
        /// </summary>
        public bool ValidateDatabase(ConnectionData cd, out string errorMessage)
        {
            errorMessage = string.Empty;

            var testTables = new Dictionary<string, string>();
            testTables.Add("tblVersion", "ID");
            testTables.Add("tblAddPaths", "AddPath_ID");
            testTables.Add("tblAlbumCollections", "AlbumCollection_id");
            testTables.Add("tblAlbumCollections_x_Albums", "AlbCXAlbumPK");
            testTables.Add("tblAlbumRating", "AlbumRating_ID");
            testTables.Add("tblAlbumReview", "Album_ID");
            testTables.Add("tblAlbums", "Album_ID");
            testTables.Add("tblArtist_x_Detail", "Artist_ID");
            testTables.Add("tblArtistRating", "ArtistRating_ID");
            testTables.Add("tblArtistRelations", "ArtistRelation_ID");
            testTables.Add("tblArtists", "Artist_ID");
            testTables.Add("tblBulk", "Bulk_ID");
            testTables.Add("tblComments", "Comment_ID");
            testTables.Add("tblCountries", "Country_ID");
            testTables.Add("tblDetail", "Detail_ID");
            testTables.Add("tblEntries", "Entry_ID");
            testTables.Add("tblGenre_x_Detail", "Genre_ID");
            testTables.Add("tblGenres", "Genre_ID");
            testTables.Add("tblGroup", "Group_ID");
            testTables.Add("tblGroupRole", "GroupRole_ID");
            testTables.Add("tblHistory", "History_ID");
            testTables.Add("tblLabels", "Label_ID");
            testTables.Add("tblLabels_x_Detail", "LabelXDetailPK");
            testTables.Add("tblLyrics", "Lyrics_ID");
            testTables.Add("tblPlaylistFolders", "folder_id");
            testTables.Add("tblPlaylists", "Playlist_ID");
            testTables.Add("tblRating", "Rating_ID");
            testTables.Add("tblServices", "Service_ID");
            testTables.Add("tblSmpFolders", "folder_id");
            testTables.Add("tblSmps", "SMP_ID");
            testTables.Add("tblTexts", "TextKey");
            testTables.Add("tblUser", "User_ID");
            testTables.Add("tblUserGroup", "UserGroup_ID");
            testTables.Add("tblUserMap", "UserMap_ID");
            testTables.Add("tblUserTexts", "Text_ID");
            testTables.Add("tmp", "id");
            testTables.Add("tblTemplates", "Template_ID");

            // errorMessage is passed straight through, so after a success it holds the empty
            // string set by the last TableExists call.
            foreach (string tableName in testTables.Keys)
            {
                if (!TableExists(tableName, out errorMessage))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Runs a CONCAT query on tblDetail against the current connection and returns true only if
        /// the server accepts it. The detail_id=0 filter keeps the result small, and the value is
        /// ignored.
        /// </summary>
        public bool ValidateSqlServerDatabase(ConnectionData cd)
        {
            try
            {
                string sql = "select CONCAT(tblDetail.Path, '', tblDetail.Filename) FROM tblDetail WHERE detail_id=0";
                ExecuteScalarAsString(sql);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region MySql testConnection

        /// <summary>
        /// Connects to the server's mysql system database rather than cd.Database, so it succeeds
        /// even when the target does not exist. databaseExists then reports whether cd.Database is
        /// in the server's list, ignoring case.
        /// </summary>
        public bool TestMySqlConnection(ConnectionData cd, out string errorMessage, out bool databaseExists)
        {
            errorMessage = string.Empty;
            databaseExists = false;

            List<string> databases;            

            string conStr = string.Format(CON_STR_MYSQL, cd.Server, cd.Username, cd.Password, cd.Port, "mysql");

            try
            {
                databases = new List<string>();
                using (MySqlConnection conn = new MySqlConnection(conStr))
                {
                    using (MySqlCommand cmd = new MySqlCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        cmd.CommandText = "SHOW DATABASES";                        
                        using (var dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                databases.Add(DbHelpers.GetDbString(dr, 0));
                            }
                        }
                    }
                }

                var s = databases.FirstOrDefault(x => x.Equals(cd.Database, StringComparison.InvariantCultureIgnoreCase));
                databaseExists = s != null;

                // True means the server could be reached and its databases listed; it does not
                // depend on databaseExists.
                return true;
            }
            catch(Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Creates cd.Database on the server, then imports dbFile into it while forwarding progress
        /// to progressFunc. Any exception, including the one CREATE DATABASE raises when the name
        /// is already taken, returns false with its message.
        /// </summary>
        public bool RestoreMySqlDatabase(ConnectionData cd, string dbFile, Action<int> progressFunc, out string errorMessage)
        {
            errorMessage = string.Empty;

            // The first connection uses the mysql system database because cd.Database does not
            // exist until the CREATE below runs.
            string conStr = string.Format(CON_STR_MYSQL, cd.Server, cd.Username, cd.Password, cd.Port, "mysql");
            try
            {
                using (MySqlConnection conn = new MySqlConnection(conStr))
                {
                    using (MySqlCommand cmd = new MySqlCommand())
                    {
                        conn.Open();
                        cmd.Connection = conn;
                        // Backticks delimit the name and each backtick inside it is doubled; a
                        // null name becomes empty.
                        cmd.CommandText = $"CREATE DATABASE `{(cd.Database ?? string.Empty).Replace("`", "``")}`";
                        cmd.ExecuteNonQuery();
                    }
                }

                // The second connection targets the new database with the utf8 and zero-datetime
                // options, since the import runs its statements there.
                conStr = string.Format(CON_STR_MYSQL, cd.Server, cd.Username, cd.Password, cd.Port, cd.Database);
                conStr += "charset=utf8;convertzerodatetime=true;";

                using (MySqlConnection conn = new MySqlConnection(conStr))
                {
                    using (MySqlCommand cmd = new MySqlCommand())
                    {
                        using (MySqlBackup mb = new MySqlBackup(cmd))
                        {
                            int oldProgress = -1;
                            mb.ImportInfo.DatabaseDefaultCharSet = "utf8";
                            if (File.Exists(TalrofenHelpers.MySqlRestoreLog))
                                File.Delete(TalrofenHelpers.MySqlRestoreLog);
                            mb.ImportInfo.ErrorLogFile = TalrofenHelpers.MySqlRestoreLog;
                            mb.ImportProgressChanged +=
                                (object sender, ImportProgressArgs args) =>
                                {
                                    // Progress is forwarded only when the percentage changes.
                                    // Example: events at 5, 5 and 6 call progressFunc with 5 and
                                    // then 6. Starting oldProgress at -1 makes the first event
                                    // always report, even 0.
                                    if (oldProgress != args.PercentageCompleted)
                                    {
                                        oldProgress = args.PercentageCompleted;
                                        progressFunc.Invoke(oldProgress);
                                    }
                                };
                            // IgnoreSqlError is set so that failing statements do not stop the
                            // import; the restore log set above receives the errors.
                            mb.ImportInfo.IgnoreSqlError = true;
                            cmd.Connection = conn;
                            conn.Open();
                            mb.ImportFromFile(dbFile);
                            conn.Close();
                        }
                    }
                }
                return true;
            }
            catch(Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        #endregion

        #region Sql Server Connect

        /// <summary>
        /// The SQL Server counterpart of TestMySqlConnection: it connects, lists the databases and
        /// reports through databaseExists whether cd.Database is among them, ignoring case.
        /// </summary>
        public bool TestSqlServerConnection(ConnectionData cd, out string errorMessage, out bool databaseExists)
        {
            errorMessage = string.Empty;
            databaseExists = false;

            // The master catalog is used so the connection works before cd.Database exists; a
            // non-empty username switches to SQL authentication with the given password.
            string conStr = string.Format(CONNECTION_STRING_SQLSERVER, cd.Server, "master");
            if (!string.IsNullOrEmpty(cd.Username))
                conStr = string.Format(CONNECTION_STRING_SQLSERVER_SQL_AUTH, cd.Server, "master", cd.Username, cd.Password);

            List<string> databases;

            try
            {
                databases = new List<string>();
                using (SqlConnection conn = new SqlConnection(conStr))
                {
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        conn.Open();
                        cmd.CommandTimeout = 9999;                        
                        cmd.Connection = conn;
                        cmd.CommandText = "SELECT name FROM master.dbo.sysdatabases";
                        using (var dr = cmd.ExecuteReader())
                        {
                            while (dr.Read())
                            {
                                databases.Add(DbHelpers.GetDbString(dr, 0));
                            }
                        }
                    }
                }

                var s = databases.FirstOrDefault(x => x.Equals(cd.Database, StringComparison.InvariantCultureIgnoreCase));
                databaseExists = s != null;

                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        #endregion

        #region Repair Tagging

        /// <summary>
        /// Rewrites stored paths that start with source so they start with dest, across
        /// tblDetail.path, tblAlbums.AlbumPath and tblAlbums.AlbumPicturePath.
        /// </summary>
        public void PerformRemapPath(string source, string dest)
        {
            string rootSource = source;
            string rootDest = dest;

            // Only the LIKE pattern gets the MySQL backslash fix; the replacement below still uses
            // the plain source and dest, because it works on the C# strings read back from the
            // database.
            if (Connection.DatabaseType == DatabaseTypes.MySQL)
            {
                rootSource = DbHelpers.FixBackslashForMySql(source, false);
                rootDest = DbHelpers.FixBackslashForMySql(dest, false);
            }

            // Appending % makes a prefix match, so a source of "D:\Music" selects "D:\Music\Rock"
            // and also "D:\Music2".
            string sql = $"SELECT path, detail_id FROM tblDetail WHERE path like {DbHelpers.QuotedArg(rootSource + "%")}";

            var paths = new List<RemapHelper>();

            // Ids and paths are buffered before any update, so no UPDATE runs while this reader is
            // open on the connection.
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    paths.Add(new RemapHelper { Id = DbHelpers.GetDbInt(dr, 1), Path = DbHelpers.GetDbString(dr, 0) });
                }
            }

            foreach (var path in paths)
            {
                var s = path.Path;
                // ReplaceInsensitive is called with an ignore-case comparison, so with source
                // "D:\Music" and dest "E:\Audio", the path "d:\music\Rock" becomes
                // "E:\Audio\Rock".
                s = s.ReplaceInsensitive(source, dest, StringComparison.InvariantCultureIgnoreCase);
                sql = $"UPDATE tblDetail SET path={DbHelpers.QuotedArg(s)} WHERE detail_id={path.Id}";
                ExecuteNonQuery(sql);
            }
            // The list is cleared so the next column's pass can reuse it.
            paths.Clear();

            sql = $"SELECT Album_ID, AlbumPath FROM tblAlbums WHERE AlbumPath LIKE {DbHelpers.QuotedArg(rootSource + "%")}";

            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    paths.Add(new RemapHelper { Id = DbHelpers.GetDbInt(dr, 0), Path = DbHelpers.GetDbString(dr, 1) });
                }
            }

            foreach (var path in paths)
            {
                var s = path.Path;
                s = s.ReplaceInsensitive(source, dest, StringComparison.InvariantCultureIgnoreCase);
                sql = $"UPDATE tblAlbums SET AlbumPath={DbHelpers.QuotedArg(s)} WHERE Album_ID={path.Id}";
                ExecuteNonQuery(sql);
            }
            paths.Clear();

            sql = $"SELECT Album_ID, AlbumPicturePath FROM tblAlbums WHERE AlbumPicturePath LIKE {DbHelpers.QuotedArg(rootSource + "%")}";

            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    paths.Add(new RemapHelper { Id = DbHelpers.GetDbInt(dr, 0), Path = DbHelpers.GetDbString(dr, 1) });
                }
            }

            foreach (var path in paths)
            {
                var s = path.Path;
                s = s.ReplaceInsensitive(source, dest, StringComparison.InvariantCultureIgnoreCase);
                sql = $"UPDATE tblAlbums SET AlbumPicturePath={DbHelpers.QuotedArg(s)} WHERE Album_ID={path.Id}";
                ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Holds a row id and its path between the select and update passes of PerformRemapPath.
        /// </summary>
        internal class RemapHelper
        {
            public int Id { get; set; }
            public string Path { get; set; }
        }

        #endregion

        #region MySql helpers

        /// <summary>
        /// Reads the lower_case_table_names server variable and returns true only when its value is
        /// the text "1"; if no row matches, the result is false.
        /// </summary>
        public bool TestMySqlCase(ConnectionData cd)
        {
            bool res = false;
            IConnection conn = new Connection(cd);
            var rp = new RepositoryBase(conn, HeliumGlobal.Instance);

            string sql = "SHOW VARIABLES LIKE '%lower_case_table_names%'";

            using (var dr = rp.ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    // Column 1 is the Value column of SHOW VARIABLES, and it is compared as a
                    // string.
                    var s = dr[1];
                    res = (string)s == "1";
                    break;
                }
            }
            return res;
        }

        #endregion

        #region Custom texts

        /// <summary>
        /// Returns the value stored under a tblTexts key, quoting the key to fit
        /// SQL_GET_FROM_TBLTEXT.
        /// </summary>
        string GetTblText(string textKey)
        {
            string sql = string.Format(SQL_GET_FROM_TBLTEXT, DbHelpers.QuotedArg(textKey));
            return ExecuteScalarAsString(sql);
        }

        /// <summary>
        /// The value is quoted here, while the key is passed raw, since the format string already
        /// wraps it in quotes.
        /// </summary>
        void UpdateTblText(string textKey, string value)
        {
            string sql = string.Format(SQL_UPDATE_TBLTEXT, DbHelpers.QuotedArg(value), textKey);
            // An UPDATE on a key that has no row changes nothing, so the save methods depend on
            // the keys seeded by the upgrade steps.
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Copies the five RELTYPE texts, seeded by the 11.11 upgrade, into HeliumGlobal.Instance.
        /// </summary>
        public void LoadCustomReleaseTypes()
        {
            HeliumGlobal.Instance.CustomReleaseType1 = GetTblText("RELTYPE_1");
            HeliumGlobal.Instance.CustomReleaseType2 = GetTblText("RELTYPE_2");
            HeliumGlobal.Instance.CustomReleaseType3 = GetTblText("RELTYPE_3");
            HeliumGlobal.Instance.CustomReleaseType4 = GetTblText("RELTYPE_4");
            HeliumGlobal.Instance.CustomReleaseType5 = GetTblText("RELTYPE_5");
        }

        /// <summary>
        /// Writes the five release type labels back; each is an UPDATE, so only keys that already
        /// exist are changed.
        /// </summary>
        public void SaveCustomReleaseTypes()
        {
            UpdateTblText("RELTYPE_1", HeliumGlobal.Instance.CustomReleaseType1);
            UpdateTblText("RELTYPE_2", HeliumGlobal.Instance.CustomReleaseType2);
            UpdateTblText("RELTYPE_3", HeliumGlobal.Instance.CustomReleaseType3);
            UpdateTblText("RELTYPE_4", HeliumGlobal.Instance.CustomReleaseType4);
            UpdateTblText("RELTYPE_5", HeliumGlobal.Instance.CustomReleaseType5);
        }

        /// <summary>
        /// Loads the ten field labels (CUSTOM_ keys) and the ten matching map entries (CUSTOM_MAP_
        /// keys) into the global settings.
        /// </summary>
        public void LoadCustomFieldNames()
        {
            HeliumGlobal.Instance.CustomFieldName1 = GetTblText("CUSTOM_1");
            HeliumGlobal.Instance.CustomFieldName2 = GetTblText("CUSTOM_2");
            HeliumGlobal.Instance.CustomFieldName3 = GetTblText("CUSTOM_3");
            HeliumGlobal.Instance.CustomFieldName4 = GetTblText("CUSTOM_4");
            HeliumGlobal.Instance.CustomFieldName5 = GetTblText("CUSTOM_5");
            HeliumGlobal.Instance.CustomFieldName6 = GetTblText("CUSTOM_6");
            HeliumGlobal.Instance.CustomFieldName7 = GetTblText("CUSTOM_7");
            HeliumGlobal.Instance.CustomFieldName8 = GetTblText("CUSTOM_8");
            HeliumGlobal.Instance.CustomFieldName9 = GetTblText("CUSTOM_9");
            HeliumGlobal.Instance.CustomFieldName10 = GetTblText("CUSTOM_10");

            HeliumGlobal.Instance.CustomFieldMap1 = GetTblText("CUSTOM_MAP_1");
            HeliumGlobal.Instance.CustomFieldMap2 = GetTblText("CUSTOM_MAP_2");
            HeliumGlobal.Instance.CustomFieldMap3 = GetTblText("CUSTOM_MAP_3");
            HeliumGlobal.Instance.CustomFieldMap4 = GetTblText("CUSTOM_MAP_4");
            HeliumGlobal.Instance.CustomFieldMap5 = GetTblText("CUSTOM_MAP_5");
            HeliumGlobal.Instance.CustomFieldMap6 = GetTblText("CUSTOM_MAP_6");
            HeliumGlobal.Instance.CustomFieldMap7 = GetTblText("CUSTOM_MAP_7");
            HeliumGlobal.Instance.CustomFieldMap8 = GetTblText("CUSTOM_MAP_8");
            HeliumGlobal.Instance.CustomFieldMap9 = GetTblText("CUSTOM_MAP_9");
            HeliumGlobal.Instance.CustomFieldMap10 = GetTblText("CUSTOM_MAP_10");
        }

        /// <summary>
        /// Mirror of LoadCustomFieldNames: writes all twenty values back, one UPDATE each.
        /// </summary>
        public void SaveCustomFieldNames()
        {
            UpdateTblText("CUSTOM_1", HeliumGlobal.Instance.CustomFieldName1);
            UpdateTblText("CUSTOM_2", HeliumGlobal.Instance.CustomFieldName2);
            UpdateTblText("CUSTOM_3", HeliumGlobal.Instance.CustomFieldName3);
            UpdateTblText("CUSTOM_4", HeliumGlobal.Instance.CustomFieldName4);
            UpdateTblText("CUSTOM_5", HeliumGlobal.Instance.CustomFieldName5);
            UpdateTblText("CUSTOM_6", HeliumGlobal.Instance.CustomFieldName6);
            UpdateTblText("CUSTOM_7", HeliumGlobal.Instance.CustomFieldName7);
            UpdateTblText("CUSTOM_8", HeliumGlobal.Instance.CustomFieldName8);
            UpdateTblText("CUSTOM_9", HeliumGlobal.Instance.CustomFieldName9);
            UpdateTblText("CUSTOM_10", HeliumGlobal.Instance.CustomFieldName10);

            UpdateTblText("CUSTOM_MAP_1", HeliumGlobal.Instance.CustomFieldMap1);
            UpdateTblText("CUSTOM_MAP_2", HeliumGlobal.Instance.CustomFieldMap2);
            UpdateTblText("CUSTOM_MAP_3", HeliumGlobal.Instance.CustomFieldMap3);
            UpdateTblText("CUSTOM_MAP_4", HeliumGlobal.Instance.CustomFieldMap4);
            UpdateTblText("CUSTOM_MAP_5", HeliumGlobal.Instance.CustomFieldMap5);
            UpdateTblText("CUSTOM_MAP_6", HeliumGlobal.Instance.CustomFieldMap6);
            UpdateTblText("CUSTOM_MAP_7", HeliumGlobal.Instance.CustomFieldMap7);
            UpdateTblText("CUSTOM_MAP_8", HeliumGlobal.Instance.CustomFieldMap8);
            UpdateTblText("CUSTOM_MAP_9", HeliumGlobal.Instance.CustomFieldMap9);
            UpdateTblText("CUSTOM_MAP_10", HeliumGlobal.Instance.CustomFieldMap10);
        }

        #endregion

        #region User rights

        /// <summary>
        /// Returns a user's permissions from the JSON stored in tblUserTexts with TextType 200. If
        /// no text is stored, or the text fails to deserialize, it returns a permission set with
        /// every flag true.
        /// </summary>
        public UserPermissions PopulateUserRights(int userId)
        {
            string sql = string.Format($"SELECT TextContent FROM tblUserTexts WHERE user_id={userId} AND TextType=200");
            var s = ExecuteScalarAsString(sql);

            if (string.IsNullOrEmpty(s))
                return new UserPermissions()
                {
                    CanAddUpdateLibrary = true,
                    CanManageUsers = true,
                    CanRunScripts = true,
                    CanBackupRestore = true,
                    CanMoveRenameAndDelete = true,
                    CanEditPictures = true,
                    CanEditTags = true,
                    CanAnalyseConvert = true,
                    CanUseMusicExplorerView = true,
                    CanUseReleasesView = true,
                    CanUseArtistsView = true,
                    CanUseLabelsView = true,
                    CanUseMyComputerView = true,
                    CanUseTracksView = true,
                    CanUsePlaylistsView = true,
                    CanUseGenresView = true,
                    CanUseYearsView = true,
                    CanUseStatisticsView = true,
                    CanUseSearchView = true
                };


            try
            {
                // Json.NET leaves any property absent from the stored JSON at the value the
                // UserPermissions object is constructed with.
                return JsonConvert.DeserializeObject<UserPermissions>(s);
            }
            catch
            {
                return new UserPermissions()
                {
                    CanAddUpdateLibrary = true,
                    CanManageUsers = true,
                    CanRunScripts = true,
                    CanBackupRestore = true,
                    CanMoveRenameAndDelete = true,
                    CanEditPictures = true,
                    CanEditTags = true,
                    CanAnalyseConvert = true,
                    CanUseMusicExplorerView = true,
                    CanUseReleasesView = true,
                    CanUseArtistsView = true,
                    CanUseLabelsView = true,
                    CanUseMyComputerView = true,
                    CanUseTracksView = true,
                    CanUsePlaylistsView = true,
                    CanUseGenresView = true,
                    CanUseYearsView = true,
                    CanUseStatisticsView = true,
                    CanUseSearchView = true
                };
            }
        }

        /// <summary>
        /// Stores the permissions as JSON, inserting a row the first time and updating that row
        /// afterwards.
        /// </summary>
        public void SaveUserRights(UserPermissions permissions, int userId)
        {
            string sql = string.Format($"SELECT TextIndex, TextContent FROM tblUserTexts WHERE user_id={userId} AND TextType=200");

            // The scalar comes from the first selected column, TextIndex, which the insert below
            // sets to 0; a stored row therefore yields "0", which is not empty, so the update path
            // is taken.
            var s = ExecuteScalarAsString(sql);

            var json = JsonConvert.SerializeObject(permissions);
            if (string.IsNullOrEmpty(s))
            {
                sql = $"INSERT INTO tblUserTexts (User_ID, TextIndex, TextContent, TextType) VALUES ({userId}, 0, {DbHelpers.QuotedArg(json)}, 200)";
                ExecuteNonQuery(sql);
            }
            else
            {
                sql = $"UPDATE tblUserTexts SET TextContent={DbHelpers.QuotedArg(json)} WHERE User_ID={userId} AND TextType=200";
                ExecuteNonQuery(sql);
            }
        }
        
        #endregion

        #region Lookup history tracks

        /// <summary>
        /// Builds, on every access, a map from history_id to the track and play date for each of
        /// the active user's history rows.
        /// </summary>
        public Dictionary<int, HistoryItem> GetHistoryItems
        {
            get
            {
                var items = new Dictionary<int, HistoryItem>();

                string sql = string.Format($"select history_id, detail_id, playeddate from tblhistory where user_id={HeliumGlobal.Instance.ActiveUserId}");
                using (var dr = ExecuteReader(sql))
                {
                    while (dr.Read())
                    {
                        int historyId = DbHelpers.GetDbInt(dr, 0);
                        int detail_id = DbHelpers.GetDbInt(dr, 1);
                        DateTime playedDate = DbHelpers.GetDbDateTime(dr, 2);

                        // Assigning by key means a repeated history_id keeps the last row read
                        // instead of throwing, as Add would.
                        items[historyId] = new HistoryItem() { DetailId = detail_id, PlayedDate = playedDate };

                    }
                }
                return items;
            }
        }

        /// <summary>
        /// Returns the ids of tracks linked to an artist through tblartist_x_detail; the set
        /// removes repeats.
        /// </summary>
        public HashSet<int> GetDetailIdsFromArtist(int artistId)
        {
            var hs = new HashSet<int>();

            string sql = string.Format($"select tbldetail.detail_id from tbldetail inner join tblartist_x_detail on tblartist_x_detail.detail_id = tbldetail.detail_id where tblartist_x_detail.artist_id = {artistId}");
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    int detail_id = DbHelpers.GetDbInt(dr, 0);
                    hs.Add(detail_id);
                }
            }
            return hs;
        }

        /// <summary>
        /// Returns tracks by any artist whose tblartistrating row has a non-null isfavourite. The
        /// query has no user filter, so favourites from every user count.
        /// </summary>
        public HashSet<int> GetDetailIdsFromArtistFavourites()
        {
            var hs = new HashSet<int>();

            string sql = "select tbldetail.detail_id from tbldetail inner join tblartist_x_detail on tblartist_x_detail.detail_id = tbldetail.detail_id inner join tblartistrating on tblartistrating.artist_id = tblartist_x_detail.artist_id where tblartistrating.isfavourite is not null";
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    int detail_id = DbHelpers.GetDbInt(dr, 0);
                    hs.Add(detail_id);
                }
            }
            return hs;
        }

        #endregion

        #region Fix TblArtistRating where missing

        /// <summary>
        /// Adds a rating row with rating 0 for the active user to each artist that has none;
        /// artists already rated are left alone.
        /// </summary>
        public void RepairArtistRatings()
        {
            string sql = string.Format($"SELECT artist_id FROM tblartists WHERE artist_id NOT IN(SELECT artist_id FROM tblartistrating WHERE user_id={HeliumGlobal.Instance.ActiveUserId})");
            List<int> artists = new List<int>();
            // Ids are buffered and the reader is closed before the inserts run.
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    artists.Add(DbHelpers.GetDbInt(dr, 0));
                }
            }

            foreach (var id in artists)
            {
                sql = string.Format($"INSERT INTO tblArtistRating (artist_id, rating, user_id) VALUES ({id}, 0, {HeliumGlobal.Instance.ActiveUserId})");
                ExecuteNonQuery(sql);
            }
        }

        /// <summary>
        /// Album counterpart of RepairArtistRatings; it also inserts rating 0 for the active user.
        /// </summary>
        public void RepairAlbumRatings()
        {
            string sql = string.Format($"SELECT album_id FROM tblalbums WHERE album_id NOT IN(SELECT album_id FROM tblalbumrating WHERE user_id={HeliumGlobal.Instance.ActiveUserId})");
            List<int> albums = new List<int>();
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    albums.Add(DbHelpers.GetDbInt(dr, 0));
                }
            }

            foreach (var id in albums)
            {
                sql = string.Format($"INSERT INTO tblalbumrating (album_id, rating, user_id) VALUES ({id}, 0, {HeliumGlobal.Instance.ActiveUserId})");
                ExecuteNonQuery(sql);
            }
        }

        #endregion

        #region Fix tbldetail.currenttrack where null

        /// <summary>
        /// Fills parentcurrenttrack from current_track only where it is NULL; rows that already
        /// have a value keep it.
        /// </summary>
        public void UpdateParentCurrentTrack()
        {
            string sql = "update tbldetail set parentcurrenttrack = current_track where ParentCurrentTrack is null";
            ExecuteNonQuery(sql);
        }

        #endregion

        #region CE Compact specific

        /// <summary>
        /// Reseeds a SQL Server Compact identity column so it continues after the current maximum
        /// key. Example: a maximum album_id of 250 sets IDENTITY (251,1).
        /// </summary>
        void indexTable(string tableName, string keyName)
        {
            string sql = string.Format($"SELECT Max({keyName}) FROM {tableName}");
            // If ExecuteScalarAsInt yields its -1 argument, the seed becomes 0.
            var max = ExecuteScalarAsInt(sql, -1);
            // The names are placed inside square brackets in the ALTER but left bare in the SELECT
            // above.
            sql = string.Format($"ALTER TABLE [{tableName}] ALTER COLUMN [{keyName}] IDENTITY ({max+1},1)");
            ExecuteNonQuery(sql);
        }

        #region Optimize SQL CE

        /// <summary>
        /// Reseeds the identity columns of six core tables, calling indexTable for each.
        /// </summary>
        public void OptimizeCETables()
        {
            indexTable("tblAlbums", "album_id");
            indexTable("tblArtists", "artist_id");
            indexTable("tblDetail", "detail_id");
            indexTable("tblGenres", "genre_id");
            indexTable("tblLabels", "label_id");
            indexTable("tblPlaylists", "playlist_id");
        }
        #endregion

        #region Shrink SQL CE
        /// <summary>
        /// Opens the database file through SqlCeEngine and calls Shrink, which reclaims empty
        /// pages. The filename is placed into the connection string as given.
        /// </summary>
        public void ShrinkCeDatabase(string filename)
        {            
            System.Data.SqlServerCe.SqlCeEngine engine = new SqlCeEngine($"Data Source = {filename}");
            engine.Shrink();
        }
        #endregion

        #endregion

        #region Optimize

        /// <summary>
        /// Rebuilds every index on thirteen listed tables, with one ALTER INDEX statement per
        /// table.
        /// </summary>
        public void OptimizeSqlServerDatabase()
        {
            List<string> tables = new List<string> { "tblAlbums",
                                                     "tblArtist_x_Detail",
                                                     "tblArtists",
                                                     "tblComments",
                                                     "tblDetail",
                                                     "tblRating",
                                                     "tblAlbumRating",
                                                     "tblArtistRating",
                                                     "tblHistory",
                                                     "tblEntries",
                                                     "tblArtistRelations",
                                                     "tblGenre_x_Detail",
                                                     "tblLabels_x_Detail"};

            var cd = HeliumGlobal.Instance;

            foreach (string s in tables)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append($"ALTER INDEX ALL ON {s} ");
                // FILLFACTOR 80 leaves a fifth of each index leaf page free, SORT_IN_TEMPDB puts
                // the sort work in tempdb, and STATISTICS_NORECOMPUTE turns off automatic
                // statistics updates for these indexes.
                sb.AppendLine(@"REBUILD WITH(FILLFACTOR = 80, SORT_IN_TEMPDB = ON, STATISTICS_NORECOMPUTE = ON);");
                ExecuteNonQuery(sb.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the same thirteen tables on MySQL; ALTER TABLE ... FORCE makes the server
        /// rebuild each table.
        /// </summary>
        public void OptimizeMySqlDatabase()
        {
            List<string> tables = new List<string> {"tblAlbums",
                                                    "tblArtist_x_Detail",
                                                    "tblArtists",
                                                    "tblComments",
                                                    "tblDetail",
                                                    "tblRating",
                                                    "tblAlbumRating",
                                                    "tblArtistRating",
                                                    "tblHistory",
                                                    "tblEntries",
                                                    "tblArtistRelations",
                                                    "tblGenre_x_Detail",
                                                    "tblLabels_x_Detail"};

            foreach (string s in tables)
            {
                string sql = $"ALTER TABLE {s} FORCE";
                ExecuteNonQuery(sql);
            }
        }


        #endregion

        #region Imagecache

        /// <summary>
        /// Resolves the image cache folder: the IMAGECACHE text if it is set, otherwise the global
        /// default. It expands %appdata% and %programdata% and ensures a trailing backslash.
        /// </summary>
        public string ImageCachePath
        {
            get
            {
                string sql = string.Format($"SELECT value FROM tbltexts WHERE TextKey = {DbHelpers.QuotedArg("IMAGECACHE")}");
                var s = ExecuteScalarAsString(sql);
                if (string.IsNullOrEmpty(s))
                    s = HeliumGlobal.Instance.ImageCacheFolder;

                // Only the all-lower and all-upper spellings are replaced, so "%AppData%" passes
                // through unchanged. Example: "%appdata%\cache" becomes the ApplicationData folder
                // path followed by "\cache\".
                s = s.Replace("%appdata%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                s = s.Replace("%APPDATA%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                s = s.Replace("%programdata%", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                s = s.Replace("%PROGRAMDATA%", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));

                return Helium.Utils.FileSystemHelper.IncludeTrailingBackslash(s);
            }
        }

        #endregion 

        #region Album Collection Order
        /// <summary>
        /// Keeps a single albumcollectionorder entry: every existing one is deleted, whoever owns
        /// it, and the new JSON is stored under the default user's id.
        /// </summary>
        public void SaveAlbumCollectionOrder(string json)
        {
            string sql = $"DELETE FROM tblTemplates WHERE TemplateType = 'albumcollectionorder'";
            ExecuteNonQuery(sql);

            sql = $"INSERT INTO tblTemplates (TemplateType, TemplateData, User_id) VALUES ({DbHelpers.QuotedArg("albumcollectionorder")}, {DbHelpers.QuotedArg(json)}, {HeliumGlobal.Instance.UserManager.GetDefaultUser().UserId})";

            ExecuteNonQuery(sql);
        }
        #endregion

        /// <summary>
        /// Delete-then-insert keeps at most one IMAGECACHE row, which ImageCachePath reads back.
        /// </summary>
        public void UpdateImageCachePath(string path)
        {
            string sql = $"DELETE FROM tblTexts WHERE TextKey = 'IMAGECACHE'";
            ExecuteNonQuery(sql);

            sql = $"INSERT INTO tbltexts (TextKey, Value) VALUES ({DbHelpers.QuotedArg("IMAGECACHE")}, {DbHelpers.QuotedArg(path)})";
            ExecuteNonQuery(sql);
        }

        /// <summary>
        /// Returns every history row, for any user, whose detail id is in the given list.
        /// </summary>
        public List<HistoryHolderHelper> GetHistoryForSubtracks(List<int> detailIds)
        {
            var res = new List<HistoryHolderHelper>();

            // First make a comma separated list...
            var parms = string.Join(",", detailIds);

            // An empty list joins to "", and an IN () clause is not valid SQL, so the method
            // returns the empty result first. Example: [3, 7, 9] becomes "3,7,9".
            if (string.IsNullOrWhiteSpace(parms))
                return res;

            string sql = string.Format($"SELECT detail_id, playeddate, user_id FROM tblhistory WHERE detail_id IN ({parms})");
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    res.Add(new HistoryHolderHelper() { DetailId = DbHelpers.GetDbInt(dr, 0), PlayedDate=DbHelpers.GetDbDateTime(dr, 1), UserId = DbHelpers.GetDbInt(dr, 2)});
                }
            }
            return res;
        }

        /// <summary>
        /// Inserts one history row per holder with a single parameterized command, keeping each
        /// holder's own user id and date.
        /// </summary>
        public void AddToHistory(List<HistoryHolderHelper> holders)
        {
            string sql = "INSERT INTO tblHistory (Detail_ID, PlayedDate, User_ID) VALUES (@detailId, @playedDate, @userId)";
            DbCommand cmd = null;
            switch (Connection.DatabaseType)
            {
                case DatabaseTypes.SQLServerCompact:
                    cmd = new SqlCeCommand(sql, (SqlCeConnection)Connection.DatabaseConnection);
                    break;
                case DatabaseTypes.SQLServer:
                    cmd = new SqlCommand(sql, (SqlConnection)Connection.DatabaseConnection);
                    cmd.CommandTimeout = 9999;
                    break;
                case DatabaseTypes.MySQL:
                    cmd = new MySqlCommand(sql, (MySqlConnection)Connection.DatabaseConnection);
                    break;
                case DatabaseTypes.SQLite:
                    cmd = new SqliteCommand(sql, (SqliteConnection)Connection.DatabaseConnection);
                    break;
            }

            // An empty list runs nothing and leaves the connection as it was.
            foreach (var holder in holders)
            {
                // The command is reused, so the previous holder's parameters are cleared before
                // the new ones are added.
                cmd.Parameters.Clear();

                switch (Connection.DatabaseType)
                {
                    case DatabaseTypes.SQLServerCompact:
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@detailId", holder.DetailId);
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@playedDate", holder.PlayedDate);
                        ((SqlCeCommand)cmd).Parameters.AddWithValue("@userId", holder.UserId);
                        break;
                    case DatabaseTypes.SQLServer:
                        ((SqlCommand)cmd).Parameters.AddWithValue("@detailId", holder.DetailId);
                        ((SqlCommand)cmd).Parameters.AddWithValue("@playedDate", holder.PlayedDate);
                        ((SqlCommand)cmd).Parameters.AddWithValue("@userId", holder.UserId);
                        break;
                    case DatabaseTypes.MySQL:
                        ((MySqlCommand)cmd).Parameters.AddWithValue("@detailId", holder.DetailId);
                        ((MySqlCommand)cmd).Parameters.AddWithValue("@playedDate", holder.PlayedDate);
                        ((MySqlCommand)cmd).Parameters.AddWithValue("@userId", holder.UserId);
                        break;
                    case DatabaseTypes.SQLite:
                        ((SqliteCommand)cmd).Parameters.AddWithValue("@detailId", holder.DetailId);
                        ((SqliteCommand)cmd).Parameters.AddWithValue("@playedDate", holder.PlayedDate);
                        ((SqliteCommand)cmd).Parameters.AddWithValue("@userId", holder.UserId);
                        break;
                }

                // Checked inside the loop so that, if needed, the connection is opened before the
                // first insert.
                if (cmd.Connection.State == ConnectionState.Closed)
                    cmd.Connection.Open();

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds one folder to tbladdpaths; the path text is quoted through QuotedArg.
        /// </summary>
        public void AddAddPath(string folder)
        {
            string sql = $"INSERT INTO tbladdpaths (path) VALUES ({DbHelpers.QuotedArg(folder)})";
            ExecuteNonQuery(sql);
        }

        #region Neon scripting

        /// <summary>
        /// Copies a reader's result into a NeonDataReader, with one NeonDataRow per row and each
        /// column value as a dynamic field, so the data stays usable after the reader is disposed.
        /// </summary>
        public NeonDataReader GetSqlDataByReader(string sql)
        {
            var nr = new NeonDataReader();
            nr.Rows = new List<NeonDataRow>();

            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    var nrow = new NeonDataRow();
                    var fields = new List<dynamic>();
                    for (int i = 0; i < dr.FieldCount; i++)
                    {
                        // The indexer returns the raw provider value, so SQL NULLs arrive as
                        // DBNull.Value rather than null.
                        fields.Add(dr[i]);
                    }
                    nrow.Fields = fields;
                    nr.Rows.Add(nrow);
                }
            }

            return nr;
        }

        /// <summary>
        /// Runs the given text unchanged as a non-query through the base helper.
        /// </summary>
        public void ExecSql(string sql)
        {
            ExecuteNonQuery(sql);
        }

        #endregion

        #region MySql check status and lower case tables names

        /// <summary>
        /// Reads selected MySQL server variables and logs each one. It returns one line per setting
        /// that falls below its threshold, or an empty string when all pass.
        /// </summary>
        public string CheckMySqlStatus(ILog log)
        {
            string sql = @"SHOW VARIABLES where (variable_name like 'wait_timeout') or (variable_name like 'NET_read_timeout') or (variable_name like 'connect_timeout') or (variable_name like 'lower_case_table_names') or (variable_name like 'innodb_buffer_pool_size') or (variable_name like 'innodb_log_file_size') or (variable_name like 'max_allowed_packet') or (variable_name like 'connect_timeout') ";
            var res = new Dictionary<string, long>();
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    // Keys are lower-cased so the lookups below match whatever case the server
                    // reports; a repeated name simply overwrites the earlier entry.
                    string key = DbHelpers.GetDbString(dr, 0).ToLowerInvariant();
                    string values = DbHelpers.GetDbString(dr, 1);
                    long lngVal = 0;
                    // TryParse leaves 0 for values that are not whole numbers, so a text value
                    // such as "OFF" is stored as 0.
                    long.TryParse(values, out lngVal);
                    res[key] = lngVal;
                    log.Info("Key: " + key + " v:" + lngVal);
                }
            }

            // Each indexer lookup needs that variable in the result; a variable the server did not
            // return makes the lookup throw KeyNotFoundException.
            bool innodb_buffer_pool_size_ok = res["innodb_buffer_pool_size"] >= 1073741824L;
            bool innodb_log_file_size_ok = res["innodb_log_file_size"] >= 524288000L;
            // lower_case_table_names must equal exactly 1; the other checks are minimum values.
            bool lower_case_table_names_ok = res["lower_case_table_names"] == 1L;
            bool max_allowed_packet_ok = res["max_allowed_packet"] >= 16777216L;
            bool wait_timeout_ok = res["wait_timeout"] >= 7000L;

            StringBuilder sb = new StringBuilder();
            if (!innodb_buffer_pool_size_ok)
                sb.AppendLine("-Buffer pool size should be bigger");

            if (!innodb_log_file_size_ok)
                sb.AppendLine("-Log file size should be bigger");

            if (!lower_case_table_names_ok)
                sb.AppendLine("-Lower case table names is incorrect");

            if (!max_allowed_packet_ok)
                sb.AppendLine("-Max allowed packet size should be bigger");

            if (!wait_timeout_ok)
                sb.AppendLine("-Wait timeout is to small");

            return sb.ToString();
        }
        #endregion

        #region Repair ratings

        /// <summary>
        /// This adds a NULL rating row for each track that has no row for the active user. Then,
        /// for albums and artists with more than one row for this user, it deletes this user's rows
        /// for that album or artist and inserts a single row with rating 0 for this user.
        /// </summary>
        public void RepairRatings()
        {
            // Example: tracks {1, 2, 3} with rating rows only for 2 give idsToFix {1, 3}, and
            // those two tracks get NULL rating rows for the active user.
            string sql = "SELECT detail_id FROM tblDetail";
            var detailIds = new HashSet<int>();
            var detailIdsWithRating = new HashSet<int>();

            var idsToFix = new HashSet<int>();

            // The two reads share the connection from GetConnection, and both readers are disposed
            // before the inserts run through the base ExecuteNonQuery.
            using (var conn = GetConnection)
            {
                using (var dr = ExecuteReader(sql, conn))
                {
                    while (dr.Read())
                    {
                        detailIds.Add(DbHelpers.GetDbInt(dr, 0));
                    }
                }

                sql = string.Format($"SELECT detail_id FROM tblRating WHERE user_id={HeliumGlobal.Instance.ActiveUserId}");
                using (var dr = ExecuteReader(sql, conn))
                {
                    while (dr.Read())
                    {
                        detailIdsWithRating.Add(DbHelpers.GetDbInt(dr, 0));
                    }
                }

                foreach (int i in detailIds)
                {
                    if (!detailIdsWithRating.Contains(i))
                    {
                       idsToFix.Add(i);
                    }
                }

                foreach (int i in idsToFix)
                {
                    sql = string.Format($"INSERT INTO tblRating (detail_id, rating, user_id) VALUES({i}, NULL, {HeliumGlobal.Instance.ActiveUserId})");
                    ExecuteNonQuery(sql);
                }
            }

                var albumIds = new HashSet<int>();

                // HAVING count(*) > 1 picks only albums with duplicate rows for this user, so an
                // album with exactly one row keeps its rating. Example: three rows for album 12
                // are replaced by one row with rating 0.
                sql = string.Format($"SELECT album_id, count(*)  FROM tblAlbumRating where user_id = {HeliumGlobal.Instance.ActiveUserId} Group By album_id HAVING count(*) > 1");
                using (var dr = ExecuteReader(sql))
                {
                    while (dr.Read())
                    {
                        albumIds.Add(DbHelpers.GetDbInt(dr, 0));
                    }
                }

                foreach (int i in albumIds)
                {
                    sql = string.Format($"delete from tblalbumrating where album_id={i} and user_id={HeliumGlobal.Instance.ActiveUserId}");
                    ExecuteNonQuery(sql);
                    sql = string.Format($"insert into tblalbumrating (album_id, rating, user_id) VALUES ({i}, 0, {HeliumGlobal.Instance.ActiveUserId})");
                    ExecuteNonQuery(sql);
                }

                albumIds.Clear();
                // The albumIds set is cleared and reused to hold artist ids.
                sql = string.Format($"SELECT artist_id, count(*)  FROM tblartistrating where user_id = {HeliumGlobal.Instance.ActiveUserId} Group By artist_id HAVING count(*) > 1");
                using (var dr = ExecuteReader(sql))
                {
                    while (dr.Read())
                    {
                        albumIds.Add(DbHelpers.GetDbInt(dr, 0));
                    }
                }

                foreach (int i in albumIds)
                {
                    sql = string.Format($"delete from tblartistrating where artist_id={i} and user_id={HeliumGlobal.Instance.ActiveUserId}");
                    ExecuteNonQuery(sql);
                    sql = string.Format($"insert into tblartistrating (artist_id, rating, user_id) VALUES ({i}, 0, {HeliumGlobal.Instance.ActiveUserId})");
                    ExecuteNonQuery(sql);
                }
        }
        #endregion

        #region Update tblartists.totalitems

        /// <summary>
        /// Recomputes totalitems from tblartist_x_detail, but only for artists whose stored
        /// totalitems is above 0.
        /// </summary>
        public void UpdateArtistTotalCount()
        {
            var l = new List<int>();

            string sql = "select artist_id from tblartists where totalitems > 0";
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    l.Add(DbHelpers.GetDbInt(dr, 0));
                }
            }

            foreach (int i in l)
            {
                sql = string.Format($"select count(detail_id) from tblartist_x_detail where artist_id={i}");
                // Example: an artist linked to 12 tracks gets totalitems=12; if the count comes
                // back 0, the artist stores 0 and later runs skip it.
                int val = ExecuteScalarAsInt(sql, -1);

                sql = string.Format($"update tblartists set totalitems={val} where artist_id={i}");
                ExecuteNonQuery(sql);
            }

        }
        #endregion


        #region Get files info


        /// <summary>
        /// Returns true as soon as one track's path contains the given text; unlike
        /// PerformRemapPath, this pattern has % on both sides, so the text can match anywhere in
        /// the path.
        /// </summary>
        public bool AnyFilesInPath(string path)
        {
            string filter = "%" + path + "%";

            if (Connection.DatabaseType == DatabaseTypes.MySQL)
                filter = "%" + DbHelpers.FixBackslashForMySql(path, false) + "%";

            string sql = $"SELECT detail_id FROM tblDetail WHERE path LIKE {DbHelpers.QuotedArg(filter)}";
            using (var dr = ExecuteReader(sql))
            {
                while (dr.Read())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Deletes the tblAddPaths rows whose Path equals the given text exactly, quoted through
        /// QuotedArg.
        /// </summary>
        public void DeleteSyncPathByPath(string path)
        {
            string sql = $"DELETE FROM tblAddPaths WHERE Path={DbHelpers.QuotedArg(path)}";
            ExecuteNonQuery(sql);
        }

        #endregion

        #endregion
    }
}
