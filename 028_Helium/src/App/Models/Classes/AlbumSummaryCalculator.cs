/*
 * Builds one HeliumAlbum summary from a list of tracks. The rating is averaged over rated tracks
 * only, doubled and passed through TalrofenHelpers.UpsizeRating. The other album fields are maxima
 * and sums taken over the track list. A track list with no rated tracks still gets a Rating,
 * computed from an average of 0.
 */
using Helium.App.Models.Helpers;
namespace Helium.App.Models.Classes
{
    #region usings

    using System.Collections.Generic;
    using System.Linq;

    using Helium.App.Models.Types;
    using Helium.Models;

    #endregion

    /// <summary>
    /// The album summary.
    /// </summary>
    public class AlbumSummaryCalculator 
    {
        #region Public Methods and Operators

        /// <summary>
        /// The calculate summary for album.
        /// </summary>
        /// <param name="tracks">
        /// The rows to use for the calc.
        /// </param>
        /// <returns>
        /// The <see cref="HeliumAlbum"/>.
        /// </returns>
        public HeliumAlbum CalculateSummaryForAlbum(List<HeliumTrack> tracks)
        {
            var album = new HeliumAlbum();

            // Rating > 0 drops unrated tracks so they do not pull the average down; ratings 4, 0
            // and 5 average to 4.5, not 3.
            var fiveStarRatings = tracks.Where(x => x.Rating > 0).ToList();
            
            // The Any() guard is needed because Average throws on an empty sequence; with no rated
            // tracks the average is 0.
            var averageRating = fiveStarRatings.Any() ? fiveStarRatings.Average(x => x.Rating) : 0; // ten star system

            averageRating *= 2; // return to five star system

            // The int cast truncates the doubled average: 4.5 becomes 9, while 4.25 becomes 8.5
            // and then 8.
            album.Rating = (byte)TalrofenHelpers.UpsizeRating((int)averageRating);

            // String fields use Max, so each takes the greatest value under the default string
            // comparer rather than the first track's value.
            var albumInfo = tracks.GroupBy(item => item.AlbumId).Select(
                groups =>
                    new
                        {
                            ReleaseYear = tracks.Max(x => x.ReleaseYear), 
                            RecordingYear = tracks.Max(x => x.RecordingYear), 
                            ReleaseType = tracks.Max(x => x.ReleaseType), 
                            TotalCds = tracks.Max(x => x.TotalCds), 
                            AlbumSortOrder = tracks.Max(x => x.AlbumSortOrder), 
                            SongLength = tracks.Sum(x => x.Songlength), 

                            TotalSize = tracks.Sum(x => x.Filesize / 1024 / 1024), 

                            Publisher = tracks.Max(x => x.Publisher), 
                            Artist = tracks.Max(x => x.Artist), 
                            ArtistSortOrder = tracks.Max(x => x.ArtistSortOrder), 
                            AlbumArtist = tracks.Max(x => x.AlbumArtist),

                            MixMaster = tracks.Max(x => x.MixMaster),

                            Path = tracks.Max(x => x.Path),

                            AlbumVersion = tracks.Max(x => x.AlbumVersion)
                        });

            // This is null only when tracks is empty, since GroupBy then yields no groups; the
            // album then keeps default values for every field except Rating.
            var first = albumInfo.FirstOrDefault();

            if (first != null)
            {
                album.ReleaseYear = first.ReleaseYear;
                album.RecordingYear = first.RecordingYear;
                album.ReleaseType = (byte)first.ReleaseType;
                album.AlbumSortOrder = first.AlbumSortOrder;
                // TotalItems counts every track, including unrated ones left out of the rating
                // average.
                album.TotalItems = tracks.Count;
                album.TotalLength = first.SongLength;
                album.TotalSize = first.TotalSize;
                album.AlbumLabel = first.Publisher;
            }

            return album;
        }
        #endregion
    }
}
