/*
 * Contract that returns the available years as integers.
 */
namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IYearsService
{
    IEnumerable<int> GetYears();
}
