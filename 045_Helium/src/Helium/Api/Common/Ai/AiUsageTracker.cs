using System.Text.Json;

namespace Helium.Api.Common.Ai;

/// <summary>
/// <inheritdoc cref="IAiUsageTracker"/>
/// </summary>
public sealed class AiUsageTracker : IAiUsageTracker
{
    private readonly string? _filePath;
    /// <summary>
    /// Injected so tests can move the date; the one-argument constructor uses the machine's local
    /// date.
    /// </summary>
    private readonly Func<DateOnly> _today;
    private readonly object _lock = new();
    private DateOnly _day;
    /// <summary>
    /// Null until first use, when the file is loaded lazily under the lock.
    /// </summary>
    private Dictionary<int, int>? _counts;

    /// <summary>
    /// Creates a new instance of <see cref="AiUsageTracker"/>.
    /// </summary>
    /// <param name="filePath">File to persist the counters in, so a restart doesn't reset them. Null to keep them in memory only.</param>
    /// <param name="today">The current date.</param>
    public AiUsageTracker(string? filePath, Func<DateOnly> today)
    {
        _filePath = filePath;
        _today = today;
    }

    /// <summary>
    /// Creates a new instance of <see cref="AiUsageTracker"/> that counts by the machine
    /// timezone.
    /// </summary>
    /// <param name="filePath">File to persist the counters in, so a restart doesn't reset them. Null to keep them in memory only.</param>
    public AiUsageTracker(string? filePath)
        : this(filePath, () => DateOnly.FromDateTime(DateTime.Now))
    {
    }

    /// <inheritdoc/>
    public int UsedToday(int userId)
    {
        lock (this._lock)
        {
            return this.CountsForToday().GetValueOrDefault(userId);
        }
    }

    /// <inheritdoc/>
    public bool TryConsume(int userId, int dailyLimit)
    {
        lock (this._lock)
        {
            var counts = this.CountsForToday();
            var used = counts.GetValueOrDefault(userId);

            // A limit of zero or less refuses every request; the count is not raised on refusal.
            if (used >= dailyLimit)
                return false;

            counts[userId] = used + 1;
            // Saved on every consumed request, inside the lock, so writes to the file never
            // interleave.
            this.Save();
            return true;
        }
    }

    /// <summary>
    /// Returns today's counter table, resetting it first if the day has changed. Caller holds <see cref="_lock"/>.
    /// </summary>
    private Dictionary<int, int> CountsForToday()
    {
        var today = this._today();

        // First call loads from disk; the stored day is kept so the next check can tell if it is
        // stale.
        if (this._counts is null)
            (this._day, this._counts) = this.Load();

        // A stored or cached day other than today, earlier or later, starts an empty table; the
        // old counts are dropped, not carried over.
        if (this._day != today)
            (this._day, this._counts) = (today, new Dictionary<int, int>());

        return this._counts;
    }

    /// <summary>
    /// Loads the persisted counters, treating a missing or unreadable file as a fresh day.
    /// </summary>
    /// <returns>The counters to continue from.</returns>
    private (DateOnly Day, Dictionary<int, int> Counts) Load()
    {
        if (this._filePath is null || !File.Exists(this._filePath))
            return (this._today(), new Dictionary<int, int>());

        try
        {
            // A file holding the JSON literal null deserializes to null and is treated like a
            // missing file.
            var stored = JsonSerializer.Deserialize<StoredUsage>(File.ReadAllText(this._filePath));
            return stored is null
                ? (this._today(), new Dictionary<int, int>())
                : (stored.Day, stored.Counts ?? new Dictionary<int, int>());
        }
        catch (Exception ex) when (ex is JsonException or IOException or UnauthorizedAccessException)
        {
            // A corrupt or unreadable file only costs the day's count, never a request.
            return (this._today(), new Dictionary<int, int>());
        }
    }

    /// <summary>
    /// How the counters are written to disk.
    /// </summary>
    /// <param name="Day">The day the counts belong to.</param>
    /// <param name="Counts">Requests used per user.</param>
    private sealed record StoredUsage(DateOnly Day, Dictionary<int, int> Counts);

    /// <summary>
    /// Writes the counters to disk. Best-effort: a write failure must not fail the request that triggered it. Caller holds <see cref="_lock"/>.
    /// </summary>
    private void Save()
    {
        if (this._filePath is null)
            return;

        try
        {
            // Counts is set here, because CountsForToday always runs before Save in TryConsume.
            File.WriteAllText(this._filePath, JsonSerializer.Serialize(new StoredUsage(this._day, this._counts!)));
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
        }
    }
}
