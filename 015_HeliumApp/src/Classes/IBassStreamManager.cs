using Helium.App.Models.Types;

namespace Helium.App.Classes;

/// <summary>
/// Manages BASS-based preloading and double-buffer stream switching for seamless continuous playback.
/// </summary>
public interface IBassStreamManager
{
	/// <summary>Gets the currently active playback stream.</summary>
	BassStream ActiveStream { get; }

	/// <summary>Gets the second (inactive) stream used for preloading the next track.</summary>
	BassStream InactiveStream { get; }

	/// <summary>Gets whether a preload operation is currently in progress.</summary>
	bool PreloadInProgress { get; }

	/// <summary>
	/// Tries to preload next track in sequence.
	/// If current is subtrack, decodes next subtrack with fadeoutDecodeMs (or full track if none).
	/// If current is full track, checks if first subtrack decoding mode applies.
	/// </summary>
	/// <returns>Result indicating preload method, or null if no preload possible.</returns>
	PreloadResult? TryPreloadNextTrack(Func<HeliumTrack> getNextTrack, bool currentTrackIsSubtrack, int currentTrackParentId, float preamp);

	/// <summary>Swaps Active and Inactive streams. If inactive was at a valid contiguous position, keeps positions.</summary>
	void SwitchStreams();

	/// <summary>Unplugs, frees handles, and resets the inactive stream.</summary>
	void FreeInactiveStream();

	/// <summary>Frees all stream handles and resets stream state.</summary>
	void FreeAllStreams();

	/// <summary>Resets preload-related state after crossfade completes.</summary>
	void ResetPreloadState();
}
