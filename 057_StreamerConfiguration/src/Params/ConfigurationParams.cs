/*
 * Groups the data source, host and path settings that StreamerConfiguration reads from and writes
 * to one JSON file.
 */
using Streamer.Models.Interfaces.StreamerConfiguration;

namespace Streamer.Configuration.Params
{
    public class ConfigurationParams : IConfigurationParams
    {
        /// <summary>
        /// The parameters are concrete classes while the properties are interfaces, giving a
        /// deserializer types it can create.
        /// </summary>
        public ConfigurationParams(DataSource dataSource,
                Host host,
                ApplicationPaths applicationPaths)
        {
            DataSource = dataSource;
            Host = host;
            ApplicationPaths = applicationPaths;
        }

        public IDataSource DataSource { get; set; }
        public IHost Host { get; set; }
        public IApplicationPaths ApplicationPaths { get; set; }
    }
}
