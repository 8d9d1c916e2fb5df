/*
 * Carries an artist's descriptive data (names, MusicBrainz id, biography, years, country, image
 * and link) plus lists of related names. The same type is passed into artist information and
 * picture requests and returned filled from information requests, so one object serves as both
 * query and answer.
 */
using System.Collections.Generic;

namespace BrateRix.Types
{
    public class PluginArtist
    {
        public string Name { get; set; }
        public string BornName { get; set; }
        public string MusicBrainzId { get; set; }
        public string Biography { get; set; }
        public int Formed { get; set; }
        public int Disbanded { get; set; }
        public string Country { get; set; }
        public string ImageName { get; set; }
        public string ArtistUrl { get; set; }
        /// <summary>
        /// No constructor creates these lists, so each stays null until a caller assigns one.
        /// </summary>
        public List<string> Akas { get; set; }
        public List<string> GroupMembers { get; set; }
        public List<string> MemberOf { get; set; }
        public List<string> SimilarArtists { get; set; }
        public List<string> InfluencedBy { get; set; }
        public List<string> Followers { get; set; }
        public List<string> SeeAlso { get; set; }
        public List<string> PerformedSongsBy { get; set; }
        public int Id { get; set; }
    }
}
