/*
 * Writes values holding quotes and backslashes through the genre and label repositories and
 * through parameterized SQL. It then reads them back through other repository instances and
 * through RepositoryBaseNew, on SQLite and, when configured, on MariaDB. One shared routine does
 * the work, so both engines face the same steps and expectations.
 */
using System.Collections.Generic;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories;

namespace Helium.Dal.Core.Tests
{
    /// <summary>
    /// Job: read and write a library through the repositories, values passed as parameters
    /// (genres, labels, settings, users), on SQLite and on MariaDB.
    /// </summary>
    public class RepositoryWriteReadTests
    {
        [Fact]
        public void Sqlite_GenresLabelsSettingsAndUsers_AreWrittenAndReadBackWithParameters()
        {
            using var db = TestDatabase.Sqlite();
            db.Create();
            WriteAndReadBack(db);
        }

        [MariaDbFact]
        public void MariaDb_GenresLabelsSettingsAndUsers_AreWrittenAndReadBackWithParameters()
        {
            using var db = TestDatabase.MariaDb();
            db.Create();
            WriteAndReadBack(db);
        }

        private static void WriteAndReadBack(TestDatabase db)
        {
            // Quotes and backslashes go through as parameter values, not SQL text.
            const string genre = "Drum 'n' Bass";
            const string label = @"O'Neil \ Sons";

            int genreId;
            using (var connection = new Connection(db.ConnectionData, db.Props, null, true))
            {
                // The id is fetched on its own connection, which is disposed at the end of the
                // block before another repository reads the genre back.
                genreId = new GenreRepository(connection, null, new TestLogging()).GetGenreId(genre, connection.DatabaseConnection);
            }
            var genres = new GenreRepository(new Connection(db.ConnectionData, db.Props), null, new TestLogging());
            // Populate runs before the cache-only lookup, which must then find the genre by name.
            genres.Populate();
            Assert.True(genreId > 0);
            Assert.Equal(genreId, genres.GetGenreIdCacheOnly(genre));

            int labelId;
            using (var connection = new Connection(db.ConnectionData, db.Props, null, true))
            {
                labelId = new LabelRepository(connection, null, new Helium.Dal.Core.Helpers.DatabaseHelpers(db.ConnectionData), new TestLogging())
                    .GetLabelId(label, connection.DatabaseConnection);
            }
            var labels = new LabelRepository(new Connection(db.ConnectionData, db.Props), null, new Helium.Dal.Core.Helpers.DatabaseHelpers(db.ConnectionData), new TestLogging());
            Assert.True(labelId > 0);
            // A second label repository on a new connection must give the same id for the same
            // name.
            Assert.Equal(labelId, labels.GetLabelIdCacheOnly(label));

            var repository = db.Repository();
            // The value mixes a backslash and a quote, which would break a SQL string literal if
            // it were inlined rather than bound as a parameter.
            repository.ExecNonQuery("INSERT INTO tblSettings (setting_key, value) VALUES(@key, @value)", new List<DatabaseParameter>
            {
                new DatabaseParameter("@key", "LastFolder"),
                new DatabaseParameter("@value", @"C:\Music\It's here"),
            });
            Assert.Equal(@"C:\Music\It's here", repository.ExecuteScalar<string>("SELECT value FROM tblSettings WHERE setting_key = @key",
                new List<DatabaseParameter> { new DatabaseParameter("@key", "LastFolder") }));
            // The web API reads through RepositoryBaseNew (IRepositoryBase).
            var apiRepository = new Helium.Dal.Core.Repositories.Base.RepositoryBaseNew(db.ConnectionData, null);
            // The other repository class must read back exactly the same string.
            Assert.Equal(@"C:\Music\It's here", apiRepository.ExecuteScalarWithParams("SELECT value FROM tblSettings WHERE setting_key = @key",
                new List<DatabaseParameter> { new DatabaseParameter("@key", "LastFolder") }));
            // The genre name, quotes included, is bound as a parameter too, and the list must hold
            // only the one matching genre id.
            Assert.Equal(new[] { genreId }, apiRepository.GetIdListByQueryAsync("SELECT Genre_ID FROM tblGenres WHERE GenreName = @genre",
                new List<DatabaseParameter> { new DatabaseParameter("@genre", genre) }).Result);

            // A null password is stored as NULL.
            repository.ExecNonQueryUsingNewConnection("INSERT INTO tblUser (VisualName, UserName, UserPassword, DefaultUser) VALUES (@visualname, @username, @password, @isdefault)",
                new List<DatabaseParameter>
                {
                    new DatabaseParameter("@visualname", "Guest"),
                    new DatabaseParameter("@username", "guest"),
                    new DatabaseParameter("@password", null),
                    new DatabaseParameter("@isdefault", 0),
                });
            // A null parameter binds SQL NULL, so only IS NULL matches the row, since a comparison
            // with = never matches NULL.
            var userIds = repository.GetIdListByQueryAsHashSet("SELECT User_ID FROM tblUser WHERE VisualName = @visualname AND UserName = @username AND UserPassword IS NULL",
                new List<DatabaseParameter> { new DatabaseParameter("@visualname", "Guest"), new DatabaseParameter("@username", "guest") });
            Assert.Single(userIds);
            // The new library's default user plus the guest added here.
            Assert.Equal(2, repository.ExecuteScalarAsIntAsync("SELECT COUNT(*) FROM tblUser").Result);
        }
    }
}
