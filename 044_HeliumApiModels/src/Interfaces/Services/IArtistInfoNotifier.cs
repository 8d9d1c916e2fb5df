/*
 * Declares an asynchronous notification that one artist's info was updated.
 */
namespace Helium.Api.Models.Interfaces.Services;

public interface IArtistInfoNotifier
{
    Task NotifyArtistInfoUpdatedAsync(int artistId);
}
