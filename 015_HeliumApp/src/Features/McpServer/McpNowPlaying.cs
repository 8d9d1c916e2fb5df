using System;
using System.Collections.Generic;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Snapshot of the player for the get_now_playing tool.
/// </summary>
public sealed record McpNowPlaying {

	/// <summary>
	/// Playing | Paused | Stopped.
	/// </summary>
	public string State { get; init; } = "";

	/// <summary>
	/// When stopped, this holds the queue's active track rather than null, if there is one.
	/// </summary>
	public McpTrackSummary? Track { get; init; }

	/// <summary>
	/// Position of the current track in seconds; 0 when stopped.
	/// </summary>
	public int PositionSeconds { get; init; }

	public int QueueLength { get; init; }

	/// <summary>
	/// Can be negative when no queue entry is active; UpNext then starts from the first queued
	/// track.
	/// </summary>
	public int QueueIndex { get; init; }

	/// <summary>
	/// Tracks after the current one, in queue order.
	/// </summary>
	public IReadOnlyList<McpTrackSummary> UpNext { get; init; } = Array.Empty<McpTrackSummary>();

}
