using Helium.App.Models.Types;

namespace Helium.App.Classes;

/// <summary>
/// Manages subtrack lists, sync points, and queued playback changes for BassAudioPlayer v12.1.
/// </summary>
public interface IBassSubtrackHandler
{
	/// <summary>
	/// Gets the current list of subtracks for the playing track.
	/// </summary>
	List<HeliumTrack> Subtracks { get; }

	/// <summary>
	/// Gets the previously loaded subtrack number (for comparison).
	/// </summary>
	int OldSubtrackNumber { get; }

	/// <summary>
	/// Gets whether a queued subtrack change exists.
	/// </summary>
	bool HasQueuedChange { get; }

	/// <summary>
	/// Gets the queued track (the one to switch to).
	/// </summary>
	HeliumTrack? QueuedTrack { get; }

	/// <summary>
	/// Gets whether the queued change includes position change.
	/// </summary>
	bool QueuedChangePosition { get; }

	/// <summary>
	/// Resets all subtrack state (for new track, free operations).
	/// </summary>
	void Reset();

	/// <summary>
	/// Loads subtracks for a track if not already loaded.
	/// </summary>
	Task LoadSubtracksIfNeededAsync(HeliumTrack track);

	/// <summary>
	/// Gets the sync data for a specific track.
	/// </summary>
	SubtrackSyncData GetSyncDataForTrack(HeliumTrack track);

	/// <summary>
	/// Updates the old subtrack number (called when actual subtrack change happens).
	/// </summary>
	void UpdateSubtrackNumber(int trackNumber);

	/// <summary>
	/// Evaluates what action should be taken when a track change is requested.
	/// Returns the action to take based on current state.
	/// </summary>
	SubtrackChangeResult EvaluateSubtrackChange(HeliumTrack newTrack, HeliumTrack currentTrack, bool isCurrentlySubtrack, bool isStreamLoaded, bool viaNextPrev);

	/// <summary>
	/// Queues a subtrack change for later (e.g., waiting for fade out).
	/// </summary>
	void QueueSubtrackChange(HeliumTrack track, bool changePosition);

	/// <summary>
	/// Clears any queued subtrack change.
	/// </summary>
	void ClearQueuedChange();

	/// <summary>
	/// Gets a specific subtrack at an offset from relative position.
	/// </summary>
	int GetSubtrackIndexAtOffset(int offset);
}
