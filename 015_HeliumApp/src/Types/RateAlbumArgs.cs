/*
 * Plain data holder pairing an album id with a new rating value.
 */
namespace Helium.App.Types;

public class RateAlbumArgs
{
    public int AlbumId { get; set; }

    public int NewRating { get; set; }
}
