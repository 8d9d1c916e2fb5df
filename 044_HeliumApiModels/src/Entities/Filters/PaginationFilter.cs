/*
 * Plain paging window with no default: PageSize stays 0 until set.
 */
using Helium.Api.Models.Entities.Filters.Base;

namespace Helium.Api.Models.Entities.Filters;

public class PaginationFilter : IPaginationFilter
{
	public int StartIndex { get; set; }
	public int PageSize { get; set; }
}
