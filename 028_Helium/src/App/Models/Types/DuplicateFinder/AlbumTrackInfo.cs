/*
 * Immutable positional record pairing an album id with artist, title and remix.
 */
namespace Helium.App.Models.Types.DuplicateFinder
{
    public record AlbumTrackInfo(int AlbumId, string Artist, string Title, string Remix);
}
