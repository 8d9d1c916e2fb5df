using Helium.Api.Models.V4.Entities.Request;
using Helium.Api.Models.V4.Entities.Response;

namespace Helium.Api.Models.V4.Interfaces.Services;

/// <summary>
/// Checks the request against the latest available version.
/// </summary>
public interface ICheckVersionService
{
    VersionResponse CheckForNewVersion(VersionRequest versionRequest);
}
