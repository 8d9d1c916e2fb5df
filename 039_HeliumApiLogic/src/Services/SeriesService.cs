/*
 * Exposes series names by returning the general data access result as is, with no filtering,
 * ordering or caching added in this layer.
 */
using System.Collections.Generic;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;

namespace Helium.Api.Logic.Services;

public class SeriesService : ISeriesService
{
    private readonly IGeneralDataAccess _databaseRepository;
    
    public SeriesService(IGeneralDataAccess databaseRepository)
    {
        _databaseRepository = databaseRepository;
    }

    public IEnumerable<string> GetSeries()
    {
        return _databaseRepository.GetSeries();
    }
}
