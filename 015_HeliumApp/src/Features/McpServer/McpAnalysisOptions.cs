using Helium.App.Models.Types;

namespace Helium.App.Features.McpServer;

/// <summary>Options for a tag-analysis run.</summary>
/// <param name="CalculateTemperature">Compute the Temperature score.</param>
/// <param name="CalculateBpm">Detect the BPM.</param>
/// <param name="OverwriteTemperature">
/// Recompute Temperature even for tracks that already have a score. BPM is filled in only where
/// missing and the initial key only where the track has none, regardless of this flag.
/// </param>
/// <param name="CalculateKey">Detect the musical key into the track's initial-key tag.</param>
public sealed record McpAnalysisOptions(
    bool CalculateTemperature,
    bool CalculateBpm,
    bool OverwriteTemperature,
    bool CalculateKey = false)
{
    /// <summary>Whether BPM should be written.</summary>
    public bool NeedsBpm(HeliumTrack track) => CalculateBpm && track.Bpm <= 0;

    /// <summary>Whether Temperature should be written.</summary>
    public bool NeedsTemperature(HeliumTrack track) =>
        CalculateTemperature && (OverwriteTemperature || track.Temperature <= 0);

    /// <summary>Whether the key should be written. Only fills in a missing key.</summary>
    public bool NeedsKey(HeliumTrack track) =>
        CalculateKey && string.IsNullOrWhiteSpace(track.InitialKey);

    /// <summary>Whether the track needs any analysis at all.</summary>
    public bool NeedsWork(HeliumTrack track) => NeedsBpm(track) || NeedsTemperature(track) || NeedsKey(track);
}
