/*
 * Plain data record implementing IConnectionData; HeliumDatabaseConfiguration fills it by
 * deserializing a JSON file whose keys match these property names.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Streamer.Configuration.HeliumConfiguration
{
    internal class HeliumConnectionData : IConnectionData
    {
        public string Filename { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public int UserId { get; set; }
        public DatabaseTypes DatabaseType { get; set; }
    }
}
