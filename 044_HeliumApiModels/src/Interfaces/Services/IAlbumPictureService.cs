/*
 * Manages album pictures by album id, all asynchronously. It searches for candidate images, sets
 * the picture from a URL or from bytes plus a file extension, or clears it.
 */
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Entities.Response;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Api.Models.Interfaces.Services;

public interface IAlbumPictureService
{
	Task<List<AlbumPictureCandidate>> SearchDiscogsCandidates(int albumId, AlbumPictureSearchRequest request);

	Task SetPictureFromUrl(int albumId, string imageUrl);

	Task SetPictureFromBytes(int albumId, byte[] imageBytes, string extension);

	Task ClearPicture(int albumId);
}
