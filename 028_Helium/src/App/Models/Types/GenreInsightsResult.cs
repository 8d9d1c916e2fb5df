using System.Collections.Generic;

namespace Helium.App.Models.Types
{
    /// <summary>
    /// The genres with the most albums, and how many genres there are in all.
    /// </summary>
    public record GenreInsightsResult(List<GenreAlbumCount> TopGenres, int TotalCount);
}
