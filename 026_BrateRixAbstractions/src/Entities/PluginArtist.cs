using System;
using System.Collections.Generic;

namespace BrateRix.Abstractions.Entities
{
    /// <summary>
    /// Artist data exchanged with plugins. The list properties have no initializer, so each stays
    /// null until a caller assigns it.
    /// </summary>
    public class PluginArtist
    {
        /// <summary>
        /// Gets or sets the Artist Name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the Born Name (Ex. Richey James Edwards)
        /// </summary>
        public string BornName { get; set; }
        /// <summary>
        /// Gets or sets the character's biography.
        /// </summary>
        public string Biography { get; set; }
        /// <summary>
        /// Gets or sets the year the artist formed or date of birth.
        /// </summary>
        public int Formed { get; set; }
        /// <summary>
        /// Gets or sets the year the artist disbanded or date of death.
        /// </summary>
        public int Disbanded { get; set; }
        /// <summary>
        /// Gets or sets the artists country.
        /// </summary>
        public string Country { get; set; }
        /// <summary>
        /// Gets or sets the name of the image that is [Artist Id]-[%d]. If null or empty, see if имя.jpg exists.
        /// </summary>
        public string ImageName { get; set; }
        /// <summary>
        /// Gets or sets the image uri.
        /// </summary>
        public string ImageUrl { get; set; }
        /// <summary>
        /// Gets or sets the artists aka (Also Known As)
        /// </summary>
        public List<string> Akas { get; set; }
        /// <summary>
        /// Gets or sets the members of this artist if its a group.
        /// Can be the entity id or string name
        /// </summary>
        public List<string> GroupMembers { get; set; }
        /// <summary>
        /// Gets or sets the grouops that an artist was or is a member of.
        /// Can be the entity id or string name.
        /// </summary>
        public List<string> MemberOf { get; set; }
        /// <summary>
        /// Gets or sets the similar artists.
        /// Can be the entity id or string name.
        /// </summary>
        public List<string> SimilarArtists { get; set; }
        /// <summary>
        /// Gets or sets the artists that influenced this artist's sound.
        /// Can be the entity id or string name.
        /// </summary>
        public List<string> InfluencedBy { get; set; }
        /// <summary>
        /// Gets or sets the artists that follow this artist's sound. 
        /// Can be the entity id or string name.
        /// </summary>
        public List<string> Followers { get; set; }
        /// <summary>
        /// Gets or sets the artists that someone may also like to listen to.
        /// Can be the entity id or string name.
        /// </summary>
        public List<string> SeeAlso { get; set; }
        /// <summary>
        /// Gets or sets the songs performed by other artists that this artist.
        /// </summary>
        public List<string> PerformedSongsBy { get; set; }
        /// <summary>
        ///  Gets or sets the entity id.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Gets or sets the artists MusicBrainz Id.
        /// </summary>
        [Obsolete("Replace with ExternalIds")]
        public string MusicBrainzId { get; set; }
        /// <summary>
        /// Gets or sets if the artist is a group.
        /// </summary>
        public bool IsGroup { get; set; }

        /// <summary>
        /// Gets or sets the artist's Discogs profile URL.
        /// </summary>
        public string DiscogsUrl { get; set; }

        /// <summary>
        /// Gets or sets the artist's Discogs artist ID.
        /// </summary>
        public string DiscogsArtistId { get; set; }

        /// <summary>
        /// Gets or sets the artist's URL profile. (Ex. Soulseek, Youtube).
        /// </summary>
        public string ArtistUrl { get; set; }

        /// <summary>
        /// Kept beside Formed, which holds only the year; month and day are separate ints and
        /// default to zero when unset.
        /// </summary>
        public int FormedMonth { get; set; }

        public int FormedDay { get; set; }
    }
}
