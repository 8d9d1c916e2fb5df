/*
 * Checks the GetHash extension on ConnectionData. The hash must be uppercase hex of one to eight
 * digits, equal across processes and unaffected by the password. It must differ between database
 * engines and, for server engines, between database names, while SQLite connections differ only by
 * file name.
 */
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions.Extensions;
using Helium.Models;

namespace Helium.Abstractions.Tests;

/// <summary>
/// GetHash names the per-database picture cache folder: the same database must give the same name
/// in every run, another database another name.
/// </summary>
public class ConnectionHashTests
{
    /// <summary>
    /// Builds a server connection where only the engine, database name and password vary, so each
    /// test changes one of them.
    /// </summary>
    private static ConnectionData Server(DatabaseTypes type, string database, string password = "secret") => new ConnectionData
    {
        DatabaseType = type, Server = "127.0.0.1", Port = 3306, Database = database, Username = "helium", Password = password,
        Filename = "ignored.db"
    };

    [Fact]
    public void Hash_is_stable_hex_and_ignores_the_password()
    {
        var hash = Server(DatabaseTypes.MySQL, "library").GetHash();

        Assert.Matches("^[0-9A-F]{1,8}$", hash);
        // The second connection differs only in its password.
        Assert.Equal(hash, Server(DatabaseTypes.MySQL, "library", "changed").GetHash());
        // Fixed across processes (string.GetHashCode is not).
        Assert.Equal("2A832475", new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = "/data/default.db" }.GetHash());
    }

    [Theory]
    [InlineData(DatabaseTypes.MySQL)]
    [InlineData(DatabaseTypes.SQLServer)]
    public void Server_databases_differ_by_name(DatabaseTypes type)
    {
        // For each server engine, the two connections differ only in the database name.
        Assert.NotEqual(Server(type, "library").GetHash(), Server(type, "other").GetHash());
    }

    [Fact]
    public void Engines_differ_for_the_same_settings_and_sqlite_uses_the_file()
    {
        Assert.NotEqual(Server(DatabaseTypes.MySQL, "library").GetHash(), Server(DatabaseTypes.SQLServer, "library").GetHash());

        // Database differs between first and sameFile, yet their hashes must match, because for
        // SQLite the file name decides.
        var first = new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = "/data/a.db", Database = "x" };
        var sameFile = new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = "/data/a.db", Database = "y" };
        var otherFile = new ConnectionData { DatabaseType = DatabaseTypes.SQLite, Filename = "/data/b.db", Database = "x" };
        Assert.Equal(first.GetHash(), sameFile.GetHash());
        Assert.NotEqual(first.GetHash(), otherFile.GetHash());
    }
}
