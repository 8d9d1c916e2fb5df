/*
 * Declares saving the configuration and assigning its host and data source; SetHost also outputs a
 * host-changed flag.
 */
using Helium.Abstractions;

namespace Helium.Api.Models.Interfaces.StreamerConfiguration
{
    public interface IStreamerConfigurationPersistence
    {
        void SaveConfiguration();
        void SetHost(IHost host, out bool isHostChanged);
        void SetDataSource(IDataSource dataSource);
    }
}
