/*
 * Declares lookups of stored image paths for artists, albums and labels by id.
 */
namespace Helium.Api.Models.V4.Interfaces.Data;

public interface IImageDataAccess
{
    string GetArtistImagePath(int artistId);

    string GetAlbumImagePath(int albumId);

    string GetLabelImagePath(int labelId);
}
