/*
 * Declares an asynchronous notification that lyrics for one track were downloaded.
 */
namespace Helium.Api.Models.Interfaces.Services;

public interface ILyricsNotifier
{
    Task NotifyLyricsDownloadedAsync(int trackId);
}
