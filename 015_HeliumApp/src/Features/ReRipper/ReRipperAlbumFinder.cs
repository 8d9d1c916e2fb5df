using Helium.App.Dal.Interfaces;
using Helium.App.Features.ReRipper.Models;

namespace Helium.App.Features.ReRipper
{
    /// <summary>
    /// Matches a disc read from the drive to a library album by searching names, keeping the
    /// top-scored candidates and validating disc and track numbers.
    /// </summary>
    public class ReRipperAlbumFinder : IReRipperAlbumFinder
    {
        private readonly IAlbumViewDal _albumViewDal;
        private readonly IHeliumAlbumCache _albumCache;
        private readonly IHeliumTracksCache _tracksCache;

        public ReRipperAlbumFinder(IAlbumViewDal albumViewDal, IHeliumAlbumCache albumCache, IHeliumTracksCache tracksCache)
        {
            _albumViewDal = albumViewDal;
            _albumCache = albumCache;
            _tracksCache = tracksCache;
        }

        public async Task<ReRipperAlbum> FindAlbumAsync(ReRipperAlbum sourceAlbum)
        {
            if (string.IsNullOrEmpty(sourceAlbum.Name))
            {
                return null;
            }

            // Search whole name from source.
            var albumIds = await _albumViewDal.GetAlbumIdsFromSearchAsync(sourceAlbum.Name);
            // If not found, search for part name from source.
            if (albumIds != null && albumIds.Count == 0)
            {
                // Search found nothing, so retry with the text before the first colon, e.g.
                // "Title: Subtitle" becomes "Title". A name without a colon gets no second search.
                var index = sourceAlbum.Name.IndexOf(':');
                if (index >= 0)
                {
                    var partName = sourceAlbum.Name.Substring(0, index).Trim();
                    albumIds = await _albumViewDal.GetAlbumIdsFromSearchAsync(partName);
                }
            }

            // Now we get the complete album with tracks from the cache and search for a match.
            if (albumIds is { Count: > 0 })
            {
                // Only candidates sharing the top score are validated, tried in cache order; the
                // first that passes wins, so a lower-scored album is never returned.
                var highscoreAlbums = GetHiscoreAlbums(sourceAlbum, albumIds);

                foreach (var heliumAlbum in highscoreAlbums)
                {
                    var destinationAlbum = GetAlbumWithTracks(heliumAlbum);
                    // Must run before validation, because ReduceTracks also sets CurrentCd on the
                    // destination, which ValidateMatch compares.
                    destinationAlbum.Tracks = ReduceTracks(sourceAlbum, destinationAlbum);

                    // Validate against source entry.
                    if (ValidateMatch(sourceAlbum, destinationAlbum))
                    {
                        return destinationAlbum;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Scores each candidate out of 30: 10 each for name, artist and track count. Two
        /// candidates scoring 20 and 10 leave only the 20 one. Callers pass a non-empty list, since
        /// First throws on empty input.
        /// </summary>
        private List<Helium.Models.HeliumAlbum> GetHiscoreAlbums(ReRipperAlbum sourceAlbum, List<int> albumIds)
        {
            var result = new List<ScoredHeliumAlbum>();

            foreach (var albumId in albumIds)
            {
                var score = 0;

                var heliumAlbum = _albumCache.GetById(albumId);
                // Award 10 points for exact same album name.
                if (string.Equals(sourceAlbum.Name, heliumAlbum.AlbumName, StringComparison.InvariantCultureIgnoreCase))
                {
                    score += 10;
                }

                // Award 10 points for exact same album artist.
                if (string.Equals(sourceAlbum.AlbumArtist, heliumAlbum.AlbumArtist, StringComparison.InvariantCultureIgnoreCase))
                {
                    score += 10;
                }

                // Award 10 points for amount of tracks matching.
                if (sourceAlbum.Tracks.Count == heliumAlbum.TotalItems)
                {
                    // Compares against the album's TotalItems, not a per-disc count, so on a
                    // multi-disc album this point usually misses.
                    score += 10;
                }

                result.Add(new ScoredHeliumAlbum(score, heliumAlbum));
            }

            var hiscore = result.OrderByDescending(s => s.Score).First().Score;

            return result.Where(a => a.Score == hiscore).Select(s => s.Album).ToList();
        }

        /// <summary>
        /// Gets the album with tracks. Sorted by track number.
        /// </summary>
        /// <param name="heliumAlbum">The helium album.</param>
        public ReRipperAlbum GetAlbumWithTracks(Helium.Models.HeliumAlbum heliumAlbum)
        {
            var album = ReRipperAlbum.FromHeliumAlbum(heliumAlbum);

            // Ordering by track number lets ValidateTrackNumbers compare both lists position by
            // position.
            album.Tracks = _tracksCache
                .GetManyByExpression(t => t.Value.AlbumId == album.Id)
                .Select(t => ReRipperTrack.FromHeliumTrack(t.Value))
                .OrderBy(t => t.CurrentTrack)
                .ToList();

            // Throws if the album has no tracks in the cache. The first track's disc, after
            // sorting by track number, stands for the whole album.
            album.CurrentCd = album.Tracks.First().CurrentCd;

            return album;
        }

        private static List<ReRipperTrack> ReduceTracks(ReRipperAlbum sourceAlbum, ReRipperAlbum destinationAlbum)
        {
            // Differing counts are taken as a multi-disc album: only tracks on the source disc are
            // kept and the album is relabelled to that disc, so a single-disc mismatch still fails
            // later on count.
            if (sourceAlbum.Tracks.Count != destinationAlbum.Tracks.Count)
            {
                // Source CD has less tracks than destination album.
                // Iterate destination tracks where CD number matches source CD number.
                destinationAlbum.CurrentCd = sourceAlbum.CurrentCd;
                return destinationAlbum.Tracks.Where(t => t.CurrentCd == sourceAlbum.CurrentCd).ToList();
            }

            return destinationAlbum.Tracks;
        }

        /// <summary>
        /// Validates the match. Both albums must have identical track counts and track numbers.
        /// </summary>
        public static bool ValidateMatch(ReRipperAlbum sourceAlbum, ReRipperAlbum destinationAlbum)
        {
            // CD related items.
            if (sourceAlbum.TotalCDs != destinationAlbum.TotalCDs)
            {
                return false;
            }

            if (sourceAlbum.CurrentCd != destinationAlbum.CurrentCd)
            {
                return false;
            }

            // Track items.
            if (sourceAlbum.Tracks.Count != destinationAlbum.Tracks.Count)
            {
                return false;
            }

            // Sanity check track numbers with track count.
            // Track numbers should never be greater than number of tracks. Also should not be 0.
            if (!SanityCheckTrackNumbers(destinationAlbum.Tracks))
            {
                return false;
            }

            // Compare all track numbers. Track number of source album should exactly match destination album track number. If not, return false.
            if (!ValidateTrackNumbers(sourceAlbum.Tracks, destinationAlbum.Tracks))
            {
                return false;
            }

            return true;
        }

        private static bool SanityCheckTrackNumbers(List<ReRipperTrack> tracks)
        {
            foreach (var t in tracks)
            {
                // Track numbers must lie within 1 to the list's length, e.g. 12 tracks allow 1 to
                // 12. Duplicates are not rejected here.
                if (t.CurrentTrack <= 0 || t.CurrentTrack > tracks.Count)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool ValidateTrackNumbers(List<ReRipperTrack> sourceTracks, List<ReRipperTrack> destinationTracks)
        {
            // Relies on both lists being the same length and the source being in the same order as
            // the destination's sorted tracks.
            for (var i = 0; i < sourceTracks.Count; i++)
            {
                if (sourceTracks[i].CurrentTrack != destinationTracks[i].CurrentTrack)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
