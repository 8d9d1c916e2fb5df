/*
 * Data shape for a Discogs search reply: page information plus result entries.
 */
using DiscogsPlugin.Types;

namespace Helium.Downloading.Discogs;

public class AlbumResponse
{
    public Pagination Pagination { get; set; }
    public Result[] Results { get; set; }
}
