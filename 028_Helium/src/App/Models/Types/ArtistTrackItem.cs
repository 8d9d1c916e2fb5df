/*
 * Init-only track with its group label and group order, all three required at creation.
 */
namespace Helium.App.Models.Types
{
    public sealed class ArtistTrackItem
    {
        public required HeliumTrack Track      { get; init; }

        public required string GroupLabel { get; init; }

        public required int GroupOrder  { get; init; }
    }
}
