using System.Collections.Generic;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Interfaces.Services;

namespace Helium.Api.Logic.Services;

/// <summary>
/// The musical keys (initial keys) the library's tracks carry, as the database lists them.
/// </summary>
public class InitialKeysService : IInitialKeysService
{
    private readonly IGeneralDataAccess _generalDataAccess;

    public InitialKeysService(IGeneralDataAccess generalDataAccess)
    {
        _generalDataAccess = generalDataAccess;
    }

    public IEnumerable<string> GetInitialKeys()
    {
        return _generalDataAccess.GetInitialKeys();
    }
}
