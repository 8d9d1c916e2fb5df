using Helium.App.Models.Types;

namespace Helium.App.Features.McpServer;

/// <summary>
/// A curated subset of <see cref="HeliumTrack"/> exposed to MCP clients, so an AI agent gets
/// meaningful track metadata rather than the full row.
/// </summary>
public sealed record McpTrackSummary
{
    /// <summary>Detail id of the track.</summary>
    public int Id { get; init; }

    /// <summary>Track artist, or empty string if unset.</summary>
    public string Artist { get; init; } = string.Empty;

    /// <summary>Track title, or empty string if unset.</summary>
    public string Title { get; init; } = string.Empty;

    /// <summary>Album the track belongs to, or empty string if unset.</summary>
    public string Album { get; init; } = string.Empty;

    /// <summary>Track genre, or empty string if unset.</summary>
    public string Genre { get; init; } = string.Empty;

    /// <summary>Release year.</summary>
    public int Year { get; init; }

    /// <summary>Tempo in BPM.</summary>
    public double Bpm { get; init; }

    /// <summary>Track length in seconds.</summary>
    public int LengthSeconds { get; init; }

    /// <summary>Musical key, or empty string if unset.</summary>
    public string InitialKey { get; init; } = string.Empty;

    /// <summary>Temperature value.</summary>
    public double Temperature { get; init; }

    /// <summary>Human-readable temperature label, or empty string if unset.</summary>
    public string TemperatureLabel { get; init; } = string.Empty;

    /// <summary>Star rating.</summary>
    public double Rating { get; init; }

    /// <summary>Marked as a favourite.</summary>
    public bool IsFavourite { get; init; }

    /// <summary>Date the track was added to the library.</summary>
    public string AddedDate { get; init; } = string.Empty;

    /// <summary>
    /// Null text fields become empty strings, so clients always receive strings, never nulls.
    /// </summary>
    public static McpTrackSummary From(HeliumTrack track)
    {
        return new McpTrackSummary
        {
            Id = track.DetailId,
            Artist = track.Artist ?? string.Empty,
            Title = track.Title ?? string.Empty,
            Album = track.Album ?? string.Empty,
            Genre = track.Genre ?? string.Empty,
            Year = track.ReleaseYear,
            Bpm = Math.Round((double)track.Bpm, 2),
            LengthSeconds = track.Songlength,
            InitialKey = track.InitialKey ?? string.Empty,
            Temperature = Math.Round((double)track.Temperature, 1),
            TemperatureLabel = Helium.App.Helpers.TemperatureLabels.ForValue(track.Temperature),
            Rating = McpRating.ToStars(track.Rating),
            IsFavourite = track.IsFavourite,
            AddedDate = McpDate.Format(track.AddedDate)
        };
    }
}
