/*
 * Artist view model with name, country, rating, favourite flag, nullable Formed and Disbanded
 * values and a set of relation items.
 */
using System.Collections.Generic;
using Helium.Api.Models.V4.ViewModels.Partials;
using Newtonsoft.Json;

namespace Helium.Api.Models.V4.ViewModels
{
    public class ArtistViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }
        
        public string Country { get; set; }

        public bool IsArtist { get; set; }

        /// <summary>
        /// Excluded from JSON. Clients see only HasPicture, which is true when this path is
        /// non-null and non-empty.
        /// </summary>
        [JsonIgnore]
        public string ArtistPicturePath { get; set; }

        public bool HasPicture => !string.IsNullOrEmpty(ArtistPicturePath);

        public int Rating { get; set; }

        public bool IsFavourite { get; set; }

        public int? Formed { get; set; }

        public int? Disbanded { get; set; }

        public IEnumerable<RelationItem> Relations { get; set; }
    }
}
