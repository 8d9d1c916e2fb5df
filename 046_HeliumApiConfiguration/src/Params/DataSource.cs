/*
 * Stores database connection settings but hides, on read, any value that does not fit the selected
 * DatabaseType. File-based types show only Filename, and the other types show everything except
 * Filename. Setters always keep the raw value, so switching DatabaseType brings stored values back
 * into view.
 */
using Helium.Api.Models.Interfaces.StreamerConfiguration;
using Helium.Api.Models.Types;
using Helium.Api.Utils.Helpers;
using Helium.Abstractions.Types;

namespace Helium.Api.Configuration.Params;

public class DataSource : IDataSource
{
    #region Property Implementations

    private string _serverName;
    public string ServerName {
        get {
            // DatabaseHelper decides which types are file-based; for those, server, database, user
            // name and password all read as empty.
            return DatabaseHelper.IsFileBasedDatabase(DatabaseType) ? string.Empty : _serverName;
        }
        set => _serverName = value;
    }
    private string _databaseName;
    public string DatabaseName {
        get {
            return DatabaseHelper.IsFileBasedDatabase(DatabaseType) ? string.Empty : _databaseName;
        }
        set => _databaseName = value;
    }
    private string _filename;
    public string Filename {
        get {
            return DatabaseHelper.IsFileBasedDatabase(DatabaseType) ? _filename : string.Empty;
        }
        set => _filename = value;
    }
    private string _userName;
    public string UserName {
        get {
            return DatabaseHelper.IsFileBasedDatabase(DatabaseType) ? string.Empty : _userName;
        }
        set => _userName = value;
    }
    public bool SecureConnection { get; set; }
    private string _password;
    public string Password {
        get {
            return DatabaseHelper.IsFileBasedDatabase(DatabaseType) ? string.Empty : _password;
        }
        set => _password = value;
    }
    public PasswordFormat PasswordFormat { get; set; }
    public DatabaseTypes DatabaseType { get; set; }
    private int _port;
    public int Port {
        get {
            // Only MySQL and PostgreSQL report a port. For example, a stored 5432 reads as 0 under
            // any other type.
            return (DatabaseType != DatabaseTypes.MySQL && DatabaseType != DatabaseTypes.PostgreSQL) ? 0 : _port;
        }
        set => _port = value;
    }

    #endregion
}
