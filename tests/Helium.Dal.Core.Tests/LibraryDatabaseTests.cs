/*
 * Creates fresh library databases and checks them. Each expected table must appear in the engine's
 * catalog, then the version row, default user, groups and roles, rating names, text entries and
 * system playlist are read back. ReadColumn turns each result row into one pipe-joined string, so
 * whole rows compare as plain values. A third test shows that creating a library over an existing
 * SQLite file leaves the file as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Constants;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;

namespace Helium.Dal.Core.Tests
{
    /// <summary>
    /// Job: create a new library database from nothing (SQLite file; MySQL on MariaDB) and read
    /// its tables, seeds and version back.
    /// </summary>
    public class LibraryDatabaseTests
    {
        /// <summary>
        /// Tables every new library must have; extra tables in the database do not fail the check.
        /// </summary>
        private static readonly string[] LibraryTables =
        {
            "tblUser", "tblGroup", "tblGroupRole", "tblUserGroup", "tblCountries", "tblGenreStyles", "tblGenreStyleMap",
            "tblGenres", "tblPlaylistFolders", "tblPlaylists", "tblWebradioFolders", "tblWebradio", "tblLabels", "tblArtists",
            "tblAlbums", "tblArtistRelations", "tblArtists_x_album", "tblVolumes", "tblDetail", "tblComments", "tblAddPaths",
            "tblLyrics", "tblHistory", "tblEntries", "tblCategories", "tblCategory_x_Detail", "tblLabels_x_Detail",
            "tblGenre_x_Detail", "tblArtist_x_Detail", "tblAlbumReview", "tblVersion", "tmp", "tblSmpFolders", "tblSmps",
            "tblArtistRating", "tblAlbumRating", "tblRating", "tblPodcastFolders", "tblPodcast", "tblPodcastItem",
            "tblServices", "tblTemplates", "tblID", "tblUserTexts", "tblUserMap", "tblFavPaths", "tblBulk", "tblTexts",
            "tblVolume_x_detail", "tblSettings", "tblSyncJournal", "tblAlbumCollections", "tblAlbumCollections_x_Albums",
        };

        [Fact]
        public void NewSqliteLibraryDatabase_HasEveryTableTheSeedsAndTheCurrentVersion()
        {
            using var db = TestDatabase.Sqlite();
            db.Create();
            // SQLite lists its tables in sqlite_master.
            AssertLibraryDatabase(db, "SELECT name FROM sqlite_master WHERE type = 'table'");
        }

        [MariaDbFact]
        public void NewMariaDbLibraryDatabase_HasEveryTableTheSeedsAndTheCurrentVersion()
        {
            using var db = TestDatabase.MariaDb();
            db.Create();
            // DATABASE() limits the list to this test's own database on the shared server.
            AssertLibraryDatabase(db, "SELECT table_name FROM information_schema.tables WHERE table_schema = DATABASE()");
        }

        /// <summary>
        /// Creating a SQLite library where a file already exists creates nothing and leaves the
        /// file as it is.
        /// </summary>
        [Fact]
        public void CreatingSqliteLibraryOverAnExistingFile_LeavesTheFileUntouched()
        {
            using var db = TestDatabase.Sqlite();
            // Plain text that is no SQLite database, so any write by Create would change or
            // replace it.
            System.IO.File.WriteAllText(db.ConnectionData.Filename, "not a database");

            db.Create();

            Assert.Equal("not a database", System.IO.File.ReadAllText(db.ConnectionData.Filename));
        }

        private static void AssertLibraryDatabase(TestDatabase db, string tablesSql)
        {
            var repository = db.Repository();
            var tables = ReadColumn(repository, tablesSql);
            // Collects the expected tables missing from the catalog, matched without regard to
            // case, so a failure names exactly the absent ones.
            Assert.Empty(LibraryTables.Where(t => !tables.Contains(t, StringComparer.OrdinalIgnoreCase)));

            Assert.Equal(HeliumDbConstants.CurrentDatabaseVersion(), repository.ExecuteScalar<string>("SELECT version FROM tblVersion"));

            // The default user, without a password, in the three default groups with roles 1 to 3.
            Assert.Equal(new[] { "Default|1|" }, ReadColumn(repository,
                "SELECT UserName, DefaultUser, UserPassword FROM tblUser", 3));
            // ORDER BY Role_ID fixes the row order; each row is a group name, a role id and the
            // user in that group.
            Assert.Equal(new[] { "Administrator|1|Default", "Editing|2|Default", "Move, rename and delete|3|Default" }, ReadColumn(repository,
                "SELECT g.GroupName, r.Role_ID, u.UserName FROM tblGroup g INNER JOIN tblGroupRole r ON r.Group_ID = g.Group_ID " +
                "INNER JOIN tblUserGroup ug ON ug.Group_ID = g.Group_ID INNER JOIN tblUser u ON u.User_ID = ug.User_ID ORDER BY r.Role_ID", 3));

            // Rating names 0..10 for the default user, release type and custom field names.
            var ratingNames = ReadColumn(repository, "SELECT TextContent FROM tblUserTexts WHERE TextType = 0 ORDER BY TextIndex");
            // Indexes 0 to 10 give eleven names; index 0 is read but its text is not checked.
            Assert.Equal(11, ratingNames.Count);
            Assert.Equal("Terrible", ratingNames[1]);
            Assert.Equal("Awesome", ratingNames[10]);
            Assert.Equal("Demo", repository.ExecuteScalar<string>("SELECT value FROM tblTexts WHERE TextKey = @key",
                new List<DatabaseParameter> { new DatabaseParameter("@key", "RELTYPE_1") }));
            // An exact count of all seeded text rows, so a missing or an extra seed fails the
            // test.
            Assert.Equal(25, repository.ExecuteScalar<int>("SELECT COUNT(*) FROM tblTexts"));

            // A single system playlist, owned by user 1.
            Assert.Equal(new[] { "Now Playing|1|1" }, ReadColumn(repository, "SELECT Name, System, User_ID FROM tblPlaylists", 3));
        }

        /// <summary>
        /// Reads the first `columns` values of each row through GetDbString and joins them with
        /// "|". For example, the default user row with no password becomes "Default|1|". The reader
        /// is disposed before the connection, the reverse of their declaration order.
        /// </summary>
        private static List<string> ReadColumn(RepositoryBase repository, string sql, int columns = 1)
        {
            var values = new List<string>();
            using var connection = repository.GetConnection;
            using var reader = repository.ExecuteReader(sql, connection, null);
            while (reader.Read())
            {
                values.Add(string.Join("|", Enumerable.Range(0, columns).Select(i => RepositoryBase.GetDbString(reader, i))));
            }
            return values;
        }
    }
}
