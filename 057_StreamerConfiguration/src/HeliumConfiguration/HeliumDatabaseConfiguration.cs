/*
 * Reads database connection settings from a JSON file and exposes them through the public
 * ConnectionData field. The constructor stores the path and loads at once, so an empty path or a
 * missing file throws before the object can be used; calling LoadConfiguration again rereads the
 * file and replaces ConnectionData.
 */
using System;
using System.IO;
using Helium.Abstractions.Interfaces;
using Streamer.Models.Interfaces;
using Newtonsoft.Json;

namespace Streamer.Configuration.HeliumConfiguration
{
    public class HeliumDatabaseConfiguration : IHeliumDatabaseConfiguration
    {
        private readonly string _configurationFileName;
        public IConnectionData ConnectionData;

        public HeliumDatabaseConfiguration(string configurationFileName)
        {
            _configurationFileName = configurationFileName;
            LoadConfiguration();
        }

        public void LoadConfiguration()
        {
            if (string.IsNullOrEmpty(_configurationFileName))
            {
                throw new Exception("No configuration file specified.");
            }

            if (!File.Exists(_configurationFileName))
            {
                throw new Exception("Configuration file could not be found.");
            }

            var fileStr = File.ReadAllText(_configurationFileName);
            // A file holding only the JSON null literal makes DeserializeObject return null,
            // leaving ConnectionData null.
            ConnectionData = JsonConvert.DeserializeObject<HeliumConnectionData>(fileStr);
        }
    }
}
