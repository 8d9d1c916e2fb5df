/*
 * Records report the outcome of a tag update: whether it was a dry run and whether it was applied,
 * a message, the count of updated tracks, per-field old and new previews, and per-track failure
 * reasons. Both lists default to empty.
 */
using System;
using System.Collections.Generic;

namespace Helium.App.Features.McpServer;

/// <summary>
/// There is one entry per changed field of a track, holding the track's id and text, the field
/// name, and its value before and after.
/// </summary>
public sealed record McpTagChangePreview(int TrackId, string Track, string Field, string OldValue, string NewValue);

public sealed record McpTagWriteFailure(int TrackId, string Reason);

public sealed record McpTagUpdateResult
{
    public bool DryRun { get; init; }

    public bool Applied { get; init; }

    public string Message { get; init; } = string.Empty;

    public int TracksUpdated { get; init; }

    public IReadOnlyList<McpTagChangePreview> Changes { get; init; } = Array.Empty<McpTagChangePreview>();

    public IReadOnlyList<McpTagWriteFailure> Failures { get; init; } = Array.Empty<McpTagWriteFailure>();
}
