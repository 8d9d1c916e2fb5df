/*
 * Declares one asynchronous search that produces a SearchResultViewModel from a SearchFilter.
 */
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IGenericDataService
{
    Task<SearchResultViewModel> GetSearchResult(SearchFilter searchFilter);
}
