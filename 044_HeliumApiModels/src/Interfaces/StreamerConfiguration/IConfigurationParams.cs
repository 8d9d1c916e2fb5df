/*
 * Groups settable configuration parts: a data source, a host, application paths and a
 * string-to-string path redirect map.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.StreamerConfiguration
{
    public interface IConfigurationParams
    {
        IDataSource DataSource { get; set; }
        IHost Host { get; set; }
        IApplicationPaths ApplicationPaths { get; set; }
        Dictionary<string, string> PathRedirects { get; set; }
    }
}
