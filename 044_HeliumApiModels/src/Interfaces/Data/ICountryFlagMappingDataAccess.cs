/*
 * Lists, adds and deletes country flag mappings; adds take a request object and deletes take an
 * id.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Data;

public interface ICountryFlagMappingDataAccess
{
	IEnumerable<CountryFlagMapping> GetAll();

	void Add(CountryFlagMappingRequest countryFlagMappingRequest);

	void Delete(int id);
}
