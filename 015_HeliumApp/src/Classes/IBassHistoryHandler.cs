namespace Helium.App.Classes;

/// <summary>
/// Handles play history submission logic for TrackPlayHistory dedup tracking.
/// </summary>
public interface IBassHistoryHandler
{
	/// <summary>
	/// Gets whether this track has been submitted (prevents double-submission per play).
	/// </summary>
	bool SubmittedToHistory { get; }

	/// <summary>
	/// Submits play history for the current track if not already submitted.
	/// </summary>
	void Submit(int detailId);

	/// <summary>
	/// Resets submission tracking (for new plays and seeks).
	/// </summary>
	void Reset();
}
