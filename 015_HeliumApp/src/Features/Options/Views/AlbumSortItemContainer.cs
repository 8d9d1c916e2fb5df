/*
 * Pairs an AlbumViewSortFields value with a display label for one album sort choice.
 */
using Helium.App.Models.Templates;

namespace Helium.App.Features.Options.Views
{
    public class AlbumSortItemContainer 
    {
        public AlbumViewSortFields SortField { get; set; }

        public string? DisplayName { get; set; }
    }
}
