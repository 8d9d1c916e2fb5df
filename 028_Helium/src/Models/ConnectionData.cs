/*
 * Holds how to reach a database: file name, server, database, credentials, port, user id and
 * database type. FilenameDisplay and PathDisplay split Filename for display and carry
 * [JsonIgnore], so Newtonsoft.Json leaves them out when serializing.
 */
using System.IO;
using Newtonsoft.Json;

namespace Helium.Models
{
    public class ConnectionData : Abstractions.Interfaces.IConnectionData
    {
        public string Filename { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public int UserId { get; set; }
        public Abstractions.Types.DatabaseTypes DatabaseType { get; set; }

        [JsonIgnore]
        public string FilenameDisplay
        {
            get
            {
                // For example, C:\Music\lib.db gives lib.db here, and PathDisplay gives C:\Music.
                return Path.GetFileName(Filename);
            }
        }

        [JsonIgnore]
        public string PathDisplay
        {
            get
            {
                return Path.GetDirectoryName(Filename);
            }
        }
    }
}
