/*
 * Declares a listing of series names as strings.
 */
namespace Helium.Api.Models.Interfaces.Services;

public interface ISeriesService
{
    IEnumerable<string> GetSeries();
}
