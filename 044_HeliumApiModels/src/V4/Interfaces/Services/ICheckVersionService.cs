/*
 * Declares a check for a newer version, made from a VersionRequest.
 */
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Entities.Response;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface ICheckVersionService
{
    VersionResponse CheckForNewVersion(VersionRequest versionRequest);
}
