/*
 * The root object of the configuration file, grouping the data source, host and path sections with
 * a map of path redirects.
 */
using System.Collections.Generic;
using Helium.Api.Configuration.Encryption;
using Helium.Api.Models.Interfaces.StreamerConfiguration;

namespace Helium.Api.Configuration.Params;

public class ConfigurationParams
{
    #region Constructors / Destructors

    /// <summary>
    /// System.Text.Json can bind these parameters to JSON properties by matching names.
    /// PathRedirects is not a parameter, so it is filled through its setter.
    /// </summary>
    public ConfigurationParams(DataSource dataSource, Host host, ApplicationPaths applicationPaths)
    {
        DataSource = dataSource;
        Host = host;
        ApplicationPaths = applicationPaths;
    }

    #endregion 

    #region Properties

    public DataSource DataSource { get; set; }
    public Host Host { get; set; }
    public ApplicationPaths ApplicationPaths { get; set; }
    public Dictionary<string, string> PathRedirects { get; set; }

    #endregion 
}
