namespace Helium.Api.Logic.Win.Bass;

/// <summary>
/// Process-wide lock for synchronous BASS.NET calls
/// </summary>
internal static class BassNativeLock
{
    /// <summary>
    /// Every BASS.NET call must hold this lock; the library isn't reentrant.
    /// </summary>
    internal static readonly object Instance = new();
}
