namespace Helium.Audio.Analysis;

/// <summary>
/// A track whose BPM is at least <see cref="MinBpm"/> scores no lower than <see cref="Floor"/>;
/// of several matching entries the one with the highest MinBpm applies.
/// </summary>
public sealed record AudioAnalysisBpmFloorEntry(float MinBpm, float Floor);

/// <summary>
/// A track whose BPM is below <see cref="MaxBpm"/> scores no higher than <see cref="Ceiling"/>;
/// of several matching entries the one with the lowest MaxBpm applies.
/// </summary>
public sealed record AudioAnalysisBpmCeilingEntry(float MaxBpm, float Ceiling);
