using System.Collections.Generic;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;

namespace Helium.Api.Logic.Services;

/// <summary>
/// The release years the library holds, as the database lists them.
/// </summary>
public class YearsService : IYearsService
{
    private readonly IGeneralDataAccess _generalDataAccess;

    public YearsService(IGeneralDataAccess generalDataAccess)
    {
        _generalDataAccess = generalDataAccess;
    }

    public IEnumerable<int> GetYears()
    {
        return _generalDataAccess.GetYears();
    }
}
