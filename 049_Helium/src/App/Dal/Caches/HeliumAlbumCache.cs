/*
 * Stores HeliumAlbum items in the generic cache keyed by AlbumId, so adding an id again replaces
 * it.
 */
using Helium.Models;
using Helium.App.Dal.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Caches;

public class HeliumAlbumCache : HeliumGenericCache<HeliumAlbum>, IHeliumAlbumCache
{
    public void Add(HeliumAlbum album)
    {
        Add(album.AlbumId, album);
    }
}
