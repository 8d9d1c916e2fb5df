using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>Filters for a track search (all optional, all combined with AND).</summary>
public sealed record AiTrackCriteria
{
    /// <summary>Main artist (case-insensitive substring); also matches collaborators.</summary>
    public string? Artist
    {
        get; init;
    }
    /// <summary>Track title substring.</summary>
    public string? Title
    {
        get; init;
    }
    /// <summary>Album name substring.</summary>
    public string? Album
    {
        get; init;
    }
    /// <summary>Genre substring (matches any of the track's genres).</summary>
    public string? Genre
    {
        get; init;
    }
    /// <summary>Musical key (text, e.g. "8A" or "Am"; case-insensitive).</summary>
    public string? InitialKey
    {
        get; init;
    }
    /// <summary>Release year inclusive lower bound (tracks without a year don't match).</summary>
    public int? YearFrom
    {
        get; init;
    }
    /// <summary>Release year inclusive upper bound.</summary>
    public int? YearTo
    {
        get; init;
    }
    /// <summary>BPM inclusive lower bound (tracks without a BPM don't match).</summary>
    public double? BpmMin
    {
        get; init;
    }
    /// <summary>BPM inclusive upper bound.</summary>
    public double? BpmMax
    {
        get; init;
    }
    /// <summary>Minimum user rating in stars (0-5).</summary>
    public double? MinRating
    {
        get; init;
    }
    /// <summary>User Temperature inclusive lower bound (tracks without one don't match).</summary>
    public double? TemperatureMin
    {
        get; init;
    }
    /// <summary>User Temperature inclusive upper bound.</summary>
    public double? TemperatureMax
    {
        get; init;
    }
    /// <summary>Only favourite tracks.</summary>
    public bool FavouritesOnly
    {
        get; init;
    }
    /// <summary>Only tracks never played (play count 0).</summary>
    public bool NotPlayed
    {
        get; init;
    }
    /// <summary>Only tracks featuring any of these artist ids (from a previous lookup in this chat).</summary>
    public IReadOnlySet<int>? ArtistIds
    {
        get; set;
    }
    /// <summary>Only these track ids (e.g. to filter the tracks shown on the active view).</summary>
    public IReadOnlySet<int>? AddedTrackIds
    {
        get; set;
    }
    /// <summary>Exact User Temperature level (0 = unset).</summary>
    public int? TemperatureLevel
    {
        get; init;
    }
    /// <summary>Only tracks missing this field: <see cref="AiTrackFilter.MissingFieldNames"/>.</summary>
    public string? MissingField
    {
        get; init;
    }

    /// <summary>True when no criterion is set (everything matches).</summary>
    public bool IsEmpty => this == new AiTrackCriteria();
}
