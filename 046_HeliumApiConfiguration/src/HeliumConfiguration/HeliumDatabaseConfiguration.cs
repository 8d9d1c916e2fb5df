/*
 * Loads the database connection settings from a JSON file when constructed. LoadConfiguration
 * checks the path, reads the file and deserializes it into a HeliumConnectionData, which the
 * public ConnectionData field then exposes.
 */
using System;
using System.IO;
using System.Text.Json;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Json;
using Helium.Dal.Core.Abstractions.Interfaces;

namespace Helium.Api.Configuration.HeliumConfiguration;

public class HeliumDatabaseConfiguration : IHeliumDatabaseConfiguration
{

    #region Fields

    private readonly string _configurationFileName;
    public IConnectionData ConnectionData;
    
    #endregion Fields
    

    #region Constructors / Destructors

    public HeliumDatabaseConfiguration(string configurationFileName)
    {
        _configurationFileName = configurationFileName;
        LoadConfiguration();
    }

    #endregion Constructors / Destructors

    #region Methods

    /// <summary>
    /// Throws before reading if the path is empty or the file is missing. Calling it again re-reads
    /// the file and replaces ConnectionData. The path is used exactly as given, with no
    /// %PROGRAMDATA% expansion.
    /// </summary>
    public void LoadConfiguration()
    {
        if(string.IsNullOrEmpty(_configurationFileName))
            throw new Exception("No configuration file specified."); 

        if(!File.Exists(_configurationFileName))
            throw new Exception("Configuration file could not be found.");

        var serializedConfiguration = File.ReadAllText(_configurationFileName);
        ConnectionData = JsonSerializer.Deserialize<HeliumConnectionData>(serializedConfiguration, ApiJsonOptions.Default);
    }

    #endregion Methods
}
