/*
 * Lists eight album filter values; NeverPlayed is zero and TotalAlbums comes last.
 */
namespace Helium.App.ViewModels;

public enum AlbumInsightsFilter
{
    NeverPlayed,
    PlayedLast90Days,
    NotPlayedLastYear,
    MissingCoverArt,
    TopRated,
    RecentlyPlayed,
    Favourites,
    TotalAlbums
}
