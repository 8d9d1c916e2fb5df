/*
 * Answers the genre view's questions about one genre by joining tblGenre_x_Detail to tblDetail
 * through the shared GenreTracks clause, then on to artists, labels or albums. Every per-genre
 * query binds the id as @genreid through GenreParameter. The Top methods rank by distinct track
 * count, break ties by name or year, and hand topN on to ReadListAsync. The Count methods count
 * distinct ids over the same link tables, so a view can show a top list beside its total.
 */
using Helium.Abstractions.Types;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Repositories
{
    /// <summary>
    /// The tracks, artists, labels and release years connected to a genre through tblGenre_x_Detail.
    /// </summary>
    public partial class GenreViewRepository
    {
        /// <summary>
        /// Shared FROM clause in which each row is one genre link joined to its track; the methods
        /// append further joins and a WHERE on tblGenre_x_Detail.Genre_ID, and the trailing space
        /// lets the next fragment follow directly.
        /// </summary>
        private const string GenreTracks = "FROM tblGenre_x_Detail INNER JOIN tblDetail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID ";

        private static List<DatabaseParameter> GenreParameter(int genreId) =>
            new List<DatabaseParameter> { new DatabaseParameter("@genreid", genreId) };

        public async Task<IEnumerable<int>> GetGenreIdsConnectedToDetailIdsAsync(IEnumerable<int> detailIds)
        {
            var parameters = new List<DatabaseParameter>();
            // Distinct stops repeated ids from becoming repeated parameters; InList fills
            // parameters and returns the placeholder text for the IN clause.
            var inList = ConnectionQueries.InList(detailIds.Distinct(), "detailid", parameters);
            // No ids means no parameters, so an empty list comes back and no query runs with an
            // empty IN ().
            if (parameters.Count == 0)
                return new List<int>();
            var sql = "SELECT DISTINCT Genre_ID FROM tblGenre_x_Detail WHERE Genre_ID IS NOT NULL AND Detail_ID IN (" + inList + ")";
            return await this.ReadListAsync(sql, parameters, 0, reader => reader.GetDbInt(0));
        }

        public Task<int> GetNumberOfTracksWithGenreAsync(int genreId)
        {
            // DISTINCT counts a track once even when more than one row links it to the genre.
            return this.CountAsync("SELECT COUNT(DISTINCT Detail_ID) FROM tblGenre_x_Detail WHERE Genre_ID = @genreid", GenreParameter(genreId));
        }

        public void RenameGenre(string newName, int id)
        {
            ExecNonQuery("UPDATE tblGenres SET GenreName = @name WHERE Genre_ID = @genreid",
                new List<DatabaseParameter> { new DatabaseParameter("@name", newName), new DatabaseParameter("@genreid", id) });
        }

        public Task<List<GenreConnectionArtist>> GetTopArtistsForGenreAsync(int genreId, int topN)
        {
            // Tracks are counted per artist with DISTINCT, so a track linked twice still adds one;
            // ties sort by name, e.g. counts C 5, A 3, B 3 come back as C, A, B.
            var sql = "SELECT tblArtists.Artist_ID, tblArtists.ArtistName, COUNT(DISTINCT tblDetail.Detail_ID) AS TrackCount " + GenreTracks +
                      "INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID " +
                      "INNER JOIN tblArtists ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID " +
                      "WHERE tblGenre_x_Detail.Genre_ID = @genreid GROUP BY tblArtists.Artist_ID, tblArtists.ArtistName ORDER BY TrackCount DESC, tblArtists.ArtistName";
            return this.ReadListAsync(sql, GenreParameter(genreId), topN, reader => new GenreConnectionArtist
            {
                ArtistId = reader.GetDbInt(0), ArtistName = reader.GetDbString(1), TrackCount = reader.GetDbInt(2)
            });
        }

        public Task<List<GenreConnectionLabel>> GetTopLabelsForGenreAsync(int genreId, int topN)
        {
            // Same ranking as the artists list, through tblLabels_x_Detail and tblLabels.
            var sql = "SELECT tblLabels.Label_ID, tblLabels.LabelName, COUNT(DISTINCT tblDetail.Detail_ID) AS TrackCount " + GenreTracks +
                      "INNER JOIN tblLabels_x_Detail ON tblLabels_x_Detail.Detail_ID = tblDetail.Detail_ID " +
                      "INNER JOIN tblLabels ON tblLabels.Label_ID = tblLabels_x_Detail.Label_ID " +
                      "WHERE tblGenre_x_Detail.Genre_ID = @genreid GROUP BY tblLabels.Label_ID, tblLabels.LabelName ORDER BY TrackCount DESC, tblLabels.LabelName";
            return this.ReadListAsync(sql, GenreParameter(genreId), topN, reader => new GenreConnectionLabel
            {
                LabelId = reader.GetDbInt(0), LabelName = reader.GetDbString(1), TrackCount = reader.GetDbInt(2)
            });
        }

        public Task<List<GenreConnectionYear>> GetTopYearsForGenreAsync(int genreId, int topN)
        {
            // Years of 0 or below are left out and ties put the earlier year first;
            // CountYearsForGenreAsync uses the same filter, so its total matches the rows this
            // list can hold.
            var sql = "SELECT tblAlbums.ReleaseYear, COUNT(DISTINCT tblDetail.Detail_ID) AS TrackCount " + GenreTracks +
                      "INNER JOIN tblAlbums ON tblAlbums.Album_ID = tblDetail.Album_ID " +
                      "WHERE tblGenre_x_Detail.Genre_ID = @genreid AND tblAlbums.ReleaseYear > 0 GROUP BY tblAlbums.ReleaseYear ORDER BY TrackCount DESC, tblAlbums.ReleaseYear";
            return this.ReadListAsync(sql, GenreParameter(genreId), topN, reader => new GenreConnectionYear
            {
                Year = reader.GetDbInt(0), TrackCount = reader.GetDbInt(1)
            });
        }

        public Task<int> CountArtistsForGenreAsync(int genreId)
        {
            // Counts distinct artist ids straight from tblArtist_x_Detail, without a join to
            // tblArtists.
            return this.CountAsync("SELECT COUNT(DISTINCT tblArtist_x_Detail.Artist_ID) " + GenreTracks +
                                   "INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE tblGenre_x_Detail.Genre_ID = @genreid",
                GenreParameter(genreId));
        }

        public Task<int> CountLabelsForGenreAsync(int genreId)
        {
            return this.CountAsync("SELECT COUNT(DISTINCT tblLabels_x_Detail.Label_ID) " + GenreTracks +
                                   "INNER JOIN tblLabels_x_Detail ON tblLabels_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE tblGenre_x_Detail.Genre_ID = @genreid",
                GenreParameter(genreId));
        }

        public Task<int> CountYearsForGenreAsync(int genreId)
        {
            return this.CountAsync("SELECT COUNT(DISTINCT tblAlbums.ReleaseYear) " + GenreTracks +
                                   "INNER JOIN tblAlbums ON tblAlbums.Album_ID = tblDetail.Album_ID WHERE tblGenre_x_Detail.Genre_ID = @genreid AND tblAlbums.ReleaseYear > 0",
                GenreParameter(genreId));
        }
    }
}
