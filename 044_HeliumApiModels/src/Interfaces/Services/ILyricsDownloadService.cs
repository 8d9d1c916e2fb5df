/*
 * Declares asynchronous lyrics fetching keyed by detail id plus artist, album, title and length.
 */
namespace Helium.Api.Models.Interfaces.Services;

public interface ILyricsDownloadService
{
    Task DownloadIfNeededAsync(int detailId, string artist, string albumName, string title, int songLengthSeconds);
}
