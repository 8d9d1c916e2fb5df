/*
 * Declares a listing of years as integers.
 */
namespace Helium.Api.Models.Interfaces.Services;

public interface IYearsService
{
    IEnumerable<int> GetYears();
}
