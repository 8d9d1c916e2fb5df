/*
 * Gets stored image paths for artists, albums and labels by id, but sets them for artists and
 * albums only.
 */
namespace Helium.Api.Models.Interfaces.Data;

public interface IImageDataAccess
{
	string GetArtistImagePath(int artistId);

	string GetAlbumImagePath(int albumId);

	string GetLabelImagePath(int labelId);

	void SetArtistImagePath(int artistId, string path);

	void SetAlbumImagePath(int albumId, string path);
}
