using Helium.App.Models.Types;

namespace Helium.App.Classes;

/// <summary>
/// Handles per-second play ticking: local stats, MPRIS, MCP, LastFM.
/// </summary>
public interface IBassPlayTickerHandler
{
	/// <summary>
	/// Processes one second of playback for local stats and MPRIS.
	/// Called by MonitorTimer every second while playing.
	/// </summary>
	void Tick(HeliumTrack track);

	/// <summary>
	/// Resets local tick counter (for new plays, not seeks).
	/// </summary>
	void Reset();

	/// <summary>
	/// Prepares and updates MCP nowplaying. Called when the main app detects a new track.
	/// Includes MCP prep, nowplaying PostTrack, MtpSync prepare, and MPRIS OnTrackChanged.
	/// </summary>
	void PrepareAndUpdateNowPlaying(HeliumTrack track);
}
