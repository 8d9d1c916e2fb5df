/*
 * Supplies the current user as the default user id from the data layer: each read of UserId
 * queries the repository again, and assignments to it are discarded.
 */
using Helium.Abstractions.Interfaces;
using Streamer.Models.Interfaces.Data;

namespace Streamer.AppBootstrapper.Models
{
    public class HeliumDefaultUser : ICurrentUser
    {
        private readonly IGeneralDataAccess _databaseRepository;

        public HeliumDefaultUser(IGeneralDataAccess databaseRepository)
        {
            _databaseRepository = databaseRepository;
        }

        public int UserId
        {
            get
            {
                return _databaseRepository.GetDefaultUserId();
            }
            set
            { }
        }

        public string Username { get; }
    }
}
