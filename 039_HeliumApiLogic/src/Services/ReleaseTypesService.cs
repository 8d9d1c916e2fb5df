/*
 * Exposes the release types as integers by returning the general data access result as is, with no
 * filtering, ordering or caching in this layer.
 */
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;

namespace Helium.Api.Logic.Services;

public class ReleaseTypesService : IReleaseTypesService
{
    private readonly IGeneralDataAccess _databaseRepository;
    
    public ReleaseTypesService(IGeneralDataAccess databaseRepository)
    {
        _databaseRepository = databaseRepository;
    }
    
    public IEnumerable<int> GetReleaseTypes()
    {
        return _databaseRepository.GetReleaseTypes();
    }
}
