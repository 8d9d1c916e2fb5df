/*
 * Lists four track filters; NeverPlayed is zero, so an unset value is NeverPlayed.
 */
namespace Helium.App.ViewModels;

public enum TrackInsightsFilter
{
	NeverPlayed,
	TopRated,
	PlayedThisMonth,
	Favourites
}
