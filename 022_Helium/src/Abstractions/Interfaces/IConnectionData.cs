/*
 * Contract for connection settings: file name, server, database, credentials, port, user id,
 * secure flag and database type, plus a load method.
 */
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces
{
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
        DatabaseTypes DatabaseType { get; set; }
        void LoadDatabaseSettings();
    }
}
