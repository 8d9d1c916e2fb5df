/*
 * Declares saving configuration and applying host and data source; SetHost reports whether the
 * host changed.
 */
namespace Helium.Api.Models.Interfaces.StreamerConfiguration;

public interface IApiConfigurationPersistence
{
    void SaveConfiguration();
    void SetHost(IHost host, out bool isHostChanged);
    void SetDataSource(IDataSource dataSource);
}
