/*
 * Lists five track view modes; TrackDetails is zero, so an unset value is TrackDetails.
 */
namespace Helium.App.ViewModels;

public enum TrackViewModes
{
	TrackDetails,
	Albums,
	AlbumDetails,
	Cards,
	Artists
}
