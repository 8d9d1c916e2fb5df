/*
 * Declares an asynchronous check that turns a VersionRequest into a VersionResponse.
 */
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Entities.Response;

namespace Helium.Api.Models.Interfaces.Services;

public interface ICheckVersionService
{
    Task<VersionResponse> CheckForNewVersion(VersionRequest versionRequest);
}
