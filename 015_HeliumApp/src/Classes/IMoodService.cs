namespace Helium.App.Classes;

/// <summary>
/// Keeps the current mood and the set of active moods.
/// </summary>
public interface IMoodService
{
	 /// <summary>
	 /// Sets the current mood.
	 /// </summary>
	 /// <param name="mood">If unknown the default mood will be used.</param>
	 void SetCurrentMood(string mood);

	 /// <summary>
	 /// Exposes all known moods; MoodsNotInList presumably lists those outside the active set.
	 /// </summary>
	 IEnumerable<string> GetMoods { get; }

	 void SetActiveMoods(List<string> moods);

	 IEnumerable<string> GetActiveMoods { get; }

	 IEnumerable<string> MoodsNotInList { get; }

	 void SaveMoods(string moods);
}
