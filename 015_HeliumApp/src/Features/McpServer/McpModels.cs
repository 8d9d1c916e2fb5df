using System.Collections.Generic;
using System.Linq;

namespace Helium.App.Features.McpServer;

/// <summary>
/// Full metadata view of one track. Deliberately a separate model rather
/// than a reflection dump of <c>HeliumTrack</c>: an explicit shape is a
/// stable contract an agent can rely on, and it lets the output be cleaned
/// up (ratings as stars, rounded numbers, a formatted date) instead of
/// handing over the raw internal type.
/// </summary>
public sealed record McpTrackDetails
{
    /// <summary>
    /// This is the track's DetailId rather than its position in an album or playlist.
    /// </summary>
    public int Id { get; init; }
    public string Artist { get; init; } = "";
    public string Title { get; init; } = "";
    public string Album { get; init; } = "";
    public string AlbumArtist { get; init; } = "";
    public string Genre { get; init; } = "";
    public int ReleaseYear { get; init; }
    /// <summary>
    /// This holds the enum member's name as text, so renaming a member changes the output.
    /// </summary>
    public string ReleaseType { get; init; } = "";
    public int RecordingYear { get; init; }
    public double Bpm { get; init; }
    public string InitialKey { get; init; } = "";
    public double Temperature { get; init; }
    public string TemperatureLabel { get; init; } = "";
    public string Mood { get; init; } = "";
    public string Composer { get; init; } = "";
    public string Publisher { get; init; } = "";
    public string Grouping { get; init; } = "";
    public string Comment { get; init; } = "";
    /// <summary>
    /// TrackNumber, TotalTracks and CdNumber are copied from CurrentTrack, TotalTracks and
    /// CurrentCd without change.
    /// </summary>
    public int TrackNumber { get; init; }
    public int TotalTracks { get; init; }
    public int CdNumber { get; init; }

    /// <summary>The track's rating converted to stars.</summary>
    public double Rating { get; init; }

    public bool IsFavourite { get; init; }
    public int PlayCount { get; init; }

    /// <summary>When the track was added to the library, formatted as text.</summary>
    public string AddedDate { get; init; } = "";

    public int LengthSeconds { get; init; }
    public int Bitrate { get; init; }
    public string File { get; init; } = "";

    /// <summary>
    /// Every nullable string is mapped to an empty string, so the agent never receives null text
    /// fields. Bpm keeps two decimals and Temperature keeps one, so 127.996 becomes 128.0 and 0.449
    /// becomes 0.4.
    /// </summary>
    public static McpTrackDetails From(Helium.App.Models.Types.HeliumTrack track) => new()
    {
        Id = track.DetailId,
        Artist = track.Artist ?? "",
        Title = track.Title ?? "",
        Album = track.Album ?? "",
        AlbumArtist = track.AlbumArtist ?? "",
        Genre = track.Genre ?? "",
        ReleaseYear = track.ReleaseYear,
        ReleaseType = track.ReleaseType.ToString(),
        RecordingYear = track.RecordingYear,
        Bpm = System.Math.Round((double)track.Bpm, 2),
        InitialKey = track.InitialKey ?? "",
        Temperature = System.Math.Round((double)track.Temperature, 1),
        TemperatureLabel = Helium.App.Helpers.TemperatureLabels.ForValue(track.Temperature),
        Mood = track.Mood ?? "",
        Composer = track.Composer ?? "",
        Publisher = track.Publisher ?? "",
        Grouping = track.Grouping ?? "",
        Comment = track.Comment ?? "",
        TrackNumber = track.CurrentTrack,
        TotalTracks = track.TotalTracks,
        CdNumber = track.CurrentCd,
        Rating = McpRating.ToStars(track.Rating),
        IsFavourite = track.IsFavourite,
        PlayCount = track.PlayCounter,
        AddedDate = McpDate.Format(track.AddedDate),
        LengthSeconds = track.Songlength,
        Bitrate = track.Bitrate,
        File = track.FullFilename ?? "",
    };
}

/// <summary>Envelope for a track list. Output is capped at a limit, so an
/// agent must be able to tell a complete answer from a truncated one.</summary>
public sealed record McpTrackList(
    int TotalCount,
    bool Truncated,
    IReadOnlyList<McpTrackSummary> Tracks)
{
    /// <summary>
    /// TotalCount is the size before capping, so it can exceed the number of tracks returned.
    /// Truncated is true only when tracks were dropped; a count equal to the limit is complete.
    /// With 120 tracks and a limit of 50, the result is 120, true and 50 summaries. A limit of zero
    /// or less returns no tracks and reports truncation whenever the collection is non-empty.
    /// </summary>
    public static McpTrackList From(
        System.Collections.Generic.IReadOnlyCollection<Helium.App.Models.Types.HeliumTrack> tracks,
        int limit) => new(
            tracks.Count,
            tracks.Count > limit,
            tracks.Take(limit).Select(McpTrackSummary.From).ToList());
}

/// <summary>A distinct value and how many tracks carry it.</summary>
public sealed record McpNamedCount(string Name, int Count);
