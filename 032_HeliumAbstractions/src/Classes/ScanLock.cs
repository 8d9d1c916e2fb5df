using System.Threading;
using Helium.Abstractions.Interfaces;

namespace Helium.Abstractions.Classes;

/// <summary>
/// Thread-safe implementation of a scan progress lock.
/// </summary>
public class ScanLock : IScanLock
{
    /// <summary>
    /// Int instead of bool so Interlocked can swap it; 0 is idle, 1 is scanning.
    /// </summary>
    private int _isScanning;

    /// <inheritdoc />
    public bool IsScanning => _isScanning != 0;

    /// <inheritdoc />
    public bool TryStart()
    {
        // Only the caller that flips 0 to 1 gets true, so concurrent scans cannot both start.
        return Interlocked.CompareExchange(ref _isScanning, 1, 0) == 0;
    }

    /// <inheritdoc />
    public void Stop()
    {
        Interlocked.Exchange(ref _isScanning, 0);
    }
}
