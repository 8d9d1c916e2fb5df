/*
 * Pairs an ArtistViewSortFields value with a display label for one artist sort choice.
 */
using Helium.App.Models.Templates;

namespace Helium.App.Features.Options.Views
{
    public class ArtistSortItemContainer
    {
        public ArtistViewSortFields SortField { get; set; }

        public string? DisplayName { get; set; }
    }
}
