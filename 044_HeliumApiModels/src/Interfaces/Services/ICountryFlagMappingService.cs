/*
 * Declares listing, adding from a request, and deleting by id of country-flag mappings.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;

namespace Helium.Api.Models.Interfaces.Services;

public interface ICountryFlagMappingService
{
    IEnumerable<CountryFlagMapping> GetAll();
    void Add(CountryFlagMappingRequest countryFlagMappingRequest);
    void Delete(int id);
}
