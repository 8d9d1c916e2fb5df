/*
 * Free-text search with paging; page size starts at 100, but an assigned 0 stays 0.
 */
using Helium.Api.Models.Entities.Filters.Base;

namespace Helium.Api.Models.Entities.Filters
{
	public class SearchFilter : IPaginationFilter
	{
		private const int DEFAULT_PAGE_SIZE = 100;
		public string? SearchText { get; set; }
		public int StartIndex { get; set; }
		public int PageSize { get; set; } = DEFAULT_PAGE_SIZE;
	}
}
