using System.Collections.Generic;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Result of a queue_tracks call.
/// </summary>
public sealed record McpQueueResult(
	string Position,
	int TracksQueued,
	IReadOnlyList<int> UnknownTrackIds,
	string Message
);
