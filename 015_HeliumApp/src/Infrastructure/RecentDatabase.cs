/*
 * Keeps, for each of four database engines, a most-recent-first list of up to ten past
 * connections, and stores all four lists together in one JSON file. The constructor loads the
 * lists if the file exists. AddRecentDatabase changes only the list in memory. Nothing reaches
 * disk until SaveRecentDatabases is called, so callers must call it after adding an entry if the
 * change is to last.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Helium.Abstractions.Types;
using Helium.App.Models.Helpers;
using Helium.App.Models.Interfaces;
using Helium.App.Models.Types;
using IConnectionData = Helium.Dal.Core.Abstractions.Interfaces.IConnectionData;

namespace Helium.App.Infrastructure;

/// <summary>
/// The libraries opened before, one most-recent-first list per database engine, kept in recentdatabases.json in the
/// program's data folder.
/// </summary>
public class RecentDatabase : IRecentDatabase
{
    /// <summary>
    /// The cap for each list on its own. With ten SQL Server entries and ten MySQL entries, the
    /// file holds twenty connections in all.
    /// </summary>
    private const int MaxEntries = 10;

    /// <summary>
    /// The path is rebuilt from TalrofenHelpers.AppRootFolder on every access, so the constructor
    /// and SaveRecentDatabases always use the same file.
    /// </summary>
    private static string RecentDatabasesFile => Path.Combine(TalrofenHelpers.AppRootFolder, "recentdatabases.json");

    public List<ConnectionData> RecentSQLServerDatabases { get; private set; } = new List<ConnectionData>();
    public List<ConnectionData> RecentMySqlDatabases { get; private set; } = new List<ConnectionData>();
    public List<ConnectionData> RecentSQLiteDatabases { get; private set; } = new List<ConnectionData>();
    public List<ConnectionData> RecentPostgreSQLDatabases { get; private set; } = new List<ConnectionData>();

    /// <summary>
    /// When the file is missing, all four lists stay as the empty lists created by the property
    /// initializers.
    /// </summary>
    public RecentDatabase()
    {
        if (!File.Exists(RecentDatabasesFile))
        {
            return;
        }

        try
        {
            // Each list is taken from the JSON object separately. A list that is absent from the
            // file or stored as null keeps its empty default, so an older file that lacks one
            // engine still loads the other three.
            var stored = JsonSerializer.Deserialize<StoredLists>(File.ReadAllText(RecentDatabasesFile));
            RecentSQLServerDatabases = stored.RecentSQLServerDatabases ?? RecentSQLServerDatabases;
            RecentMySqlDatabases = stored.RecentMySqlDatabases ?? RecentMySqlDatabases;
            RecentSQLiteDatabases = stored.RecentSQLiteDatabases ?? RecentSQLiteDatabases;
            RecentPostgreSQLDatabases = stored.RecentPostgreSQLDatabases ?? RecentPostgreSQLDatabases;
        }
        catch (JsonException)
        {
            // An unreadable list starts empty and is written anew on the next save.
        }
    }

    /// <summary>
    /// Writes all four lists every time, replacing the whole file. Creating the directory first
    /// lets the first save work before the data folder exists.
    /// </summary>
    public void SaveRecentDatabases()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(RecentDatabasesFile));
        File.WriteAllText(RecentDatabasesFile, JsonSerializer.Serialize(new StoredLists
        {
            RecentSQLServerDatabases = RecentSQLServerDatabases,
            RecentMySqlDatabases = RecentMySqlDatabases,
            RecentSQLiteDatabases = RecentSQLiteDatabases,
            RecentPostgreSQLDatabases = RecentPostgreSQLDatabases
        }));
    }

    /// <summary>
    /// Puts the connection at the top of its engine's list (an entry for the same file, or server and database, moves
    /// up). SaveRecentDatabases persists the lists.
    /// </summary>
    public void AddRecentDatabase(IConnectionData cd)
    {
        // Picks the engine's list by DatabaseType. Every value that is not SQL Server, MySQL or
        // PostgreSQL goes to the SQLite list.
        List<ConnectionData> list = cd.DatabaseType switch
        {
            DatabaseTypes.SQLServer => RecentSQLServerDatabases,
            DatabaseTypes.MySQL => RecentMySqlDatabases,
            DatabaseTypes.PostgreSQL => RecentPostgreSQLDatabases,
            _ => RecentSQLiteDatabases
        };

        // An entry counts as the same connection when type, file name, server and database all
        // match. User name, password and port are not compared, so reopening with other
        // credentials replaces the old entry instead of adding a second one.
        list.RemoveAll(x => x.DatabaseType == cd.DatabaseType && x.Filename == cd.Filename && x.Server == cd.Server && x.Database == cd.Database);
        // Stores a new ConnectionData built from the fields of cd instead of cd itself. This gives
        // the list a ConnectionData whatever type implements IConnectionData, and later changes to
        // cd's properties do not alter the stored entry.
        list.Insert(0, new ConnectionData
        {
            Filename = cd.Filename,
            Server = cd.Server,
            Database = cd.Database,
            Username = cd.Username,
            Password = cd.Password,
            Port = cd.Port,
            UserId = cd.UserId,
            SecureConnection = cd.SecureConnection,
            VerifyServerCertificate = cd.VerifyServerCertificate,
            SslRootCertificate = cd.SslRootCertificate,
            DatabaseType = cd.DatabaseType
        });

        // The new entry went in at index 0, so trimming from MaxEntries onward drops the oldest
        // ones. For example, a full list of 10 plus a new entry has 11 items, and RemoveRange(10,
        // 1) removes the last one.
        if (list.Count > MaxEntries)
        {
            list.RemoveRange(MaxEntries, list.Count - MaxEntries);
        }
    }

    /// <summary>
    /// Serves only as the shape of the JSON file: one property for each engine, with the same names
    /// as the public lists.
    /// </summary>
    private sealed class StoredLists
    {
        public List<ConnectionData> RecentSQLServerDatabases { get; set; }
        public List<ConnectionData> RecentMySqlDatabases { get; set; }
        public List<ConnectionData> RecentSQLiteDatabases { get; set; }
        public List<ConnectionData> RecentPostgreSQLDatabases { get; set; }
    }
}
