namespace Helium.App.Features.McpServer;

/// <summary>Per-artist play/favourite counts and rating.</summary>
public sealed record McpArtistRank(string Artist, int TrackCount, int PlayCount, int FavouriteCount, double? AverageRating);
