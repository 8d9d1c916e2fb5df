/*
 * Gathers what an artist page shows: the artist, discography, appearances, relations and summary
 * totals.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.ViewModels
{
    public class ArtistDetailsViewModel
    {
        /// <summary>
        /// The three lists start empty so callers can add to them at once; Artist stays null until
        /// assigned.
        /// </summary>
        public ArtistDetailsViewModel()
        {
            Discography = new List<AlbumViewModel>();
            Appearances = new List<AlbumViewModel>();
            Relations = new List<Partials.RelationItem>();
        }
        public ArtistViewModel Artist { get; set; }
        public List<AlbumViewModel> Discography { get; set; }
        public List<AlbumViewModel> Appearances { get; set; }
        public List<Partials.RelationItem> Relations { get; set; }
        public int TotalTracks { get; set; }
        public int TotalLength { get; set; }
        public int TotalGenres { get; set; }
        public int TotalPlays { get; set; }
        public int TotalConnections { get; set; }
    }
}
