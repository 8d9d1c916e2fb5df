/*
 * Builds a comma-separated list of the collections an album belongs to, using caches taken from
 * the service locator at construction. For each collection id in the map whose album list contains
 * the album id, that collection's name is added. Example: map {1:[5,7], 2:[7]} with names Live and
 * Jazz gives "Live,Jazz" for album 7 and an empty string for album 9.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.App.Dal.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using System.Collections.Generic;

namespace Helium.App.Classes
{
    public class AlbumCollectionsHelper : IAlbumCollectionsHelper
    {
        readonly IAlbumCollectionCache _albumCollectionsCache;
        readonly IAlbumCollectionMapCache _albumCollectionMapCache;
        public AlbumCollectionsHelper()
        {
            _albumCollectionsCache = ServiceLocator.Instance.AlbumCollectionCache;
            _albumCollectionMapCache = ServiceLocator.Instance.AlbumCollectionMapCache;
        }

        public string GetContainedAlbumCollections(int albumId)
        {
            List<string> ownedCollections = new List<string>();
            foreach (int id in _albumCollectionMapCache.AlbumCollectionMap.Keys)
            {
                if (_albumCollectionMapCache.AlbumCollectionMap[id].Contains(albumId) == true)
                {
                    ownedCollections.Add(_albumCollectionsCache.AlbumsCollections[id]);
                }
            }
            return string.Join(",", ownedCollections);
        }
    }
}
