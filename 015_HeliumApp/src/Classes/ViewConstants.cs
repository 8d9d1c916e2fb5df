/*
 * Twelve string keys naming pages, each value identical to its constant name, so
 * nameof(ViewConstants.X) gives the same text as ViewConstants.X. As consts they are inlined into
 * compiled callers, which need a rebuild after any value changes.
 */
namespace Helium.App.Classes;

public static class ViewConstants
{
    public const string TracksPage = "TracksPage";
    public const string ArtistDetailsPage = "ArtistDetailsPage";
    public const string GenrePage = "GenrePage";
    public const string MusicExplorerPage = "MusicExplorerPage";
    public const string PlaylistsPage = "PlaylistsPage";
    public const string SearchResultsPage = "SearchResultsPage";
    public const string YearPage = "YearPage";
    public const string TrackDetailsSimilarTracksPage = "TrackDetailsSimilarTracksPage";
    public const string TrackDetailsOtherTracksPage = "TrackDetailsOtherTracksPage";
    public const string AlbumCarouselPage = "AlbumCarouselPage";
    public const string ArtistCarouselPage = "ArtistCarouselPage";
    public const string LabelsPage = "LabelsPage";
}
