using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;

namespace Helium.Api.Logic.Services
{
    /// <summary>
    /// Implementation of <see cref="ICountryFlagMappingService"/> using the country flag mapping data access and premium version validator.
    /// </summary>
    public class CountryFlagMappingService : ICountryFlagMappingService
    {
        private ICountryFlagMappingDataAccess _countryFlagMappingDataAccess;
        private IPremiumVersionValidator _premiumVersionValidator;

        /// <summary>
        /// Initializes a new instance of the <see cref="CountryFlagMappingService"/> class.
        /// </summary>
        /// <param name="countryFlagMappingDataAccess">The country flag mapping data access.</param>
        /// <param name="premiumVersionValidator">The premium version validator.</param>
        public CountryFlagMappingService(ICountryFlagMappingDataAccess countryFlagMappingDataAccess, IPremiumVersionValidator premiumVersionValidator)
        {
            // Reads need no premium check; only Add and Delete are gated.
            _countryFlagMappingDataAccess = countryFlagMappingDataAccess;
            _premiumVersionValidator = premiumVersionValidator;
        }

        /// <summary>
        /// Gets all country flag mappings.
        /// </summary>
        /// <returns>A list of <see cref="CountryFlagMapping"/> objects.</returns>
        public IEnumerable<CountryFlagMapping> GetAll()
        {
            return _countryFlagMappingDataAccess.GetAll();
        }

        /// <summary>
        /// Adds a new country flag mapping via a request.
        /// </summary>
        /// <param name="countryFlagMappingRequest">The request to add a new country flag mapping.</param>
        public void Add(CountryFlagMappingRequest countryFlagMappingRequest)
        {
            // The premium check runs before any data access, so a non-premium caller causes no
            // write.
            _premiumVersionValidator.ThrowIfNotPremium();
            
            _countryFlagMappingDataAccess.Add(countryFlagMappingRequest);
        }

        /// <summary>
        /// Deletes a country flag mapping by ID.
        /// </summary>
        /// <param name="id">The id of the mapping to delete.</param>
        public void Delete(int id)
        {
            // Same gate as Add: deletion is rejected before the data layer is reached.
            _premiumVersionValidator.ThrowIfNotPremium();
            
            _countryFlagMappingDataAccess.Delete(id);
        }
    }
}
