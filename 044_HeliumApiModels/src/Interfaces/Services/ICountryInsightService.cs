/*
 * Declares per-country insight and a random pick of releases, eight unless count says otherwise.
 */
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

public interface ICountryInsightService
{
    Task<CountryInsightViewModel> GetInsight(string country);
    Task<IEnumerable<AlbumViewModel>> GetRandomReleases(string country, int count = 8);
}
