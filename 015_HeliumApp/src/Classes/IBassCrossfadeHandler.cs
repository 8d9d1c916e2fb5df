namespace Helium.App.Classes;

/// <summary>
/// Handles crossfade logic between two audio streams using Bass mixer.
/// </summary>
public interface IBassCrossfadeHandler
{
	/// <summary>
	/// Gets or sets the callback invoked when crossfade ends (to finalize stream switching).
	/// </summary>
	Action? OnCrossfadeEndSync { get; set; }

	/// <summary>
	/// Gets whether crossfade is currently active.
	/// </summary>
	bool IsCrossfading { get; }

	/// <summary>
	/// Sets up crossfade between two streams.
	/// </summary>
	bool SetupCrossfade(BassStream activeStream, BassStream inactiveStream, int mixerHandle, Action removeEndSyncAction);

	/// <summary>
	/// Checks if crossfade is complete based on position.
	/// </summary>
	bool CheckCrossfadeComplete(BassStream activeStream);

	/// <summary>
	/// Completes the crossfade (called when interpolation reaches 1.0).
	/// </summary>
	void CompleteCrossfade(BassStream activeStream);

	/// <summary>
	/// Resets the crossfade state.
	/// </summary>
	void Reset();
}
