/*
 * Defines a paged list of artists and the artist view it holds; the picture path is hidden from
 * JSON and exposed only as the HasPicture flag.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Helium.Api.Models.ViewModels
{
    public class ArtistsViewModel
    {
        /// <summary>
        /// Only Pagination is created here; Artists stays null until set.
        /// </summary>
        public ArtistsViewModel()
        {
            this.Pagination = new Pagination();
        }
        public IEnumerable<ArtistViewModel> Artists { get; set; }
        public Pagination Pagination { get; set; }
    }

    public class ArtistViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public bool IsArtist { get; set; }
        [JsonIgnore]
        public string ArtistPicturePath { get; set; }
        /// <summary>
        /// True when ArtistPicturePath is neither null nor empty; the path itself never reaches the
        /// serialized output.
        /// </summary>
        public bool HasPicture => !string.IsNullOrEmpty(ArtistPicturePath);
        public int Rating { get; set; }
        public bool IsFavourite { get; set; }
        public int? Formed { get; set; }
        public int? Disbanded { get; set; }
        public IEnumerable<Partials.RelationItem> Relations { get; set; }
        public string Biography { get; set; }
        public string BornName { get; set; }
        public int RelationType { get; set; }
        public int TotalItems { get; set; }
    }
}
