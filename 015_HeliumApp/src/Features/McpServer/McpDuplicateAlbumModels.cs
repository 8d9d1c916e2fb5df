/*
 * Immutable records shape the duplicate-album answer. Each McpDuplicateAlbum describes one album
 * copy, McpDuplicateAlbumGroup gathers copies under a name, and McpDuplicateAlbumResult wraps the
 * groups with counts. String and list properties default to empty values rather than null.
 */
using System;
using System.Collections.Generic;
using Helium.Dal.Core.Helpers;

namespace Helium.App.Features.McpServer;

public sealed record McpDuplicateAlbum
{
    public int AlbumId { get; init; }

    public string Title { get; init; } = string.Empty;

    public string AlbumArtist { get; init; } = string.Empty;

    public int ReleaseYear { get; init; }

    public int Tracks { get; init; }

    public int Discs { get; init; }

    public int LengthSeconds { get; init; }

    public int Bitrate { get; init; }

    public string Path { get; init; } = string.Empty;

    public int MatchRating { get; init; }
}

public sealed record McpDuplicateAlbumGroup
{
    public string Name { get; init; } = string.Empty;

    public IReadOnlyList<McpDuplicateAlbum> Albums { get; init; } = Array.Empty<McpDuplicateAlbum>();
}

public sealed record McpDuplicateAlbumResult
{
    /// <summary>
    /// TotalGroups and ReturnedGroups are set independently, and nothing here ties either one to
    /// Groups.Count, so whoever builds the result must fill them consistently.
    /// </summary>
    public int TotalGroups { get; init; }

    public int ReturnedGroups { get; init; }

    public IReadOnlyList<McpDuplicateAlbumGroup> Groups { get; init; } = Array.Empty<McpDuplicateAlbumGroup>();
}
