using System.Threading.Tasks;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.SignalR;

namespace Helium.Api.Common.Hubs
{
    /// <summary>
    /// Tells the web clients connected to /hubs/db that an artist's info or picture changed, so an
    /// open artist page reloads it.
    /// </summary>
    public class ArtistInfoNotifier : IArtistInfoNotifier
    {
        private readonly IHubContext<AddToDatabaseHub> _hubContext;

        public ArtistInfoNotifier(IHubContext<AddToDatabaseHub> hubContext)
        {
            _hubContext = hubContext;
        }

        public Task NotifyArtistInfoUpdatedAsync(int artistId)
        {
            return _hubContext.Clients.All.SendAsync("ArtistInfoUpdated", artistId);
        }
    }
}
