
namespace Helium.Abstractions.Interfaces;

/// <summary>
/// Contract for converting/ripping audio files from a Helium source (CD or file).
/// </summary>
public interface IConvertFile
{
    /// <summary>
    /// Converts or rips a complete audio file from a Helium source using the specified conversion parameters.
    /// </summary>
    /// <param name="cdDrive">CD drive index (for CD sources); 0 for file sources.</param>
    /// <param name="track">Track number to rip (1-based).</param>
    /// <param name="source">Source identifier (e.g., CD identifier or file path).</param>
    /// <param name="parameters">Conversion parameters including mode, quality settings, and trimming options.</param>
    /// <returns>A tuple telling whether the rip failed, and why.</returns>
    (bool isError, string errorMessage) PerformRipFileByTrackNumber(int cdDrive, int track, string source, IConversionParameters parameters);

    /// <summary>
    /// Path of the intermediate file produced while converting.
    /// </summary>
    string TempFilename { get; }

    IProgressUpdater ProgressUpdater { get; set; }

    ICancellation Cancellation { get; set; }
}
