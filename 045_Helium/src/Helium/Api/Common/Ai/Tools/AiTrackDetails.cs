using System.Linq;

using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// Full details of a single track, as returned by <see cref="AiTracksTool.GetTrackAsync"/>: all metadata fields
/// plus current process outputs (BPM, initial key, temperature), ratings/favourites and play counters.
/// </summary>
public sealed record AiTrackDetails
{
    /// <summary>
    /// Only the id is required, and every text field defaults to empty rather than null, so callers
    /// and serialised output never see null strings. The numeric fields default to zero when unset.
    /// </summary>
    public required int Id { get; init; }
    public string Artist { get; init; } = string.Empty;
    public string Title { get; init; } = string.Empty;
    public string Subtitle { get; init; } = string.Empty;
    public string Remix { get; init; } = string.Empty;
    public string Album { get; init; } = string.Empty;
    public string Genre { get; init; } = string.Empty;
    public int ReleaseYear { get; init; }
    public string Label { get; init; } = string.Empty;
    public string CatalogNumber { get; init; } = string.Empty;

    /// <summary>Beats per minute. May be empty if unknown/not yet processed.</summary>
    public string Bpm { get; init; } = string.Empty;

    /// <summary>Musical initial key. May be empty if unknown/not yet processed.</summary>
    public string InitialKey { get; init; } = string.Empty;

    /// <summary>Track temperature, rounded to one decimal.</summary>
    public double Temperature { get; init; }

    /// <summary>
    /// Language and comment are copied as free text with null turned into empty, and they are not
    /// otherwise normalised.
    /// </summary>
    public string Language { get; init; } = string.Empty;
    public string Comment { get; init; } = string.Empty;

    /// <summary>Track number on its CD/book. <c>null</c> if not part of a numbered sequence.</summary>
    public int? TrackNumber { get; init; }

    /// <summary>Total number of tracks on the CD/book.</summary>
    public int TotalTracks { get; init; }

    /// <summary>CD number of a multi-CD album. <c>null</c> if not part of a multi-CD set.</summary>
    public int? CdNumber { get; init; }

    /// <summary>Rating converted to stars.</summary>
    public double Rating { get; init; }
    /// <summary>
    /// Favourite and play count are passed through unchanged from the view model, so a track that
    /// has never been played shows zero.
    /// </summary>
    public bool IsFavourite { get; init; }
    public int PlayCount { get; init; }
    /// <summary>
    /// Length is whole seconds taken from the view model's song length, and the file type is the
    /// file extension as stored.
    /// </summary>
    public int LengthSeconds { get; init; }
    public int Bitrate { get; init; }
    public string FileType { get; init; } = string.Empty;

    /// <summary>Maps the UI view model of a single track to <see cref="AiTrackDetails"/> for the AI tools.</summary>
    public static AiTrackDetails From(TrackViewModel track) => new()
    {
        Id = track.Id,
        Artist = track.Artist ?? string.Empty,
        Title = track.Title ?? string.Empty,
        Subtitle = track.Subtitle ?? string.Empty,
        Remix = track.Remix ?? string.Empty,
        Album = track.AlbumName ?? string.Empty,
        Genre = string.Join(", ", track.Genres?.Select(g => g.Name) ?? Array.Empty<string>()),
        ReleaseYear = track.ReleaseYear,
        Label = track.LabelName ?? string.Empty,
        CatalogNumber = track.CatalogNumber ?? string.Empty,
        Bpm = track.Bpm ?? string.Empty,
        InitialKey = track.InitialKey ?? string.Empty,
        Temperature = Math.Round(track.Temperature, 1),
        Language = track.Language ?? string.Empty,
        Comment = track.Comment ?? string.Empty,
        TrackNumber = track.CurrentTrack,
        TotalTracks = track.TotalTracks,
        CdNumber = track.CurrentCd,
        Rating = AiRating.ToStars(track.Rating),
        IsFavourite = track.IsFavourite,
        PlayCount = track.PlayCounter,
        LengthSeconds = track.SongLength,
        Bitrate = track.Bitrate,
        FileType = track.FileExtension ?? string.Empty,
    };
}
