/*
 * Summarizes one country: counts of artists, albums and labels, its top genre, top artists with
 * album counts, name and count breakdowns, and its releases.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.ViewModels
{
    public class CountryInsightViewModel
    {
        public string CountryName { get; set; }
        public int TotalArtists { get; set; }
        public int TotalAlbums { get; set; }
        public int TotalLabels { get; set; }
        public string TopGenreName { get; set; }
        public IEnumerable<CountryArtistViewModel> TopArtists { get; set; }
        public IEnumerable<NameCount> LabelsBreakdown { get; set; }
        public IEnumerable<NameCount> GenreBreakdown { get; set; }
        public IEnumerable<NameCount> DecadesBreakdown { get; set; }
        public IEnumerable<AlbumViewModel> Releases { get; set; }
    }

    public class CountryArtistViewModel
    {
        public int ArtistId { get; set; }
        public string ArtistName { get; set; }
        public int AlbumCount { get; set; }
    }

    /// <summary>
    /// A generic name and count pair, reused for the label, genre and decade breakdowns.
    /// </summary>
    public class NameCount
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }
}
