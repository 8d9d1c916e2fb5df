/*
 * Describes a requested page of results by its start index and page size.
 */
namespace Helium.Api.Models.Entities.Filters.Base;

public interface IPaginationFilter
{
	int StartIndex { get; set; }

	int PageSize { get; set; }
}
