/*
 * Pairs an ArtistSubGroup value with a display label for one artist subgroup choice.
 */
using Helium.App.Models.Types;

namespace Helium.App.Features.Options.Views
{
    public class ArtistSubGroupContainer
    {
        public ArtistSubGroup GroupField { get; set; }

        public string? DisplayName { get; set; }
    }
}
