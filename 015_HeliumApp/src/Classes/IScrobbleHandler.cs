using Helium.App.Models.Types;

namespace Helium.App.Classes;

/// <summary>
/// A service a finished play is handed to (Last.fm, ListenBrainz, or the composite of both): the track is
/// prepared when it starts, announced as now playing, and scrobbled once it has played long enough.
/// </summary>
public interface IScrobbleHandler
{
	void PrepareTrack(HeliumTrack track);

	void UpdateNowPlaying();

	void Scrobble();

	void Reset();
}
