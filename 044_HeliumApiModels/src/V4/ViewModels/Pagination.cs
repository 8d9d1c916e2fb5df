/*
 * Paging state: start index, page size, total items and items left.
 */
namespace Helium.Api.Models.V4.ViewModels
{
    public class Pagination
    {
        public int ItemsLeft { get; set; }
        
        public int StartIndex { get; set; }

        public int PageSize { get; set; }

        public int TotalItems { get; set; }
    }
}
