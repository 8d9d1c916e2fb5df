/*
 * Tool result describing the active frontend view: its path, track and selection ids, optional
 * summaries and a message.
 */
using System.Collections.Generic;

namespace Helium.Api.Common.Ai.Tools;

public sealed record AiActiveViewResult(
    string Path,
    int TrackCount,
    IReadOnlyList<int> TrackIds,
    IReadOnlyList<int> SelectedTrackIds,
    IReadOnlyList<AiTrackSummary>? Tracks,
    string? Message
);
