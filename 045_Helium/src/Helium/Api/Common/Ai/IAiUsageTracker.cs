namespace Helium.Api.Common.Ai;

/// <summary>
/// Counts how many AI requests a user has made today across both chat and album tagging,
/// so the configured daily limit protects the shared API key as a whole. Counts are per
/// process: a restart clears them, which only ever makes the limit more generous.
/// </summary>
public interface IAiUsageTracker
{
    /// <summary>Returns how many requests the user has made today.</summary>
    int UsedToday(int userId);

    /// <summary>
    /// Records one request for the user and returns whether they were within
    /// <paramref name="dailyLimit"/>. A limit of zero or less means unlimited and always
    /// returns true without counting.
    /// </summary>
    bool TryConsume(int userId, int dailyLimit);
}
