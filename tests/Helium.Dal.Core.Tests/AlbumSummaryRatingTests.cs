/*
 * Builds a two-track SQLite test library and imports it, then sets every track rating to one
 * value. It asks the album summary to recompute that one album and checks the album rating it
 * stored.
 */
using System.Threading.Tasks;
using Helium.Library.Tests;

namespace Helium.Dal.Core.Tests
{
    /// <summary>
    /// Job: after a tag save, the album summary (UpdateDetailRepository.UpdateAffectedAlbums) writes
    /// an album's rating from its tracks' ratings into tblAlbumRating of a SQLite library.
    /// </summary>
    public class AlbumSummaryRatingTests
    {
        [Fact]
        public async Task Sqlite_UpdateAffectedAlbums_WritesTheTracksRatingToTheAlbum()
        {
            using var library = new TestLibrary();
            library.Mp3("Album/01.mp3", new Tag { Title = "One", Artist = "Artist A", AlbumArtist = "Artist A", Album = "Album", Track = 1 });
            library.Mp3("Album/02.mp3", new Tag { Title = "Two", Artist = "Artist A", AlbumArtist = "Artist A", Album = "Album", Track = 2 });
            var (files, pictures) = library.ScanFolder();
            var (add, _) = library.Scanner();
            await add.AddFilesToDatabase(new[] { library.MusicFolder }, files, pictures, -1);
            var repository = library.Repository();
            // Both tracks get the same rating, so however the summary combines track ratings, the
            // album should come out as 204.
            repository.ExecuteNonQuery("UPDATE tblRating SET rating = 204");
            // The library holds a single album, so the scalar picks its id.
            var albumId = repository.ExecuteScalar<int>("SELECT Album_ID FROM tblAlbums");

            library.UpdateDetail.UpdateAffectedAlbums(new[] { albumId });

            Assert.Equal(204, repository.ExecuteScalar<int>("SELECT rating FROM tblAlbumRating WHERE Album_ID = " + albumId));
        }
    }
}
