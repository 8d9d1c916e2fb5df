/*
 * Declares a lookup from an album id to a string of the album collections that contain it.
 */
namespace Helium.Abstractions.Interfaces.Helpers; 

public interface IAlbumCollectionsHelper {
    string GetContainedAlbumCollections(int albumId);
}
