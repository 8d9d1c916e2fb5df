/*
 * Lists four artist filters; NeverPlayed is zero and TotalArtists comes last.
 */
namespace Helium.App.ViewModels;

public enum ArtistInsightsFilter
{
	NeverPlayed,
	Favourites,
	NewThisMonth,
	TotalArtists
}
