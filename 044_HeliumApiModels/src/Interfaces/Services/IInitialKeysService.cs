/*
 * Declares a listing of initial keys as plain strings.
 */
namespace Helium.Api.Models.Interfaces.Services;

public interface IInitialKeysService
{
    IEnumerable<string> GetInitialKeys();
}
