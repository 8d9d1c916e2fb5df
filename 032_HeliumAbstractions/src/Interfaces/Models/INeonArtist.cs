namespace Helium.Abstractions.Interfaces.Models; 

/// <summary>
/// One artist of the library as the templates read it.
/// </summary>
public interface INeonArtist {
    string ArtistName { get; }
    string Country { get; }
    string ArtistSortOrder { get; }
    /// <summary>
    /// Formed and Disbanded are years.
    /// </summary>
    int Formed { get; }
    int Disbanded { get; }
    string ArtistUrl { get; }
    string BornName { get; }
    bool IsArtist { get; }
    int TotalItems { get; }
    byte Rating { get; }
    string RatingText { get; }
}
