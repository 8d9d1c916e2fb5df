namespace Helium.Abstractions.Interfaces;

/// <summary>
/// Tracks whether a library scan is currently in progress.
/// </summary>
public interface IScanLock
{
    /// <summary>
    /// Gets whether a scan is currently in progress.
    /// </summary>
    bool IsScanning { get; }

    /// <summary>
    /// Attempts to start a scan. Returns false if a scan is already in progress.
    /// </summary>
    bool TryStart();

    /// <summary>
    /// Signals that the current scan has completed.
    /// </summary>
    void Stop();
}
