/*
 * Holds connection settings for a database reached either by filename or by server credentials,
 * along with the active user id and the database type.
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

        DatabaseTypes DatabaseType { get; set; }
    }
}
