using System.IO.Pipelines;

namespace Helium.App.Classes;

/// <summary>
/// Manages BASS encoder lifecycle: starting, monitoring, stopping encoders.
/// </summary>
public interface IBassNetworkEncodeHandler
{
	/// <summary>
	/// Gets whether any encoder (local or PipeReader) is currently active.
	/// </summary>
	bool IsActive { get; }

	/// <summary>
	/// Starts the PipeReader encoder using the current mixer handle.
	/// The encoder is plugged into the mixer stream.
	/// </summary>
	/// <param name="mixerHandle">Mixer stream handle.</param>
	void Start(int mixerHandle);

	/// <summary>
	/// Stops the PipeReader encoder if active.
	/// </summary>
	void Stop();

	/// <summary>
	/// Re-plugs the encoder into a new mixer after the mixer has been recreated.
	/// Called after NotifyLiveTrackChanged().
	/// </summary>
	void OnMixerRecreated(int mixerHandle);

	/// <summary>
	/// Unplugs the PipeReader encoder from the mixer before mixer is freed.
	/// </summary>
	void OnMixerReleasing();

	/// <summary>
	/// Gets the PipeReader for downstream consumers (e.g., ASP.NET Core response).
	/// </summary>
	PipeReader? OutputReader { get; }
}
