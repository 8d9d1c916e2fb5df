/*
 * Declares one asynchronous search that maps a SearchFilter to a SearchResultViewModel.
 */
using Helium.Api.Models.Entities.Filters;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

public interface IGenericDataService
{
    Task<SearchResultViewModel> GetSearchResult(SearchFilter searchFilter);
}
