using Helium.Api.Models.Types;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// The track shape the model sees in search results and album contents, already in
/// the UI conversions (rating is stars).
/// </summary>
public sealed record AiTrackSummary
{
    public int Id { get; init; }
    public string Artist { get; init; } = "";
    public string Title { get; init; } = "";
    public string Album { get; init; } = "";
    public string Genre { get; init; } = "";
    public int Year { get; init; }
    public string Bpm { get; init; } = "";
    public int LengthSeconds { get; init; }
    /// <summary>Musical key.</summary>
    public string InitialKey { get; init; } = "";
    /// <summary>
    /// Rounded to one decimal so the model sees, for example, 6.4 rather than 6.4375.
    /// </summary>
    public double Temperature { get; init; }
    /// <summary>In stars.</summary>
    public double Rating { get; init; }
    /// <summary>Liked by the user.</summary>
    public bool IsFavourite { get; init; }

    public static AiTrackSummary From(TrackViewModel track) => new()
    {
        Id = track.Id,
        Artist = track.Artist ?? string.Empty,
        Title = track.Name ?? string.Empty,
        Album = track.AlbumName ?? string.Empty,
        Genre = string.Join(", ", track.Genres?.Select(g => g.Name) ?? Array.Empty<string>()),
        Year = track.ReleaseYear,
        Bpm = track.Bpm ?? string.Empty,
        LengthSeconds = track.SongLength,
        InitialKey = track.InitialKey ?? string.Empty,
        Temperature = Math.Round((double)track.Temperature, 1),
        Rating = AiRating.ToStars(track.Rating),
        IsFavourite = track.IsFavourite,
    };
}
