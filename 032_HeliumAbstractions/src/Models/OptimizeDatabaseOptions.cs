/*
 * Switches that choose which database maintenance steps run: label and rating repair, optimising,
 * removal of empty artists and orphaned items, and album and artist fixes. Every switch defaults
 * to false.
 */
namespace Helium.Abstractions.Models
{
    public class OptimizeDatabaseOptions
    {
        public bool RepairLabels { get; set; }

        public bool RepairRatings { get; set; }

        public bool OptimizeDatabase { get; set; }
        
        public bool RemoveArtistsWithoutTracks { get; set; }

        public bool RemoveOrphanedItems { get; set; }

        public bool OptimizeAlbumItems { get; set; }

        public bool OptimizeAlbumsSyncRecYear { get; set; }

        public bool OptimizeOptionMissingArtistPictures { get; set; }

        public bool OptimizeLinkArtistsAndTracks { get; set; }
    }
}
