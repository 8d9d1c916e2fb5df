/*
 * Targets a track list entry can link to; None means no link.
 */
namespace Helium.App.Models.Types
{
    public enum TrackListLinkTypes
    {
        None = 0,
        Artist = 1,
        Genre = 2,
        Label = 3,
        Release = 4,
        TrackDetails = 5
    }
}
