/*
 * Carries every field needed to reach any supported database, all settable. Which fields matter
 * depends on DatabaseType: GetHash, for one, reads Filename only for SQLite, and Server, Database
 * and Username for server types.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using Helium.Abstractions.Types;

public interface IConnectionData
{
    string Filename { get; set; }
    string Server { get; set; }
    string Database { get; set; }
    string Username { get; set; }
    string Password { get; set; }
    int Port { get; set; }
    int UserId { get; set; }
    bool SecureConnection { get; set; }
    bool VerifyServerCertificate { get; set; }
    string SslRootCertificate { get; set; }
    DatabaseTypes DatabaseType { get; set; }

    void LoadDatabaseSettings();

}
