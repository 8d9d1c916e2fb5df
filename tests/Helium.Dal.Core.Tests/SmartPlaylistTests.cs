/*
 * Inserts tracks straight into tblDetail, tblGenres and tblGenre_x_Detail, and builds a smart
 * playlist definition in memory with small helpers. It runs the definition through
 * SmartPlaylistsRepository with a QueryEngine and compares the returned track ids with the
 * expected ones. One test checks bracketed OR inside AND; the other checks a size limit in
 * megabytes.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Helpers;
using Helium.Dal.Core.Repositories;

namespace Helium.Dal.Core.Tests
{
    /// <summary>
    /// Smart playlists: a stored definition (bracketed genre alternatives AND a title filter) is
    /// turned into SQL by the QueryEngine and the FROM builder and run on the library.
    /// </summary>
    public class SmartPlaylistTests
    {
        [Fact]
        public void SmartPlaylist_SelectsTheTracksItsDefinitionDescribes()
        {
            using var db = TestDatabase.Sqlite();
            db.Create();
            var repository = db.Repository();
            var ids = new Dictionary<string, int>();
            // Two tracks share Rock, and Intro is Rock but fails the title filter.
            foreach (var (title, genre) in new[] { ("Song A", "Rock"), ("Song B", "Blues"), ("Song C", "Jazz"), ("Intro", "Rock") })
            {
                var p = new List<DatabaseParameter> { new DatabaseParameter("@title", title), new DatabaseParameter("@genre", genre) };
                repository.ExecNonQueryUsingNewConnection("INSERT INTO tblDetail (title, genre) VALUES (@title, @genre)", p);
                // Selecting by title gets the new id, because every title in this data is unique.
                ids[title] = repository.ExecuteScalar<int>("SELECT Detail_ID FROM tblDetail WHERE title = @title", p);
                // A genre row is added only when it is missing, so the second Rock track reuses
                // the first one.
                if (repository.ExecuteScalar<int>("SELECT COUNT(*) FROM tblGenres WHERE GenreName = @genre", p) == 0)
                    repository.ExecNonQueryUsingNewConnection("INSERT INTO tblGenres (GenreName) VALUES (@genre)", p);
                // The INSERT...SELECT looks up the genre id by name and links it to the track's
                // id.
                repository.ExecNonQueryUsingNewConnection("INSERT INTO tblGenre_x_Detail (Genre_ID, Detail_ID) SELECT Genre_ID, @id FROM tblGenres WHERE GenreName = @genre",
                    new List<DatabaseParameter> { new DatabaseParameter("@id", ids[title]), new DatabaseParameter("@genre", genre) });
            }

            // Reads as (genre is Rock OR genre is Blues) AND title starts with Song. Song A and
            // Song B pass, Song C fails the genre, and Intro fails the title.
            var definition = new SmartPlaylistContainer
            {
                Limiter = new SmartPlaylistLimiter { UseLimitor = false },
                Items = new List<AdvancedSearchFieldHolder>
                {
                    Bracket(AdvancedSearchType.OpenPara, ExpressionCombineType.And),
                    Text("tblgenres.genrename", TextOperators.Is, "Rock", ExpressionCombineType.Or),
                    Text("tblgenres.genrename", TextOperators.Is, "Blues", ExpressionCombineType.And),
                    Bracket(AdvancedSearchType.ClosePara, ExpressionCombineType.And),
                    Text("tbldetail.title", TextOperators.StartsWith, "Song", ExpressionCombineType.And),
                },
            };

            var helpers = new DatabaseHelpers(db.ConnectionData);
            var smartPlaylists = new SmartPlaylistsRepository(new Connection(db.ConnectionData, db.Props), helpers, new TestLogging());
            var tracks = smartPlaylists.GetTracksForSmartPlaylist(definition, new QueryEngine(helpers, db.ConnectionData, null)).Result;

            // Sorted, because the order of the returned ids is not part of what is checked.
            Assert.Equal(new[] { ids["Song A"], ids["Song B"] }, tracks.OrderBy(i => i));
        }

        /// <summary>
        /// A megabyte limit counts files smaller than a megabyte by their fraction: four files of
        /// 400,000 bytes fill a 1 MB playlist with two of them, taken in title order.
        /// </summary>
        [Fact]
        public void SmartPlaylist_LimitedByMegabytes_CountsSmallFilesByTheirSize()
        {
            using var db = TestDatabase.Sqlite();
            db.Create();
            var repository = db.Repository();
            var ids = new List<int>();
            foreach (var title in new[] { "Song 1", "Song 2", "Song 3", "Song 4" })
            {
                var p = new List<DatabaseParameter> { new DatabaseParameter("@title", title) };
                // Every file is 400,000 bytes, so the size limit alone decides how many are taken.
                repository.ExecNonQueryUsingNewConnection("INSERT INTO tblDetail (title, filesize, songlength) VALUES (@title, 400000, 180)", p);
                ids.Add(repository.ExecuteScalar<int>("SELECT Detail_ID FROM tblDetail WHERE title = @title", p));
            }

            var definition = new SmartPlaylistContainer
            {
                Limiter = new SmartPlaylistLimiter { UseLimitor = true, LimitToType = LimitToType.MB, Number = 1, LimitToSelectedByType = LimitToSelectedByType.Title },
                Items = new List<AdvancedSearchFieldHolder> { Text("tbldetail.title", TextOperators.StartsWith, "Song", ExpressionCombineType.And) },
            };

            var helpers = new DatabaseHelpers(db.ConnectionData);
            var smartPlaylists = new SmartPlaylistsRepository(new Connection(db.ConnectionData, db.Props), helpers, new TestLogging());
            var tracks = smartPlaylists.GetTracksForSmartPlaylist(definition, new QueryEngine(helpers, db.ConnectionData, null)).Result;

            // Song 1 and Song 2 are the first two titles, and their ids were the first two
            // inserted.
            Assert.Equal(new[] { ids[0], ids[1] }, tracks.OrderBy(i => i));
        }

        /// <summary>
        /// Builds a bracket item with no database field; its name is the enum member's name.
        /// </summary>
        private static AdvancedSearchFieldHolder Bracket(AdvancedSearchType type, ExpressionCombineType combine) => new AdvancedSearchFieldHolder
        {
            AdvancedSearchField = new AdvancedSearchField { Name = type.ToString(), DbField = string.Empty, FieldType = type },
            ExpressionCombineField = new ExpressionCombineField { CombineType = combine },
        };

        /// <summary>
        /// Builds a text filter on one column, with its operator, its value and the way it combines
        /// with its neighbour.
        /// </summary>
        private static AdvancedSearchFieldHolder Text(string dbField, TextOperators op, string value, ExpressionCombineType combine) => new AdvancedSearchFieldHolder
        {
            AdvancedSearchField = new AdvancedSearchField { Name = dbField, DbField = dbField, FieldType = AdvancedSearchType.Textual },
            TextualOperator = new TextualArgumentField { Operator = op },
            TextualParam = value,
            ExpressionCombineField = new ExpressionCombineField { CombineType = combine },
        };
    }
}
