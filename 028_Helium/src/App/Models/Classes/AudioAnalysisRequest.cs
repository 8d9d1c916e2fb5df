/*
 * Value-equal record holding a track id and file path, with a priority flag and any BPM and key
 * already known.
 */
namespace Helium.App.Models.Classes;

public record AudioAnalysisRequest(long TrackId, string FilePath, bool IsHighPriority = false, float ExistingBpm = 0f, string ExistingKey = "");
