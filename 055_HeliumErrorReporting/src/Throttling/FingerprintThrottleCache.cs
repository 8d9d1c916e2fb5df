namespace Helium.ErrorReporting.Throttling;

/// <summary>
/// Lets a fingerprint through once per cool-down window: after a fingerprint is reported, the same
/// fingerprint is suppressed until the cool-down has passed since that report.
/// </summary>
public sealed class FingerprintThrottleCache
{
    private readonly TimeSpan _coolDown;
    private readonly Dictionary<string, DateTimeOffset> _lastReported = new(StringComparer.Ordinal);
    private readonly object _lock = new();

    public FingerprintThrottleCache(TimeSpan coolDown)
    {
        _coolDown = coolDown;
    }

    /// <summary>
    /// Returns true, and starts a new window, when the fingerprint was not reported within the
    /// cool-down; a suppressed call does not extend the window.
    /// </summary>
    public bool ShouldReport(string fingerprint)
    {
        var now = DateTimeOffset.UtcNow;

        lock (_lock)
        {
            if (_lastReported.TryGetValue(fingerprint, out var last) && now - last < _coolDown)
            {
                return false;
            }

            _lastReported[fingerprint] = now;
            return true;
        }
    }
}
