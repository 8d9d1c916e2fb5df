using Helium.App.Models.Types;

namespace Helium.App.Classes;

/// <summary>
/// Handles Last.fm scrobbling: nowplaying updates and scrobble submission.
/// </summary>
public interface ILastFmHandler
{
	/// <summary>
	/// Gets whether this track has been submitted to Last.fm (prevents double-submission per play).
	/// </summary>
	bool SubmittedToLastFm { get; }

	/// <summary>
	/// Initializes Last.fm module (loads plugin). Called on first play only.
	/// </summary>
	void Initialize();

	/// <summary>
	/// Handles track change: resets, prepares, and shows nowplaying.
	/// </summary>
	void PrepareTrack(HeliumTrack track);

	/// <summary>
	/// Updates Last.fm nowplaying for the current track.
	/// </summary>
	void UpdateNowPlaying();

	/// <summary>
	/// Submits a scrobble for the current track if conditions are met.
	/// </summary>
	void Scrobble();

	/// <summary>
	/// Resets submission tracking (for new plays and seeks).
	/// </summary>
	void Reset();

}
