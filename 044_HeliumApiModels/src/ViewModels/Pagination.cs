/*
 * Carries paging figures: items left, start index, page size and total; all default to zero.
 */
namespace Helium.Api.Models.ViewModels
{
    public class Pagination
    {
        public int ItemsLeft { get; set; }
        public int StartIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalItems { get; set; }
    }
}
