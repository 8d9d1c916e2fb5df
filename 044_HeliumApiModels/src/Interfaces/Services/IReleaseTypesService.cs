/*
 * Declares a listing of release types as integer codes.
 */
namespace Helium.Api.Models.Interfaces.Services;

public interface IReleaseTypesService
{
    IEnumerable<int> GetReleaseTypes();
}
