using System.Threading.Tasks;
using Helium.Api.Models.Interfaces.Services;
using Microsoft.AspNetCore.SignalR;

namespace Helium.Api.Common.Hubs
{
    /// <summary>
    /// Tells the web clients connected to /hubs/db that lyrics for a track were stored, so an open
    /// lyrics view reloads them.
    /// </summary>
    public class LyricsNotifier : ILyricsNotifier
    {
        private readonly IHubContext<AddToDatabaseHub> _hubContext;

        public LyricsNotifier(IHubContext<AddToDatabaseHub> hubContext)
        {
            _hubContext = hubContext;
        }

        public Task NotifyLyricsDownloadedAsync(int trackId)
        {
            return _hubContext.Clients.All.SendAsync("LyricsDownloaded", trackId);
        }
    }
}
