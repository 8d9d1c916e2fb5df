using Helium.Api.Models.Types;
using Helium.Abstractions.Types;

namespace Helium.Api.Models.Interfaces.StreamerConfiguration;

/// <summary>
///     Database connection details for the configured database server.
/// </summary>
public interface IDataSource
{
    /// <summary>
    ///     Gets or sets the name of the database which the system is using.
    /// </summary>
    string DatabaseName { get; set; }

    /// <summary>
    ///     Gets or sets the type of the database (eg. MS-SQL, MariaDb.).
    /// </summary>
    DatabaseTypes DatabaseType { get; set; }

    /// <summary>
    ///     Gets or sets the filename which the current database is located in.
    ///     Only applicable when the <see cref="DatabaseType" /> is set to <see cref="DatabaseTypes.SQLite" />.
    /// </summary>
    string Filename { get; set; }

    /// <summary>
    ///     Gets or sets the password that is used to connect to the database
    ///     when logging in with an username/password.
    /// </summary>
    string Password { get; set; }

    /// <summary>
    ///     Gets or sets how passwords are stored in the database.
    /// </summary>
    PasswordFormat PasswordFormat { get; set; }

    /// <summary>
    ///     Gets or sets the port on which the server is running.
    /// </summary>
    int Port { get; set; }

    /// <summary>
    ///     Gets or sets the name of the database server on which
    ///     the <see cref="DatabaseName" /> runs on.
    /// </summary>
    string ServerName { get; set; }

    /// <summary>
    ///     Gets or sets the user name that is used to connect to the database.
    /// </summary>
    string UserName { get; set; }

    /// <summary>
    ///     Gets or sets whether a secure connection should be used over an insecure connection.
    /// </summary>
    bool SecureConnection { get; set; }
}
