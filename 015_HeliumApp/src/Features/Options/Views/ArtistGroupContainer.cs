/*
 * Pairs an ArtistGroupModes value with a display label for one artist grouping choice.
 */
using Helium.App.Models.Types;

namespace Helium.App.Features.Options.Views
{
    public class ArtistGroupContainer
    {
        public ArtistGroupModes GroupField { get; set; }

        public string? DisplayName { get; set; }
    }
}
