/*
 * Declares listing of temperatures and of years for one temperature.
 */
namespace Helium.Api.Models.Interfaces.Services;

public interface ITemperaturesService
{
    IEnumerable<int> GetTemperatures();
    IEnumerable<int> GetYears(int temperature);
}
