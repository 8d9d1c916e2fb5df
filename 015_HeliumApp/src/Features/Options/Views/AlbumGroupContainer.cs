/*
 * Pairs an AlbumGroupModes value with a display label for one album grouping choice.
 */
using Helium.App.Models.Types;

namespace Helium.App.Features.Options.Views
{
    public class AlbumGroupContainer 
    {
        public AlbumGroupModes GroupField { get; set; }

        public string? DisplayName { get; set; }
    }
}
