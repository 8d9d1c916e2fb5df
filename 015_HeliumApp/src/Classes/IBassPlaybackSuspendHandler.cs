namespace Helium.App.Classes;

/// <summary>
/// Handles playback position suspension when the SmartPlayer interrupts playback.
/// </summary>
public interface IBassPlaybackSuspendHandler
{
	/// <summary>
	/// Gets whether playback is currently suspended.
	/// </summary>
	bool IsSuspended { get; }

	/// <summary>
	/// Suspends playback if the specified file is actively playing.
	/// </summary>
	bool SuspendIfPlaying(string filename, string? playingFilename, bool isStopped, bool isPaused, double currentPosition, int currentTrackId, Action stopAction);

	/// <summary>
	/// Gets the saved suspended state for restoration.
	/// Returns null if not suspended.
	/// </summary>
	SuspendedPlaybackState? GetSuspendedState();

	/// <summary>
	/// Clears the suspended state after restoration is complete.
	/// </summary>
	void ClearSuspendedState();

}
