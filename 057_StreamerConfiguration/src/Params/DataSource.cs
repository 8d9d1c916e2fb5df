/*
 * Stores database connection settings, with getters that blank out whatever the chosen
 * DatabaseType does not use. Setters always keep the value, so switching the type later makes a
 * stored value visible again.
 */
using Streamer.Models.Interfaces.StreamerConfiguration;
using Streamer.Models.Types;
using Helium.Abstractions.Types;

namespace Streamer.Configuration.Params
{
    public class DataSource : IDataSource
    {
        private string _serverName;
        private string _databaseName;
        private string _filename;
        private string _userName;
        private string _password;
        private int _port;

        public string ServerName
        {
            // For Lite, server, database, user name and password all read back as empty strings,
            // leaving only Filename.
            get { return DatabaseType == DatabaseTypes.Lite ? "" : _serverName; }
            set { _serverName = value; }
        }

        public string DatabaseName
        {
            get { return DatabaseType == DatabaseTypes.Lite ? "" : _databaseName; }
            set { _databaseName = value; }
        }

        public string Filename
        {
            // The reverse of the other getters: any type other than Lite reads the filename as
            // empty.
            get { return DatabaseType == DatabaseTypes.Lite ? _filename : ""; }
            set { _filename = value; }
        }

        public string UserName
        {
            get { return DatabaseType == DatabaseTypes.Lite ? "" : _userName; }
            set { _userName = value; }
        }

        public string Password
        {
            get { return DatabaseType == DatabaseTypes.Lite ? "" : _password; }
            set { _password = value; }
        }

        public PasswordFormat PasswordFormat { get; set; }

        public DatabaseTypes DatabaseType { get; set; }

        public int Port
        {
            // Only MySql returns the stored port; with _port set to 5000 and type Lite, Port reads
            // 0.
            get { return DatabaseType == DatabaseTypes.MySql ? _port : 0; }
            set { _port = value; }
        }
    }
}
