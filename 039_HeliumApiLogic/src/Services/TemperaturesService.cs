/*
 * Passes temperature and year queries straight through to the general data access without further
 * processing.
 */
using System.Collections.Generic;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;

namespace Helium.Api.Logic.Services;

public class TemperaturesService : ITemperaturesService
{
    private readonly IGeneralDataAccess databaseRepository;

    public TemperaturesService(IGeneralDataAccess databaseRepository)
    {
        this.databaseRepository = databaseRepository;
    }

    public IEnumerable<int> GetTemperatures()
    {
        return databaseRepository.GetTemperatures();
    }

    /// <summary>
    /// Returns whatever years the data access links to the given temperature.
    /// </summary>
    public IEnumerable<int> GetYears(int temperature)
    {
        return databaseRepository.GetYearsForTemperature(temperature);
    }
}
