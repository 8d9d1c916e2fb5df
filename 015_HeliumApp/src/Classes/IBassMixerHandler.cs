using Un4seen.Bass;

namespace Helium.App.Classes;

/// <summary>
/// Handles BASS mixer stream lifecycle: creation, channel plugging, position sync.
/// </summary>
public interface IBassMixerHandler
{
	/// <summary>
	/// Gets the current mixer stream handle. Returns 0 if not initialized.
	/// </summary>
	int MixerHandle { get; }

	/// <summary>
	/// Gets whether the mixer has been initialized (not just exists).
	/// </summary>
	bool HasBeenInitialized { get; }

	/// <summary>
	/// Initializes the mixer if not already created/initialized.
	/// Must be called before PlugChannel or AddChannel.
	/// </summary>
	void Initialize();

	/// <summary>
	/// Plugs a stream into the mixer. Sets up DSP proc and position sync.
	/// </summary>
	/// <param name="stream">Stream to plug in.</param>
	/// <param name="endSyncCallback">Callback for end-of-stream sync.</param>
	/// <returns>The end-sync handle for later removal.</returns>
	int PlugChannel(BassStream stream, SYNCPROC endSyncCallback);

	/// <summary>
	/// Unplugs a stream from the mixer and removes sync/proc handles.
	/// </summary>
	void UnplugChannel(BassStream stream);

	/// <summary>
	/// Starts playback on the mixer (plays plugged channels).
	/// </summary>
	/// <param name="restart">If true, seeks to position 0 before playing.</param>
	void Play(bool restart = false);

	/// <summary>
	/// Pauses playback on the mixer.
	/// </summary>
	void Pause();

	/// <summary>
	/// Stops playback, unplugs all, resets position.
	/// </summary>
	void Stop();

	/// <summary>
	/// Releases the mixer stream and frees resources.
	/// </summary>
	void Release();

	/// <summary>
	/// Removes the end-sync for a specific stream.
	/// </summary>
	void RemoveEndSync(BassStream stream, int syncHandle);

	/// <summary>
	/// Sets up end-sync for a stream.
	/// </summary>
	/// <returns>The sync handle.</returns>
	int SetEndSync(BassStream stream, SYNCPROC endSyncCallback);

	/// <summary>
	/// Adds a channel to an already-created mixer (post-init plug).
	/// </summary>
	bool AddChannel(BassStream stream);

	/// <summary>
	/// Seeks the mixer stream to position 0.
	/// </summary>
	void ResetPosition();
}
