/*
 * View-model records for a track insights page: one wraps a track and passes its fields through
 * for display, one describes a bar with its count and width share, and one carries a selected
 * filter with the view model that raised it.
 */
using Helium.App.Models.Types;
using System.Collections.Generic;
using Helium.App.ViewModels;

namespace Helium.App.ViewModels {
  public class TrackInsightsItem {
    /// <summary>
    /// Every pass-through property below reads from Track, so it must be set before any of them is
    /// read.
    /// </summary>
    public HeliumTrack Track { get; init; }

    public string Title => Track.Title;
    public string ArtistString => Track.ArtistString;
    public List<HeliumArtistDetailItem> Artists => Track.Artists;
    public string AlbumName => Track.Album;
    public int AlbumId => Track.AlbumId;
    public string AlbumPicturePath { get; init; } = string.Empty;
    public int ReleaseYear => Track.ReleaseYear;
    public bool IsFavourite => Track.IsFavourite;
    public int Rating => Track.Rating;
    /// <summary>
    /// Narrowing cast, so a rating outside 0 to 255 does not fit in the byte.
    /// </summary>
    public byte RatingByte => (byte)Track.Rating;
    public string SongLengthString => Track.SongLengthString;
    public bool IsNeverPlayed { get; init; }
    
    
  }
  public class TrackBarItem : IInsightsBarItem {
    public string Label { get; init; }
    public int Count { get; init; }
    public double BarWidth { get; set; }

    /// <summary>
    /// The rest of the bar as a fraction of one, e.g. BarWidth 0.25 gives 0.75.
    /// </summary>
    public double RemainderWidth => 1-BarWidth;
    public string? Subtitle => null;
  }

  public class TrackInsightsFilterEvent {
    public TrackInsightsFilter Filter { get; init; }
    public TracksVm SourceVm { get; init; }
  }

}
