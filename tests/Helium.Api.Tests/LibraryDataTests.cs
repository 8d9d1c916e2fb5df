/*
 * Each test gets a fresh library database, seeds its tables with raw SQL through one shared
 * DataAccessBase, and then checks what a data-access class reads back. Genres must come back
 * sorted by name, and only those linked to tracks. Album image paths must round-trip by album id,
 * with an empty string for unknown ids. A bool setting written twice must stay a single row.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core;
using Helium.Api.Dal.Core.V4.Base;

namespace Helium.Api.Tests
{
    /// <summary>
    /// Data access the genre, image and settings routes read through, on a SQLite library database.
    /// </summary>
    public class LibraryDataTests
    {
        /// <summary>
        /// Every data-access class in a test wraps this one instance, so rows inserted through
        /// Execute are visible to the class that reads them.
        /// </summary>
        private static DataAccessBase DataAccess(LibraryDatabase db) => new DataAccessBase(db.ConnectionData, db.Props);

        /// <summary>
        /// Converts the params array to the list that ExecuteNonQuery takes; with no parameters the
        /// list is empty.
        /// </summary>
        private static void Execute(DataAccessBase dataAccess, string sql, params DatabaseParameter[] parameters)
        {
            dataAccess.ExecuteNonQuery(sql, parameters.ToList());
        }

        [Fact]
        public void GenresWithTracksAreListedWithTheirCounts()
        {
            using var db = new LibraryDatabase();
            var dataAccess = DataAccess(db);
            Execute(dataAccess, "INSERT INTO tblDetail (Detail_ID, title) VALUES (10, 'a'), (11, 'b'), (12, 'c')");
            Execute(dataAccess, "INSERT INTO tblGenres (Genre_ID, GenreName) VALUES (1, 'Rock'), (2, 'Jazz'), (3, 'Empty')");
            // Rock links two details and Jazz links one. Empty has no link at all, which is why it
            // must be absent from the result.
            Execute(dataAccess, "INSERT INTO tblGenre_x_Detail (Genre_ID, Detail_ID) VALUES (1, 10), (1, 11), (2, 12)");

            var genres = new GenreDataAccess(dataAccess).GetAll().ToList();

            // Jazz comes before Rock although its id is higher, so the order checked is by name,
            // not by Genre_ID.
            Assert.Equal(new[] { "Jazz", "Rock" }, genres.Select(g => g.Name));
            Assert.Equal(new[] { 1, 2 }, genres.Select(g => g.NumberOfTracks));
            // The letters come from the same two listed genres: J and R, with no letter for the
            // unlinked Empty genre.
            Assert.Equal(new[] { "J", "R" }, new GenreDataAccess(dataAccess).GetLetters());
        }

        [Fact]
        public void AlbumImagePathIsStoredAndReadBack()
        {
            using var db = new LibraryDatabase();
            var dataAccess = DataAccess(db);
            Execute(dataAccess, "INSERT INTO tblAlbums (Album_ID, AlbumName) VALUES (5, 'Album')");
            var images = new ImageDataAccess(dataAccess);

            images.SetAlbumImagePath(5, "/pictures/cover.jpg");

            Assert.Equal("/pictures/cover.jpg", images.GetAlbumImagePath(5));
            // Album 6 was never inserted, and the expected result is an empty string rather than
            // null.
            Assert.Equal(string.Empty, images.GetAlbumImagePath(6));
        }

        [Fact]
        public void BoolSettingIsInsertedOnceThenUpdated()
        {
            using var db = new LibraryDatabase();
            var dataAccess = DataAccess(db);
            var settings = new SettingsDataAccess(dataAccess);

            settings.SetBoolSetting("AUTO_SPLIT_ALBUM_ARTISTS", true);
            Assert.True(settings.GetBoolSetting("AUTO_SPLIT_ALBUM_ARTISTS"));
            settings.SetBoolSetting("AUTO_SPLIT_ALBUM_ARTISTS", false);

            Assert.False(settings.GetBoolSetting("AUTO_SPLIT_ALBUM_ARTISTS"));
            // The count of 1 shows that the second call updated the existing row instead of
            // inserting a second row with the same key.
            Assert.Equal(1, dataAccess.ExecuteScalarAsInt("SELECT COUNT(*) FROM tblSettings WHERE setting_key = @key",
                new List<DatabaseParameter> { new DatabaseParameter("@key", "AUTO_SPLIT_ALBUM_ARTISTS") }));
        }
    }
}
