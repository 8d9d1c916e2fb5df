/*
 * Declares a single call that loads the database configuration.
 */
namespace Helium.Api.Models.V4.Interfaces;

public interface IHeliumDatabaseConfiguration
{
    void LoadConfiguration();
}
