using Helium.App.Helpers;
using Helium.App.Models.Types;

namespace Helium.App.Classes;

/// <summary>
/// Handles SmartPlay: half-speed playback mode with cycling and position tracking.
/// </summary>
public interface IBassSmartPlayHandler
{
	/// <summary>
	/// Gets the current SmartPlay state.
	/// </summary>
	SmartPlayState State { get; }

	/// <summary>
	/// Resets SmartPlay state to Off (for new plays, track changes).
	/// </summary>
	void Reset();

	/// <summary>
	/// Cycles to the next SmartPlay state (off → fromBeginning → fromCurrent → off)
	/// and returns the appropriate position.
	/// </summary>
	/// <param name="currentTrackLength">Length of the track in seconds.</param>
	/// <returns>The position to seek to.</returns>
	double CycleStateAndGetPosition(int currentTrackLength);

	/// <summary>
	/// Loads a track from a file and populates it with parsed data.
	/// Used for SmartPlayer and video player file loading.
	/// </summary>
	HeliumTrack LoadTrackFromFile(string filename);
}
