/*
 * Declares a lookup that returns a string for an album id.
 */
namespace Helium.Abstractions.Interfaces
{
    public interface IAlbumCollectionsHelper
    {
        string GetContainedAlbumCollections(int albumId);
    }
}
