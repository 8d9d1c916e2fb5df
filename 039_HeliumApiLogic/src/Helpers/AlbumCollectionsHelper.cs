/*
 * Reports no album collections: every album id yields an empty string.
 */
using Helium.Abstractions.Interfaces;

namespace Helium.Api.Logic.Helpers
{
    public class AlbumCollectionsHelper : IAlbumCollectionsHelper
    {
        public string GetContainedAlbumCollections(int albumId)
        {
            return string.Empty;
        }
    }
}
