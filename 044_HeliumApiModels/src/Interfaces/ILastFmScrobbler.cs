/*
 * Sends now-playing and scrobble notices for a track asynchronously.
 */
using Helium.Api.Models.Entities;
using System.Threading.Tasks;

namespace Helium.Api.Models.Interfaces;

public interface ILastFmScrobbler
{
	Task NowPlayingAsync(ScrobbleTrack track);
	Task ScrobbleAsync(ScrobbleTrack track);
}
