/*
 * Contract for creating a database from an IConnectionData that describes the target.
 */
namespace Helium.Abstractions.Interfaces.Dal
{
    public interface ICreateDatabaseRepository
    {
        void CreateDatabase(IConnectionData connectionData);
    }
}
