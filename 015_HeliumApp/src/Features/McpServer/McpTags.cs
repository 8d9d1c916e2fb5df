/*
 * Immutable record shapes for name lists, playlist details, playlist create and add results,
 * library statistics and a tag-change request; the request's Description attributes attach
 * explanatory text to its properties.
 */
using System.ComponentModel;

namespace Helium.App.Features.McpServer;

public sealed record McpNameList(int TotalCount, bool Truncated, IReadOnlyList<string> Names);

public sealed record McpPlaylistInfo(int Id, string Name, int FolderId, int TrackCount);

public sealed record McpPlaylistCreated(
	int PlaylistId,
	string Name,
	int TracksAdded,
	IReadOnlyList<int> UnknownTrackIds);

public sealed record McpPlaylistTracksAdded(
	int PlaylistId,
	string Name,
	int TracksAdded,
	IReadOnlyList<int> UnknownTrackIds);

public sealed record McpLibraryStats
{
	public int Tracks { get; init; }
	public int Albums { get; init; }
	public int Artists { get; init; }
	public int Labels { get; init; }
	public int Genres { get; init; }
	public long PlaytimeSeconds { get; init; }
	/// <summary>
	/// The top lists default to an empty collection, so an initializer that omits them leaves them
	/// non-null.
	/// </summary>
	public IReadOnlyList<McpNamedCount> TopGenres { get; init; } = [];
	public IReadOnlyList<McpNamedCount> TopArtists { get; init; } = [];
	public IReadOnlyList<McpNamedCount> TopYears { get; init; } = [];
}

public sealed record McpTagChangeRequest
{
	[Description("Track id from search_tracks / get_track_metadata.")]
	public int TrackId { get; init; }

	[Description("Tag field to change. One of: Artist, Title, Album, AlbumArtist, Genre, ReleaseYear, RecordingYear, Bpm, Composer, Comment, Mood, InitialKey, Publisher, Grouping, Rating, Temperature, TrackNumber, CdNumber, ReleaseType")]
	public string Field { get; init; } = string.Empty;

	[Description("New value. Empty string clears text fields; 0 clears numeric fields. Rating is 0-5 stars in 0.5 steps.")]
	public string Value { get; init; } = string.Empty;
}
