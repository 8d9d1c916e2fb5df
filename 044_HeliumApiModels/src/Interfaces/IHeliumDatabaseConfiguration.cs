/*
 * Loads the database configuration through a single call that returns nothing.
 */
namespace Helium.Api.Models.Interfaces;

public interface IHeliumDatabaseConfiguration
{
	void LoadConfiguration();
}
