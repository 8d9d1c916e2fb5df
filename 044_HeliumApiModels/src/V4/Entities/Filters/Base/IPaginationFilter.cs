/*
 * Declares a page window as a start index and page size.
 */
namespace Helium.Api.Models.V4.Entities.Filters.Base;

public interface IPaginationFilter
{
    int StartIndex { get; set; }
    int PageSize { get; set; }
}
