/*
 * An artist together with two album lists, Discography and Appearances.
 */
using System.Collections.Generic;

namespace Helium.Api.Models.V4.ViewModels
{
    public class ArtistDetailsViewModel
    {
        public ArtistViewModel Artist { get; set; }

        public List<AlbumViewModel> Discography { get; set; }

        public List<AlbumViewModel> Appearances { get; set; }

        /// <summary>
        /// Both lists start empty, so callers can add albums without null checks. Artist stays null
        /// until it is assigned.
        /// </summary>
        public ArtistDetailsViewModel()
        {
            Discography = new List<AlbumViewModel>();
            Appearances = new List<AlbumViewModel>();
        }
    }
}
