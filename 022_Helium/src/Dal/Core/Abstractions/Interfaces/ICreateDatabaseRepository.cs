/*
 * Creates a database from connection data, with or without a default password.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

public interface ICreateDatabaseRepository
{
    void CreateDatabase(IConnectionData connectionData, bool setDefaultPassword);
}
