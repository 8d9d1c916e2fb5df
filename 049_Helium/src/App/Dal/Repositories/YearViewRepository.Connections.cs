/*
 * Answers the year view's questions about one release year: YearTracks starts from that year's
 * albums and joins their tracks, and each method adds a join to the artist, genre or label link
 * table and filters on tblAlbums.ReleaseYear = @year. The Count methods give how many distinct
 * artists, genres or labels there are in all. The Top methods rank them by distinct track count,
 * break ties by name, and pass topN on to ReadListAsync.
 */
using Helium.Abstractions.Types;
using Helium.App.Models.Types;

namespace Helium.App.Dal.Repositories
{
    /// <summary>
    /// The artists, genres and labels of the tracks on albums of one release year.
    /// </summary>
    public partial class YearViewRepository
    {
        /// <summary>
        /// Unlike the genre view's clause, this one starts from tblAlbums, so the inner join
        /// reaches only tracks that have an album row; the trailing space lets the appended joins
        /// follow directly.
        /// </summary>
        private const string YearTracks = "FROM tblAlbums INNER JOIN tblDetail ON tblDetail.Album_ID = tblAlbums.Album_ID ";

        private static List<DatabaseParameter> YearParameter(int year) =>
            new List<DatabaseParameter> { new DatabaseParameter("@year", year) };

        public Task<int> CountArtistsForYearAsync(int year)
        {
            return this.CountAsync("SELECT COUNT(DISTINCT tblArtist_x_Detail.Artist_ID) " + YearTracks +
                                   "INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE tblAlbums.ReleaseYear = @year",
                YearParameter(year));
        }

        public Task<int> CountGenresForYearAsync(int year)
        {
            // DISTINCT Genre_ID counts a genre shared by many of the year's tracks only once.
            return this.CountAsync("SELECT COUNT(DISTINCT tblGenre_x_Detail.Genre_ID) " + YearTracks +
                                   "INNER JOIN tblGenre_x_Detail ON tblGenre_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE tblAlbums.ReleaseYear = @year",
                YearParameter(year));
        }

        public Task<int> CountLabelsForYearAsync(int year)
        {
            return this.CountAsync("SELECT COUNT(DISTINCT tblLabels_x_Detail.Label_ID) " + YearTracks +
                                   "INNER JOIN tblLabels_x_Detail ON tblLabels_x_Detail.Detail_ID = tblDetail.Detail_ID WHERE tblAlbums.ReleaseYear = @year",
                YearParameter(year));
        }

        public Task<List<YearConnectionArtist>> GetTopArtistsForYearAsync(int year, int topN)
        {
            // COUNT(DISTINCT Detail_ID) keeps a track linked twice to one artist at one count;
            // e.g. 4 tracks by an artist spread over two albums of that year give TrackCount 4.
            var sql = "SELECT tblArtists.Artist_ID, tblArtists.ArtistName, COUNT(DISTINCT tblDetail.Detail_ID) AS TrackCount " + YearTracks +
                      "INNER JOIN tblArtist_x_Detail ON tblArtist_x_Detail.Detail_ID = tblDetail.Detail_ID " +
                      "INNER JOIN tblArtists ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID " +
                      "WHERE tblAlbums.ReleaseYear = @year GROUP BY tblArtists.Artist_ID, tblArtists.ArtistName ORDER BY TrackCount DESC, tblArtists.ArtistName";
            return this.ReadListAsync(sql, YearParameter(year), topN, reader => new YearConnectionArtist
            {
                ArtistId = reader.GetDbInt(0), ArtistName = reader.GetDbString(1), TrackCount = reader.GetDbInt(2)
            });
        }

        public Task<List<YearConnectionGenre>> GetTopGenresForYearAsync(int year, int topN)
        {
            // Genres are ranked the same way, through tblGenre_x_Detail and on to tblGenres for
            // the name.
            var sql = "SELECT tblGenres.Genre_ID, tblGenres.GenreName, COUNT(DISTINCT tblDetail.Detail_ID) AS TrackCount " + YearTracks +
                      "INNER JOIN tblGenre_x_Detail ON tblGenre_x_Detail.Detail_ID = tblDetail.Detail_ID " +
                      "INNER JOIN tblGenres ON tblGenres.Genre_ID = tblGenre_x_Detail.Genre_ID " +
                      "WHERE tblAlbums.ReleaseYear = @year GROUP BY tblGenres.Genre_ID, tblGenres.GenreName ORDER BY TrackCount DESC, tblGenres.GenreName";
            return this.ReadListAsync(sql, YearParameter(year), topN, reader => new YearConnectionGenre
            {
                GenreId = reader.GetDbInt(0), GenreName = reader.GetDbString(1), TrackCount = reader.GetDbInt(2)
            });
        }

        public Task<List<YearConnectionLabel>> GetTopLabelsForYearAsync(int year, int topN)
        {
            // Labels go through tblLabels_x_Detail, whose plural name differs from the artist and
            // genre link tables.
            var sql = "SELECT tblLabels.Label_ID, tblLabels.LabelName, COUNT(DISTINCT tblDetail.Detail_ID) AS TrackCount " + YearTracks +
                      "INNER JOIN tblLabels_x_Detail ON tblLabels_x_Detail.Detail_ID = tblDetail.Detail_ID " +
                      "INNER JOIN tblLabels ON tblLabels.Label_ID = tblLabels_x_Detail.Label_ID " +
                      "WHERE tblAlbums.ReleaseYear = @year GROUP BY tblLabels.Label_ID, tblLabels.LabelName ORDER BY TrackCount DESC, tblLabels.LabelName";
            return this.ReadListAsync(sql, YearParameter(year), topN, reader => new YearConnectionLabel
            {
                LabelId = reader.GetDbInt(0), LabelName = reader.GetDbString(1), TrackCount = reader.GetDbInt(2)
            });
        }
    }
}
